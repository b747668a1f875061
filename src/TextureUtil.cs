/*
 * Material and render texture helpers. SetGray toggles a shader switch on a per-image material
 * copy. Colour tinting and brush drawing both copy an RT into a temporary texture and blit it back
 * through a material. CheckTexture reads an RT back and compares its white pixels against the
 * opaque pixels of a target texture. The read-back helpers switch RenderTexture.active and restore
 * it afterwards.
 */
using UnityEngine;
using UnityEngine.UI;

public static class TextureUtil
{
    /// <summary>
    /// 调整非灰度
    /// </summary>
    public static void SetGray(this Image image, bool isGray)
    {
        // Copying the material keeps the _Switch change on this image instead of every image
        // sharing the material. A new copy is made on every call.
        image.material = new Material(image.material);
        image.material.SetInt("_Switch",isGray?1:0);
    }
    /// <summary>
    /// 设置颜色
    /// </summary>
    public static void SetColor(this RenderTexture rt, Color color)
    {
        BlitRT(rt, color);
    }
    /// <summary>
    /// 修改RT的颜色
    /// </summary>
    public static void BlitRT(RenderTexture rt, Color color)
    {
        // The tint shader is looked up by name at runtime, and its material is destroyed after
        // use.
        Material mat = new Material(Shader.Find("Unlit/RTBlit"));
        mat.SetColor("_Color", color);
        // Copying rt into a temporary texture first lets the material read the old contents from a
        // separate texture while writing into rt.
        RenderTexture tempRT = RenderTexture.GetTemporary(rt.width, rt.height, rt.depth, rt.format);
        Graphics.Blit(rt, tempRT);
        Graphics.Blit(tempRT, rt, mat);
        RenderTexture.ReleaseTemporary(tempRT);
        Object.Destroy(mat);
    }
    public static void Draw(Vector4 coordinate, RenderTexture _splatmap, ref Material drawMat)
    {
        // The brush position reaches the shader through _Coordinate. The splat map is then redrawn
        // through drawMat using the same temporary-copy pattern.
        drawMat.SetVector("_Coordinate", coordinate);
        var temp = RenderTexture.GetTemporary(_splatmap.width, _splatmap.height, _splatmap.depth, _splatmap.format);
        Graphics.Blit(_splatmap, temp);
        Graphics.Blit(temp, _splatmap, drawMat);
        RenderTexture.ReleaseTemporary(temp);
    }
    /// <summary>
    /// 检测贴图是否修改
    /// </summary>
    /// <returns></returns>
    public static bool CheckTexture(Texture2D texture, RenderTexture rt,ref float res, float percent = 0.9f)
    {
        //两种贴图的分辨率的比例系数同步
        percent = Mathf.Clamp(percent, 0, 1);
        int textureCount = 0;
        int rtCount = 0;
        var targetColors = texture.GetPixels(0, 0, texture.width, texture.height);
        for (int i = 0; i < targetColors.Length; ++i)
        {
            if (targetColors[i].a != 0)
            {
                textureCount++;
            }
        }
        RT2Texture2D(rt, out Texture2D rtTexture2d);
        var sourceColors = rtTexture2d.GetPixels(0, 0, rtTexture2d.width, rtTexture2d.height);
        Object.Destroy(rtTexture2d);
        // The opaque count is scaled by the resolution ratio. Example: a 512x512 texture and a
        // 256x256 RT give a rate of 4, so 40000 opaque pixels become 10000 expected RT pixels.
        var rate = targetColors.Length * 1f / sourceColors.Length;
        rtCount = (int)(textureCount / rate);
        int redCount = 0;
        for (int i = 0; i < sourceColors.Length; ++i)
        {
            // Only pixels exactly equal to white are counted as painted.
            if (sourceColors[i] == Color.white)
            {
                redCount++;
            }
        }
        // res receives the painted fraction. With 9500 painted of 10000 and percent 0.9, 9500 >
        // 9000, so the method returns false. It returns true while coverage is still below the
        // threshold.
        res = redCount * 1f / rtCount;
        if (redCount > rtCount * percent)
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// 将RT转换为Texture2D
    /// </summary>
    /// <param name="rt"></param>
    /// <returns></returns>
    public static void RT2Texture2D(RenderTexture rt, out Texture2D texture)
    {
        //记录当前的RentderTexture
        RenderTexture temp = RenderTexture.active;
        RenderTexture.active = rt;
        // The caller receives a new single-channel float texture and is responsible for destroying
        // it, as CheckTexture does.
        texture = new Texture2D(rt.width, rt.height, TextureFormat.RFloat, true);
        texture.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
        texture.Apply();
        //恢复之前的RenderTexture
        RenderTexture.active = temp;
    }
    /// <summary>
    /// 转换贴图的类型为Texture2D
    /// </summary>
    /// <param name="texture"></param>
    /// <returns></returns>
    public static Texture2D TextureToTexture2D(Texture texture)
    {
        Texture2D texture2D = new Texture2D(texture.width, texture.height, TextureFormat.RGBA32, false);
        // The source is blitted into a temporary RT, read back into the RGBA32 texture, and then
        // the temporary RT is released.
        RenderTexture renderTexture = RenderTexture.GetTemporary(texture.width, texture.height, 32);
        Graphics.Blit(texture, renderTexture);
        // Read into the RGBA32 texture2D created above, so every channel is kept.
        RenderTexture temp = RenderTexture.active;
        RenderTexture.active = renderTexture;
        texture2D.ReadPixels(new Rect(0, 0, texture.width, texture.height), 0, 0);
        texture2D.Apply();
        RenderTexture.active = temp;
        RenderTexture.ReleaseTemporary(renderTexture);
        return texture2D;
    }
}
