/*
 * Asset data listing face prefabs, each with a position offset, and acne entries that give each
 * acne type its prefab, effect, audio and intensity.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "GameData/FaceAcneData")]
public class FaceAcneData : ScriptableObject
{
    public List<FaceInfo> faceInfos;
    public List<AcneInfo> acneInfos;

}
[System.Serializable]
public class FaceInfo
{
    public GameObject prefab;
    public Vector3 offset;
}
[System.Serializable]
public enum AcneType
{
    level1,
    level2,
    level3,
    special,
    黑头,
    爆浆
}
[System.Serializable]
public class AcneInfo
{
    public AcneType type;
    public GameObject prefab;
    public GameObject fx;
    public float intensity = 1;
    public AudioClip audio;
}
