/*
 * Asset data that CuppingClear reads: a prefab whose children are candidate target points, and a
 * per-tool prefab, brush, brush size, screen offset, effect and sounds.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "GameData/Cupping")]
public class CuppingData : ScriptableObject
{
    public GameObject cuppingPoints;
    public List<CuppingDataInfo> tools;
}
[System.Serializable]
public class CuppingDataInfo
{
    public string name;
    public GameObject cuppingPrefab;
    public Texture2D brush;
    public Vector2 offset;
    public GameObject fx;
    public Sprite sprite;
    public float brushSize = 1f;
    public AudioClip pushAudio;
    public AudioClip popAudio;
}
