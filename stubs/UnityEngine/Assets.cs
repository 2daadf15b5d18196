// Stand-in for Unity's assets: Texture2D (reads PNG/JPEG sizes), Sprite, Material, Shader, RenderTexture, Graphics, AudioClip (keeps its samples); no pixels are drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureWrapMode { Clamp = 1 }
    public enum RenderTextureFormat { Default = 7 }
    public enum RenderTextureReadWrite { Linear = 1 }
    public enum SpriteMeshType { FullRect, Tight }

    public class Texture : Object
    {
        internal int m_Width, m_Height;
        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        private static Texture2D s_White;

        public Texture2D(int width, int height) { m_Width = width; m_Height = height; }

        internal static Texture2D Blank() { return new Texture2D(1, 1); }

        public static Texture2D whiteTexture { get { return s_White ?? (s_White = new Texture2D(1, 1) { name = "UnityWhite" }); } }

        /// <summary>Takes the PNG or JPEG size from the image bytes; other data is refused, as Unity does.</summary>
        public bool LoadImage(byte[] data)
        {
            int w, h;
            if (data == null || !ReadSize(data, out w, out h)) return false;
            m_Width = w;
            m_Height = h;
            return true;
        }

        public void Apply() { }
        public Color GetPixel(int x, int y) { return Color.white; }
        public void ReadPixels(Rect source, int destX, int destY) { }

        private static bool ReadSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return true;
            }
            if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return false;
            for (int i = 2; i + 9 < d.Length;)
            {
                if (d[i] != 0xFF) return false;
                int marker = d[i + 1], len = (d[i + 2] << 8) | d[i + 3];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    h = (d[i + 5] << 8) | d[i + 6];
                    w = (d[i + 7] << 8) | d[i + 8];
                    return true;
                }
                i += 2 + len;
            }
            return false;
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public RenderTexture(int width, int height, int depth) { m_Width = width; m_Height = height; }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite) { return new RenderTexture(width, height, depthBuffer); }
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest, Vector2 scale, Vector2 offset) { }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight)
        {
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
        }

        /// <summary>The sprite's extent in local units, around its pivot.</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
                Vector3 center = new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0f);
                return new Bounds(center, size);
            }
        }
    }

    public sealed class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    /// <summary>Holds the properties set on it.</summary>
    public class Material : Object
    {
        private readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader;
            renderQueue = source.renderQueue;
            name = source.name;
            foreach (var p in source.m_Props) m_Props[p.Key] = p.Value;
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public void SetColor(string name, Color value) { m_Props[name] = value; }
        public Color GetColor(string name) { object v; return m_Props.TryGetValue(name, out v) ? (Color)v : Color.white; }
        public void SetVector(string name, Vector4 value) { m_Props[name] = value; }
        public void SetTexture(string name, Texture value) { m_Props[name] = value; }
    }

    public sealed class AudioClip : Object
    {
        private float[] m_Samples;
        private int m_Channels;

        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f, m_Samples = new float[lengthSamples * channels], m_Channels = channels };
        }

        /// <summary>Copies the samples (channels interleaved) into the clip from that sample on.</summary>
        public bool SetData(float[] data, int offsetSamples)
        {
            System.Array.Copy(data, 0, m_Samples, offsetSamples * m_Channels, System.Math.Min(data.Length, m_Samples.Length - offsetSamples * m_Channels));
            return true;
        }
    }
}
