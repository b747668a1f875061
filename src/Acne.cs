/*
 * Represents one acne on the face model. Start stores the content's starting position and scale,
 * and Push swells the content. AcneBreak plays a timed removal that hides the content, then
 * shrinks and fades the decal.
 */
using DG.Tweening;
using UnityEngine;

public class Acne : MonoBehaviour
{
    public MeshRenderer decalRender;

    public Transform acneContent;
    private bool isBreak;

    private float intensity;
    public AcneType type;

    [HideInInspector]
    public Vector3 OriginPos;
    public GameObject fxPrefab;
    public AudioClip clip;

    private Vector3 originScale;
    public float Intensity { get => intensity; set => intensity = value; }

    void Start()
    {
        OriginPos = acneContent.position;
        originScale = acneContent.localScale;
    }

    /// <summary>
    /// Turns the collider off at once so the acne can't be hit again, and releases FaceAcneClear's
    /// IsLockCM. The effect appears after 0.1 s and is destroyed 2 s later. The content hides 1 s
    /// after that, and 0.4 s later the decal shrinks over 1 s while it fades.
    /// </summary>
    public async void AcneBreak()
    {
        Debug.Log("痘痘销毁");
        acneContent.GetComponent<Collider>().enabled = false;
        Debug.Log("碰撞体关闭");
        SingletonMono<FaceAcneClear>.GetInstance.IsLockCM = false;
        //播放后置粒子特效
        await TaskUtil.WaitSecond(0.1f);
        if (fxPrefab)
        {
            GameObject fx = Instantiate(fxPrefab);
            fx.transform.position = decalRender.transform.position;
            fx.transform.rotation = acneContent.rotation;
            Destroy(fx, 2f);
        }
        await TaskUtil.WaitSecond(1f);
        acneContent.gameObject.SetActive(false);
        await TaskUtil.WaitSecond(0.4f);
        decalRender.transform.DOScale(Vector3.zero, 1);
        Material mat = decalRender.material;
        float alpha = 1;
        // Lowers _Alpha by 0.01 every 0.04 s, reading the material's current value each step; from
        // 1 this takes about 100 steps, near 4 s.
        while (alpha > 0.01f)
        {
            await TaskUtil.WaitSecond(0.04f);
            alpha = mat.GetFloat("_Alpha");
            mat.SetFloat("_Alpha", alpha - 0.01f);
        }
        await TaskUtil.WaitSecond(1f);
    }
    /// <summary>
    /// 退后
    /// </summary>
    /// <param name="dir"></param>
    public void Push(Vector3 dir)
    {
        // dir becomes (1, 0, 1), so each call adds 0.01 to the x and z scale until the scale's
        // magnitude reaches twice its starting magnitude.
        dir = Vector3.one;
        dir.y = 0;
        if (acneContent.localScale.magnitude < originScale.magnitude * 2)
        {
            acneContent.localScale += new Vector3(dir.x * dir.x, 0, dir.z * dir.z) * 0.01f;
        }
    }
}
