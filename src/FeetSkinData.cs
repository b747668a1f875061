/*
 * Asset data for the foot skin activity: foot prefabs, a float array named capacitys, and a
 * per-tool prefab, effect, icon, screen offset, audio and size.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "GameData/FeetSkin")]
public class FeetSkinData : ScriptableObject
{
    public List<GameObject> feets;
    public List<FeetSkinTool> tools;
    public float[] capacitys;
}
[System.Serializable]
public class FeetSkinTool
{
    public string name;
    public GameObject prefab;
    public GameObject fx;
    public Sprite sprite;
    public Vector2 offset;
    public bool isEntity = true;
    public AudioClip audio;
    public Vector2 size;
}
