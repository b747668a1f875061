/*
 * Plays configurable DOTween loops on a transform and toggles a grey shader on an Image through
 * TextureUtil. The move and the scale use blendable tweens, so both can run on the transform at
 * once.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Tester : MonoBehaviour
{
    public RectTransform canvas;
    public Image ui;
    public Texture2D tex;

    //Shader Resource/Shaders/Unlit/GrayShader
    public Image Image;
    public bool isGray;

    public Transform trans;
    public Vector3 dir;
    public Vector3 scale;

    [Range(0, 2)]
    public float duration;
    public Ease ease;
    public LoopType loopType;

    public bool isDir;
    public bool isScale;
    public int loop;

    private void Start()
    {
        ResetAnim();
    }

    [ContextMenu("ResetAnim")]
    private void ResetAnim()
    {
        // Finishes any tweens already on the transform before new ones are added, so the ResetAnim
        // menu entry starts again from their end state.
        trans.DOComplete();
        if (isDir)
            trans.DOBlendableLocalMoveBy(dir, duration).SetEase(ease).SetLoops(loop, loopType);
        if (isScale)
            trans.DOBlendableScaleBy(scale, duration).SetEase(ease).SetLoops(loop, loopType);
        
    }

    [ContextMenu("SetGray")]
    public void SetSwitch()
    {
        TextureUtil.SetGray(Image, isGray);
    }
}
