/*
 * Restarts every DOTweenAnimation gathered from the children in Awake and plays the clip through
 * AudioManager; Show does the same as Play.
 */
using DG.Tweening;
using UnityEngine;

public class RoomItem : MonoBehaviour
{
    public DOTweenAnimation[] tweenAnimations;
    public AudioClip clip;
    public int index;
    void Awake()
    {
        tweenAnimations=GetComponentsInChildren<DOTweenAnimation>();
    }

    public void Show()
    {
        Play();
    }
    public void Play()
    {
        foreach (var t in tweenAnimations)
        {
            t.tween.Restart();
        }
        SingletonMono<AudioManager>.GetInstance.PlayFX(clip,1);
    }
}
