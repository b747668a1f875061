/*
 * Sound categories, plus a ScriptableObject asset that holds the background music, the win clip
 * and a list pairing each category with a clip.
 */
using System.Collections.Generic;
using UnityEngine;

public enum AudioType
{
    ButtonClick,
    AcneTreatment,
    Moxibustion,
    MoxibustionLight,
    Cupping,
    FootMassage,
    ScratchTool,
    CutBlack,
    AddItem,
    Negative,
}

[CreateAssetMenu(menuName = "GameData/UIAudio")]
public class AudioData : ScriptableObject
{
    public List<UIAudioInfo> uiAudioInfos;
    public AudioClip bgm;
    public AudioClip win;
}
[System.Serializable]
public class UIAudioInfo
{
    public AudioType type;
    public AudioClip clip;
}
