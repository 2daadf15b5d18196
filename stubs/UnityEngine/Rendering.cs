// Stand-in for Unity's scene components that would draw or play: Camera, Renderer/SpriteRenderer/MeshRenderer, TextMesh, Animator, AudioSource; plain value holders, nothing is drawn or heard.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>The first enabled live camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (Component c in Lifecycle.LiveComponents(typeof(Camera), false))
                {
                    if (((Camera)c).enabled && c.CompareTag("MainCamera")) return (Camera)c;
                }
                return null;
            }
        }

        /// <summary>Orthographic projection from pixels to world units, about the camera's position.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 pos = transform.position;
            return new Vector3(pos.x + (p.x / Screen.width - 0.5f) * 2f * orthographicSize * aspect, pos.y + (p.y / Screen.height - 0.5f) * 2f * orthographicSize, pos.z + p.z);
        }
    }

    public abstract class Renderer : Component
    {
        private Material m_Material;
        private bool m_Instanced;

        public bool enabled { get; set; } = true;

        /// <summary>As in Unity, reading material gives this renderer its own copy of the shared one.</summary>
        public Material material
        {
            get
            {
                if (!m_Instanced)
                {
                    m_Material = m_Material == null ? new Material(Shader.Find("Sprites/Default")) : new Material(m_Material);
                    m_Instanced = true;
                }
                return m_Material;
            }
            set { m_Material = value; m_Instanced = false; }
        }

        /// <summary>World-space bounds of what would be drawn.</summary>
        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBounds();
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.TransformPoint(local.center), new Vector3(local.size.x * s.x, local.size.y * s.y, local.size.z * s.z));
            }
        }

        internal virtual Bounds LocalBounds() { return new Bounds(Vector3.zero, Vector3.zero); }
    }

    public sealed class SpriteRenderer : Renderer
    {
        private Vector2? m_Size;
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public Vector2 size { get { return m_Size ?? (sprite == null ? Vector2.zero : (Vector2)sprite.bounds.size); } set { m_Size = value; } }
        internal override Bounds LocalBounds() { return sprite == null ? base.LocalBounds() : sprite.bounds; }
    }

    public sealed class MeshRenderer : Renderer
    {
        internal override Bounds LocalBounds()
        {
            TextMesh t = GetComponent<TextMesh>();
            return t == null ? base.LocalBounds() : t.LocalBounds();
        }
    }

    [RequireComponent(typeof(MeshRenderer))]
    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
        public int fontSize { get; set; }
        public float characterSize { get; set; } = 1f;
        public Color color { get; set; } = Color.white;

        /// <summary>Lines of text at roughly half an em per character, a tenth of a unit per font point.</summary>
        internal Bounds LocalBounds()
        {
            string[] lines = (text ?? "").Split('\n');
            int longest = 0;
            foreach (string l in lines) longest = Mathf.Max(longest, l.Length);
            float em = (fontSize == 0 ? 13 : fontSize) * characterSize * 0.1f;
            return new Bounds(Vector3.zero, new Vector3(longest * em * 0.5f, lines.Length * em, 0f));
        }
    }

    /// <summary>Holds the parameters set on it; no states are played.</summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> m_Params = new Dictionary<string, object>();
        public void SetTrigger(string name) { m_Params[name] = true; }
        public void ResetTrigger(string name) { m_Params.Remove(name); }
        public void SetBool(string name, bool value) { m_Params[name] = value; }
    }

    /// <summary>Plays a clip on the virtual clock: it is playing until stopped or until the clip's length has passed (unless looping).</summary>
    public class AudioSource : Behaviour
    {
        private bool m_Playing;
        private double m_Start;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }

        public bool isPlaying
        {
            get { return m_Playing && (loop || clip == null || Time.s_Time - m_Start < clip.length); }
        }

        public void Play() { m_Playing = true; m_Start = Time.s_Time; }
        public void Stop() { m_Playing = false; }
    }
}

namespace UnityEngine.Rendering
{
    public enum RenderQueue { Background = 1000, Geometry = 2000, AlphaTest = 2450, Transparent = 3000, Overlay = 4000 }
}
