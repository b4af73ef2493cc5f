// Stand-in for Unity's renderer side, state only: renderers, sprites, textures (pixels kept on the
// CPU; PNG through the BigGustave package), render textures, materials, shaders, the sprite mask
// (a clipping component, renderer work), particle systems and the animator. Nothing is drawn.
using System;
using System.IO;
using BigGustave;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's rendering classes as plain state. Textures hold their pixels in a Color
    /// array, which the texture, blit and PNG code read and write.
    /// </summary>
    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        public string sortingLayerName = "Default";
        public Material material;
    }

    public class MeshRenderer : Renderer { }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public enum SpriteMeshType { FullRect, Tight }
    public enum TextureFormat { RGB24 = 3, ARGB32 = 5 }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight)
        {
            return new Sprite { texture = texture, rect = rect, name = texture ? texture.name : "" };
        }
    }

    public class Texture : Object
    {
        internal Color[] m_pixels;
        public int width { get; protected set; }
        public int height { get; protected set; }

        internal void Allocate(int w, int h)
        {
            width = w; height = h;
            m_pixels = new Color[w * h];
        }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) { Allocate(width, height); }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

        /// <summary>
        /// Out-of-range coordinates are always clamped here, while Unity clamps or repeats them by
        /// the texture's wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) { return m_pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) m_pixels[y * width + x] = c; }
        public Color[] GetPixels() { return (Color[])m_pixels.Clone(); }
        public void SetPixels(Color[] colors) { Array.Copy(colors, m_pixels, m_pixels.Length); }
        public void Apply() { }
        public void Compress(bool highQuality) { }

        /// <summary>Copies from RenderTexture.active, or blank from the screen, which draws nothing.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            Texture src = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    SetPixel(destX + x, destY + y, src == null ? Color.black : ((RenderTexture)src).Get((int)source.x + x, (int)source.y + y));
        }

        public byte[] EncodeToPNG()
        {
            var builder = PngBuilder.Create(width, height, true);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color c = m_pixels[(height - 1 - y) * width + x];
                    builder.SetPixel(new Pixel(B(c.r), B(c.g), B(c.b), B(c.a), false), x, y);
                }
            using (var ms = new MemoryStream())
            {
                builder.Save(ms);
                return ms.ToArray();
            }
        }
        static byte B(float f) { return (byte)Mathf.RoundToInt(Mathf.Clamp01(f) * 255); }

        /// <summary>
        /// Reads PNG data only, through BigGustave, while Unity also decodes JPG.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            var png = Png.Open(data);
            Allocate(png.Width, png.Height);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    var p = png.GetPixel(x, height - 1 - y);
                    m_pixels[y * width + x] = new Color(p.R / 255f, p.G / 255f, p.B / 255f, p.A / 255f);
                }
            return true;
        }
    }

    public sealed class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public RenderTexture(int width, int height, int depth) { Allocate(width, height); }
        public void Release() { }
        internal Color Get(int x, int y) { return x < 0 || y < 0 || x >= width || y >= height ? Color.clear : m_pixels[y * width + x]; }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest)
        {
            for (int y = 0; y < dest.height; y++)
                for (int x = 0; x < dest.width; x++)
                    dest.m_pixels[y * dest.width + x] = source.m_pixels[(y * source.height / dest.height) * source.width + x * source.width / dest.width];
        }
    }

    public sealed class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader, while Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        readonly System.Collections.Generic.Dictionary<string, object> m_props = new System.Collections.Generic.Dictionary<string, object>();
        /// <summary>
        /// The shader argument is ignored and not kept, unlike Unity's Material.
        /// </summary>
        public Material(Shader shader) { }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { set { SetTexture("_MainTex", value); } }
        T Get<T>(string n, T d) { object v; return m_props.TryGetValue(n, out v) ? (T)v : d; }
        public void SetTexture(string n, Texture t) { m_props[n] = t; }
        public void SetColor(string n, Color c) { m_props[n] = c; }
        public Color GetColor(string n) { return Get(n, Color.white); }
        public void SetInt(string n, int i) { m_props[n] = i; }
        public int GetInt(string n) { return Get(n, 0); }
    }

    /// <summary>A clipping component (not in Unity 5): keeps the mask size that the model scripts set.</summary>
    public class SpriteMask : Behaviour
    {
        public Vector2 maskSize;
    }

    public class ParticleSystem : Component
    {
        public float duration = 5;
        float m_end;
        /// <summary>True from Play until duration seconds have passed or Stop is called.</summary>
        public bool isPlaying { get { return Time.time < m_end; } }
        /// <summary>
        /// Counts as playing only for duration seconds after Play. There is no looping, which
        /// Unity's particle systems have on by default.
        /// </summary>
        public void Play() { m_end = Time.time + duration; }
        public void Stop() { m_end = 0; }
    }

    public struct AnimatorStateInfo
    {
        public float normalizedTime;
        internal string m_name;
        public bool IsName(string name) { return m_name == name; }
    }

    /// <summary>Plays one state at a time; its normalized time grows with the frames while enabled (1 s a loop).</summary>
    public class Animator : Behaviour
    {
        public float stateLength = 1;
        string m_state = "";
        float m_time;
        public void Play(string stateName) { m_state = stateName; m_time = 0; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { normalizedTime = m_time / stateLength, m_name = m_state }; }
        internal override void Tick(float dt) { if (enabled) m_time += dt; }
    }
}
