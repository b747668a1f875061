/*
 * Paints marks into a mask texture shown in a RawImage. Each left click is raycast into the scene,
 * and the UV coordinate of the hit is drawn into the render texture with a material built from the
 * given shader.
 */
using UnityEngine;
using UnityEngine.UI;

public class DrawCuppingMaskTest : MonoBehaviour
{

    //绘制图形的shader
    public Shader cuppingMaskShader;

    //存储图形的renderTexture
    private RenderTexture maskRT;

    //我们不会在被绘制的物体上显示绘制的信息，    
    //所以这个材质用来绘制图形    
    private Material cuppingMaskMat;

    public RawImage rawImage;


    void Start()
    {
        // The target is 100×100, single-channel float and has no depth buffer. It is cleared to
        // black so every texel starts unmarked.
        maskRT = new RenderTexture(100, 100, 0, RenderTextureFormat.RFloat);
        maskRT.Create();
        TextureUtil.SetColor(maskRT, Color.black);
        cuppingMaskMat = new Material(cuppingMaskShader);
        rawImage.texture = maskRT;
    }

    void Update()
    {
        //如果按下鼠标左键  

        if (Input.GetMouseButtonDown(0))
        {
            RaycastHit hit = new RaycastHit();
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            // The textureCoord of a hit is filled only for a MeshCollider. It is passed as x and
            // y, with z and w left at zero.
            if (Physics.Raycast(ray, out hit, 1000))
            {
                //调用Draw函数来绘制痕迹    
                TextureUtil.Draw(new Vector4(hit.textureCoord.x, hit.textureCoord.y), maskRT, ref cuppingMaskMat);
            }
        }
    }

    // What Start made is released with the component.
    void OnDestroy()
    {
        Destroy(maskRT);
        Destroy(cuppingMaskMat);
    }
}
