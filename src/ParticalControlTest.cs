using UnityEngine;

public class ParticalControlTest : MonoBehaviour
{
    /// <summary>
    /// 控制的粒子
    /// </summary>
    public ParticleSystem ps;
    /// <summary>
    /// 最大粒子数
    /// </summary>
    private int maxCount;
    /// <summary>
    /// 最远侦测范围
    /// </summary>
    private Vector3 maxScale;


    [Range(0, 1)]
    public float volume;

    // Start is called before the first frame update
    void Start()
    {
        //获得最大粒子数
        maxCount = ps.main.maxParticles;
        //获得形状
        maxScale = ps.shape.scale;
    }

    // Update is called once per frame
    void Update()
    {
        // Module structs are handles; setting through the copy still changes the system.
        ParticleSystem.MainModule main = ps.main;
        //设置最大粒子数量
        main.maxParticles = (int)(maxCount * volume);

        ParticleSystem.ShapeModule shape = ps.shape;
        //设置侦测碰撞范围
        shape.scale = maxScale * volume;


    }
}
