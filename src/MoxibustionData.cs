/*
 * Asset data for moxibustion: a prefab of point positions, a fog effect prefab, and a per-tool
 * prefab, effect, screen offset, audio and icon.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "GameData/Moxibustion")]
public class MoxibustionData : ScriptableObject
{

    public GameObject moxibustionPoints;
    public GameObject couldFogFX;
    public List<MoxibustionTool> tools;
}
[System.Serializable]
public class MoxibustionTool
{
    public string name;
    public GameObject prefab;
    public GameObject fx;
    public Vector2 offset;
    public AudioClip audio;

    public Sprite sprite;
}
