// Example: prints, a second after start, what the development scripts of prefabs/Dev.json did: where
// Tester moved and scaled its box, the particles ParticalControlTest set, and the lit pixels of the
// two masks.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class DevDriver : MonoBehaviour
{
    public Transform moved;
    public ParticleSystem ps;
    public RawImage mask, splat;
    void Start() => Invoke(nameof(Go), 1);
    void Go() => Debug.Log($"driver: moved {moved.localPosition} {moved.localScale} particles {ps.main.maxParticles} {ps.shape.scale} " +
        $"mask {Lit(mask)} splat {splat.texture.width}x{splat.texture.height} {Lit(splat)}");
    static int Lit(RawImage image)
    {
        TextureUtil.RT2Texture2D((RenderTexture)image.texture, out var tex);
        return tex.GetPixels(0, 0, tex.width, tex.height).Count(c => c.r > 0);
    }
}
