// Stand-in for UnityEngine's assets: Mesh, Shader, TextAsset and ScriptableObject keep their data (textures and
// materials: Rendering.cs); Graphics draws nothing; Resources.Load reads text assets from <Application.dataPath>/Resources.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61
    }

    public enum MeshTopology
    {
        Triangles = 0,
        Quads = 2,
        Lines = 3,
        LineStrip = 4,
        Points = 5
    }

    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1
    }

    public class Mesh : Object
    {
        private int[] m_indices = new int[0];

        public Vector3[] vertices = new Vector3[0];
        public Color[] colors = new Color[0];
        public MeshTopology topology;

        public int vertexCount { get { return vertices.Length; } }

        public void Clear()
        {
            vertices = new Vector3[0];
            colors = new Color[0];
            m_indices = new int[0];
        }

        /// <summary>
        /// The submesh argument is ignored here, so each call replaces all indices, while Unity
        /// keeps a separate index list per submesh.
        /// </summary>
        public void SetIndices(int[] indices, MeshTopology topology, int submesh)
        {
            m_indices = indices;
            this.topology = topology;
        }
    }

    public class Shader : Object
    {
        public Shader(string source)
        {
            name = source;
        }

        public static Shader Find(string name)
        {
            // Never null in this stub, unlike Unity, which returns null for a shader name it
            // cannot find.
            return new Shader(name);
        }
    }

    public static class Graphics
    {
        public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix)
        {
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] m_bytes;

        public TextAsset(byte[] bytes)
        {
            m_bytes = bytes;
        }

        public byte[] bytes { get { return m_bytes; } }
        public string text { get { return Encoding.UTF8.GetString(m_bytes); } }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(type, true);
            foreach (string message in new string[] { "Awake", "OnEnable" })
            {
                System.Reflection.MethodInfo method = type.GetMethod(message, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    method.Invoke(instance, null);
                }
            }
            return instance;
        }
    }

    public static class Resources
    {
        private static readonly string[] Extensions = { ".txt", ".bytes", ".sql", ".xml", ".json", ".csv", ".resx" };

        /// <summary>
        /// Loads only text assets with one of the listed extensions in this stub; Unity's
        /// Resources.Load can return any asset type.
        /// </summary>
        public static Object Load(string path)
        {
            string basePath = Path.Combine(Application.dataPath ?? ".", "Resources", path);
            foreach (string extension in Extensions)
            {
                if (File.Exists(basePath + extension))
                {
                    TextAsset asset = new TextAsset(File.ReadAllBytes(basePath + extension));
                    asset.name = Path.GetFileName(path);
                    return asset;
                }
            }
            return null;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset = Load(path);
            return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation();
        }
    }
}
