/*
 * Builds a brush material and a 100×100 float render texture cleared to black. It binds the
 * texture as the target material's _Mask and shows it in a RawImage.
 */
using UnityEngine;
using UnityEngine.UI;

public class MasajiTest : MonoBehaviour
{
    public Shader drawShader;
    private Material drawMat;

    public RenderTexture _splatmap;
    public Material targetmat;
    public Camera _camera;
    public RawImage RawImage;

    public Vector2 drawSize;


    public Shader blitShader;
    public Material mat;


    // Start is called before the first frame update
    void Start()
    {
        _camera = Camera.main;

        // The brush size is read from drawSize once here, x as _Width and y as _Heigh, so later
        // Inspector edits do not reach the material.
        drawMat = new Material(drawShader);
        drawMat.SetVector("_Color", Color.white);
        drawMat.SetFloat("_Width", drawSize.x);
        drawMat.SetFloat("_Heigh", drawSize.y);

        //创建RenderTexture纹理
        _splatmap = new RenderTexture(100, 100, 0, RenderTextureFormat.ARGBFloat);

        //设置主材质的"_Mask"纹理为刚才创建的RT纹理
        targetmat.SetTexture("_Mask", _splatmap);

        RawImage.texture = _splatmap;

        //清空画布颜色
        TextureUtil.SetColor(_splatmap, Color.black);
    }

    // What Start made is released with the component.
    void OnDestroy()
    {
        Destroy(_splatmap);
        Destroy(drawMat);
    }
}
