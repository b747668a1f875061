using UnityEngine;
using DG.Tweening;


public class CouldFog : MonoBehaviour
{
    float progress = 1;
    public float Progress
    {
        get { return progress; }
        set
        {
            // Only the step that crosses from positive to zero or below fills the circle and plays
            // the pop tween; later values are clamped to 0 and never trigger it again.
            if (progress > 0 && value <= 0)
                {
                circle.material.SetFloat("_Fill", 1);
                TaskUtil.WaitSecondToDo(0.3f, async () => {
                    circle.transform.DOScale(Vector3.one * 160, 0.2f);
                    await TaskUtil.WaitSecond(0.2f);
                    circle.transform.DOComplete();
                    circle.transform.DOScale(Vector3.zero, 0.1f);
                });
            }
            //第一阶段(0~1)每次变小系数缩小
            else if (value > 0)
            {
                // Uses the new value, because the field is only assigned further down.
                circle.material.SetFloat("_Fill", 1 - value);
            }
            //循环刷新
            progress = value;
            //防止越界
            progress = Mathf.Clamp(progress, 0, 1);
            //设置相关属性
            SetCloud(progress);
        }
    }
    private ParticleSystem couldFogParticle;
    public MeshRenderer circle;

    private int maxCount;
    private Vector3 maxScale;
    void Start()
    {
        couldFogParticle = GetComponentInChildren<ParticleSystem>();
        // Captured once as full strength; SetCloud scales these values and never replaces the
        // cached originals.
        maxCount = couldFogParticle.main.maxParticles;
        maxScale = couldFogParticle.shape.scale;
    }

    public void Play()
    {
        // Play may be called before Start has run, so the particle system and its maxima are
        // initialised lazily here.
        if (couldFogParticle == null)
        {
            couldFogParticle = GetComponentInChildren<ParticleSystem>();
            maxCount = couldFogParticle.main.maxParticles;
            maxScale = couldFogParticle.shape.scale;
        }
        couldFogParticle.Play();
    }
    /// <summary>
    /// 更特效的情况
    /// </summary>
    /// <param name="_intensity"></param>
    void SetCloud(float _intensity)
    {
        var main=couldFogParticle.main;
        // Example: maxCount 200 with intensity 0.25 gives 50 particles.
        main.maxParticles = (int)(maxCount * _intensity);
        //特效贴图部分
        var shape = couldFogParticle.shape;
        shape.scale = maxScale * _intensity;
    }
}
