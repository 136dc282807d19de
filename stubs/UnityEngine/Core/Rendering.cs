// Stand-in for UnityEngine's textures, materials, renderers, GUIText and Gizmos: they keep their data (pixels, material properties, mesh bounds) and draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat
    {
        ARGB32 = 5
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0
    }

    public class Texture : Object
    {
        public FilterMode filterMode;
        public TextureWrapMode wrapMode;
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    // Pixels are kept row by row from the bottom left, as Unity orders them.
    public class Texture2D : Texture
    {
        private Color[] m_pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height, format, mipmap, false)
        {
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
        {
            this.width = width;
            this.height = height;
            this.format = format;
            m_pixels = new Color[width * height];
        }

        public TextureFormat format { get; private set; }

        public Color[] GetPixels()
        {
            return (Color[])m_pixels.Clone();
        }

        public void SetPixels(Color[] colors)
        {
            if (colors.Length != m_pixels.Length)
            {
                throw new UnityException("SetPixels: " + colors.Length + " colors for a " + width + "x" + height + " texture");
            }
            m_pixels = (Color[])colors.Clone();
        }

        // Copies a rectangle of the active render texture (nothing drawn: its cleared pixels) to (destX, destY).
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture from = RenderTexture.active;
            int x0 = Mathf.RoundToInt(source.x);
            int y0 = Mathf.RoundToInt(source.y);
            for (int y = 0; y < Mathf.RoundToInt(source.height); y++)
            {
                for (int x = 0; x < Mathf.RoundToInt(source.width); x++)
                {
                    int tx = destX + x;
                    int ty = destY + y;
                    if (tx >= 0 && ty >= 0 && tx < width && ty < height)
                    {
                        m_pixels[ty * width + tx] = from != null ? from.GetPixel(x0 + x, y0 + y) : Color.clear;
                    }
                }
            }
        }

        // Uploads to the graphics card in Unity; the pixels here are already where they are read from.
        public void Apply()
        {
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        private readonly Color[] m_pixels;

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
            m_pixels = new Color[width * height];
        }

        internal Color GetPixel(int x, int y)
        {
            return x >= 0 && y >= 0 && x < width && y < height ? m_pixels[y * width + x] : Color.clear;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
        private readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();

        public Shader shader;

        public Material(string contents)
        {
            shader = new Shader(contents);
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            m_textures = new Dictionary<string, Texture>(source.m_textures);
            m_colors = new Dictionary<string, Color>(source.m_colors);
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        // A colour never set reads as white, the usual default of a shader's tint.
        public Color GetColor(string propertyName)
        {
            Color value;
            return m_colors.TryGetValue(propertyName, out value) ? value : Color.white;
        }

        public void SetColor(string propertyName, Color value)
        {
            m_colors[propertyName] = value;
        }

        public Texture GetTexture(string propertyName)
        {
            Texture value;
            return m_textures.TryGetValue(propertyName, out value) ? value : null;
        }

        public void SetTexture(string propertyName, Texture value)
        {
            m_textures[propertyName] = value;
        }

        /// <summary>
        /// Always true and sets nothing in this stub; in Unity it activates the shader pass for
        /// immediate drawing and returns false when it cannot.
        /// </summary>
        public bool SetPass(int pass)
        {
            return true;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class MeshRenderer : Renderer
    {
        // World-space box around the vertices of the MeshFilter's mesh beside it.
        public Bounds bounds
        {
            // The box fits the transformed vertices themselves, and it is a zero-size box at the
            // transform's position when there is no mesh or no vertex. Unity's renderer bounds
            // enclose the transformed box of the mesh's local bounds, which can be larger on a
            // rotated object.
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                Vector3[] vertices = filter != null && filter.mesh != null ? filter.mesh.vertices : new Vector3[0];
                Bounds result = new Bounds(vertices.Length > 0 ? transform.TransformPoint(vertices[0]) : transform.position, Vector3.zero);
                foreach (Vector3 vertex in vertices)
                {
                    result.Encapsulate(transform.TransformPoint(vertex));
                }
                return result;
            }
        }
    }

    public class TrailRenderer : Renderer
    {
        public float time = 5f;
    }

    public class GUIText : Behaviour
    {
        public string text = string.Empty;
    }

    public static class Gizmos
    {
        public static Color color = Color.white;

        public static void DrawSphere(Vector3 center, float radius)
        {
        }
    }
}
