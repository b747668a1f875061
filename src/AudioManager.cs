/*
 * Plays music and sound effects through two AudioSources added to this object's GameObject: a
 * looping source for background music and a one-shot source for effects. Other code, such as the
 * mute switches in the saved settings, reaches them through the BGM and FX properties, and Vibrate
 * obeys the saved vibration switch.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AudioManager : SingletonMono<AudioManager>
{
    private AudioSource bgmSource;
    private AudioSource fxSource;
    private AudioMixer mixer;

    public AudioSource BGM
    {
        get
        {
            return bgmSource;
        }
    }
    public AudioSource FX
    {
        get
        {
            return fxSource;
        }
    }
    public bool isPlayBGM
    {
        get
        {
            return BGM.isPlaying;
        }
    }
    public bool isPlayFX
    {
        get
        {
            return FX.isPlaying;
        }
    }

    /// <summary>
    /// Both sources exist only after Start runs, so BGM, FX and every play method see null before
    /// then.
    /// </summary>
    private void Start()
    {
        bgmSource = gameObject.AddComponent<AudioSource>();
        fxSource = gameObject.AddComponent<AudioSource>();
    }

    public void SetBGM(AudioClip clip, bool isPlay)
    {
        BGM.Stop();
        BGM.clip = clip;
        BGM.loop = true;
        if (isPlay)
            BGM.Play();
    }

    public void PlayFX(AudioClip clip, float volumeScale = 1.0f)
    {
        FX.PlayOneShot(clip, volumeScale);
    }

    /// <summary>
    /// Unlike SetBGM, this leaves the loop flag as it already was.
    /// </summary>
    public void PlayBGM(AudioClip clip)
    {
        BGM.clip = clip;
        BGM.Play();
    }
    public void StopBGM()
    {
        BGM.Stop();
    }
    public void Pause()
    {
        BGM.Pause();
    }

    public static void Vibrate()
    {
        if(GameDataManager.GetInstance.data.Vibrate)
            Handheld.Vibrate();
    }
}
