/*
 * Asset data that holds the scratch tools, each with a name, icon, model, screen offset and audio.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "GameData/Scrach")]
public class ScrachData : ScriptableObject
{
    public ScrachTool[] tools;
}
[System.Serializable]
public class ScrachTool
{
    public string name;
    public Sprite sprite;
    public GameObject model;
    public Vector2 offset;
    public AudioClip audio;
}
