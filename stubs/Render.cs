// Stand-in for UnityEngine's rendering: textures and render textures as colour arrays, materials as
// property bags, and Graphics.Blit as a copy plus the rectangle stamp or fill of STANDIN.md; no
// shaders run and nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat { RGBA32, ARGB32, RGB24, R8, RFloat, RHalf }
    public enum RenderTextureFormat { ARGB32, ARGBHalf, ARGBFloat, ARGB4444, R8, RFloat, RHalf, R = R8 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        internal Color[] pixels;
        internal bool oneChannel;

        internal Color[] Pixels => pixels ?? (pixels = NewPixels());
        Color[] NewPixels()
        {
            var p = new Color[width * height];
            for (int i = 0; i < p.Length; i++) p[i] = new Color(0, 0, 0, oneChannel ? 1 : 0);
            return p;
        }

        /// <summary>One-channel formats keep red only and read back as grey.</summary>
        internal void Write(int i, Color c) => Pixels[i] = oneChannel ? new Color(c.r, c.r, c.r, 1) : c;
        internal Color Sample(float u, float v)
        {
            int x = Mathf.Clamp((int)(u * width), 0, width - 1), y = Mathf.Clamp((int)(v * height), 0, height - 1);
            return Pixels[y * width + x];
        }
    }

    public class Texture2D : Texture
    {
        public TextureFormat format;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width; this.height = height; this.format = format;
            oneChannel = format == TextureFormat.R8 || format == TextureFormat.RFloat || format == TextureFormat.RHalf;
        }
        /// <summary>
        /// Coordinates outside the texture are always clamped; Unity clamps or repeats them
        /// depending on the texture's wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) => Pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) r[j * blockWidth + i] = GetPixel(x + i, y + j);
            return r;
        }
        public void SetPixels(Color[] colors) { for (int i = 0; i < colors.Length && i < width * height; i++) Write(i, colors[i]); }

        /// <summary>Copies from RenderTexture.active into this texture at (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var src = RenderTexture.active;
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++)
                {
                    int sx = (int)source.x + i, sy = (int)source.y + j, dx = destX + i, dy = destY + j;
                    if (sx < src.width && sy < src.height && dx < width && dy < height)
                        Write(dy * width + dx, src.Pixels[sy * src.width + sx]);
                }
        }
        /// <summary>No-op: there is no GPU copy to upload.</summary>
        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public int depth;
        public RenderTextureFormat format;

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.ARGB32)
        {
            this.width = width; this.height = height; this.depth = depth; this.format = format;
            oneChannel = format == RenderTextureFormat.R8 || format == RenderTextureFormat.RFloat || format == RenderTextureFormat.RHalf;
        }
        public bool Create() { _ = Pixels; return true; }
        public void Release() => pixels = null;
        /// <summary>
        /// A new texture is always allocated; Unity may return one from its pool of temporary
        /// textures.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.ARGB32) =>
            new RenderTexture(width, height, depthBuffer, format);
        public static void ReleaseTemporary(RenderTexture temp) => temp.Release();
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static readonly List<string> names = new List<string>();

        public static Shader Find(string name)
        {
            // Any name gives a shader, made on first use; Unity returns null for a shader it
            // cannot find.
            if (!shaders.TryGetValue(name, out var s)) shaders[name] = s = new Shader { name = name };
            return s;
        }
        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out var id)) { ids[name] = id = names.Count; names.Add(name); }
            return id;
        }
        internal static string NameOf(int id) => names[id];
    }

    /// <summary>A property bag: an unset property reads as 0 or null.</summary>
    public class Material : Object
    {
        public Shader shader;
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Material(Shader shader) { this.shader = shader; name = shader?.name; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name;
            floats = new Dictionary<string, float>(source.floats);
            vectors = new Dictionary<string, Vector4>(source.vectors);
            textures = new Dictionary<string, Texture>(source.textures);
        }

        /// <summary>
        /// Only properties already set on this material count; Unity answers from the properties
        /// the shader declares.
        /// </summary>
        public bool HasProperty(string n) => floats.ContainsKey(n) || vectors.ContainsKey(n) || textures.ContainsKey(n);
        public void SetFloat(string n, float v) => floats[n] = v;
        public float GetFloat(string n) => floats.TryGetValue(n, out var v) ? v : 0;
        public void SetInt(string n, int v) => floats[n] = v;
        public void SetVector(string n, Vector4 v) => vectors[n] = v;
        public Vector4 GetVector(string n) => vectors.TryGetValue(n, out var v) ? v : default;
        public void SetColor(string n, Color c) => vectors[n] = c;
        public void SetColor(int id, Color c) => SetColor(Shader.NameOf(id), c);
        public Color GetColor(string n) => GetVector(n);
        public Color GetColor(int id) => GetColor(Shader.NameOf(id));
        public void SetTexture(string n, Texture t) => textures[n] = t;
        public void SetTexture(int id, Texture t) => SetTexture(Shader.NameOf(id), t);
        public Texture GetTexture(string n) => textures.TryGetValue(n, out var t) ? t : null;
        public Texture GetTexture(int id) => GetTexture(Shader.NameOf(id));
        internal bool Has(string n) => vectors.ContainsKey(n);
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        [SerializeField] Material m_Material;
        bool instanced;
        /// <summary>The renderer's own copy of the material the prefab gives it.</summary>
        public Material material
        {
            get
            {
                if (!instanced && m_Material != null) { m_Material = new Material(m_Material); instanced = true; }
                return m_Material;
            }
            set { m_Material = value; instanced = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) => Blit(source, dest, null);

        /// <summary>Copies source into dest (nearest pixel), then stamps the material's _Coordinate
        /// rectangle, or else fills with its _Color.</summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
            int w = dest.width, h = dest.height;
            if (source != null)
            {
                var copy = new Color[w * h];
                for (int y = 0; y < h; y++)
                    for (int x = 0; x < w; x++) copy[y * w + x] = source.Sample((x + 0.5f) / w, (y + 0.5f) / h);
                for (int i = 0; i < copy.Length; i++) dest.Write(i, copy[i]);
            }
            // No shader runs: only _Color, _Coordinate, _Width and _Heigh are read, to stamp a
            // rectangle or fill the whole target.
            if (mat == null) return;
            Color color = mat.Has("_Color") ? mat.GetColor("_Color") : Color.white;
            if (mat.Has("_Coordinate"))
            {
                var c = mat.GetVector("_Coordinate");
                float hw = mat.HasProperty("_Width") ? mat.GetFloat("_Width") : c.z > 0 ? c.z : 0.05f;
                float hh = mat.HasProperty("_Heigh") ? mat.GetFloat("_Heigh") : c.z > 0 ? c.z : 0.05f;
                for (int y = 0; y < h; y++)
                    for (int x = 0; x < w; x++)
                    {
                        float u = (x + 0.5f) / w, v = (y + 0.5f) / h;
                        if (Math.Abs(u - c.x) <= hw && Math.Abs(v - c.y) <= hh) dest.Write(y * w + x, color);
                    }
            }
            else if (mat.Has("_Color"))
                for (int i = 0; i < w * h; i++) dest.Write(i, color);
        }
    }
}
