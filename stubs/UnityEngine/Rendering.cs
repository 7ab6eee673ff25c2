// Stand-in for the Unity engine's rendering types: cameras, renderers, materials, shaders,
// textures, sprites, lights and fonts are plain objects that hold what is set on them; nothing is
// drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4,
    }

    public enum TextureFormat
    {
        ARGB32 = 5,
        RGBA32 = 4,
        RGB24 = 3,
    }

    public enum LightShadows
    {
        None = 0,
        Hard = 1,
        Soft = 2,
    }

    public enum LightType
    {
        Spot = 0,
        Directional = 1,
        Point = 2,
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (Object o in Engine.FindObjects(typeof(Camera), false))
                {
                    Camera c = (Camera)o;
                    if (c.enabled && c.CompareTag("MainCamera")) return c;
                }
                return null;
            }
        }

        public static Camera current
        {
            // Always null in this stub; Unity gives the camera being rendered while rendering
            // callbacks run.
            get { return null; }
        }

        public static Camera[] allCameras
        {
            get
            {
                List<Camera> list = new List<Camera>();
                foreach (Object o in Engine.FindObjects(typeof(Camera), false))
                {
                    if (((Camera)o).enabled) list.Add((Camera)o);
                }
                return list.ToArray();
            }
        }

        public static int allCamerasCount
        {
            get { return allCameras.Length; }
        }

        public static int GetAllCameras(Camera[] cameras)
        {
            Camera[] all = allCameras;
            int n = Math.Min(all.Length, cameras.Length);
            Array.Copy(all, cameras, n);
            return n;
        }

        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public int cullingMask { get; set; } = -1;
        public float depth { get; set; }
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public RenderTexture targetTexture { get; set; }
        private Matrix4x4? m_Projection;

        /// <summary>The perspective projection of fieldOfView/aspect/clip planes unless one was set.</summary>
        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (m_Projection != null) return m_Projection.Value;
                float f = 1f / (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
                Matrix4x4 m = new Matrix4x4();
                m.m00 = f / aspect;
                m.m11 = f;
                m.m22 = -(farClipPlane + nearClipPlane) / (farClipPlane - nearClipPlane);
                m.m23 = -2f * farClipPlane * nearClipPlane / (farClipPlane - nearClipPlane);
                m.m32 = -1f;
                return m;
            }
            set { m_Projection = value; }
        }

        public float aspect
        {
            get { return pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight; }
        }

        public Rect pixelRect
        {
            get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
            set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
        }

        public int pixelWidth
        {
            get { return (int)(rect.width * Screen.width); }
        }

        public int pixelHeight
        {
            get { return (int)(rect.height * Screen.height); }
        }

        /// <summary>Screen point of a world point: the perspective projection through this camera's
        /// transform.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = transform.InverseTransformPoint(position);
            Rect pr = pixelRect;
            float t = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float z = v.z == 0f ? 1e-5f : v.z;
            float sx = v.x / (z * t * aspect);
            float sy = v.y / (z * t);
            return new Vector3(pr.x + (sx + 1f) * 0.5f * pr.width, pr.y + (sy + 1f) * 0.5f * pr.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Rect pr = pixelRect;
            float sx = pr.width == 0f ? 0f : (position.x - pr.x) / pr.width * 2f - 1f;
            float sy = pr.height == 0f ? 0f : (position.y - pr.y) / pr.height * 2f - 1f;
            float t = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return transform.TransformPoint(new Vector3(sx * position.z * t * aspect, sy * position.z * t, position.z));
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 far = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane + 1f));
            return new Ray(near, far - near);
        }

        public void Render()
        {
        }
    }

    public class Renderer : Component
    {
        private Material m_Material;
        private Material[] m_Materials;

        public bool enabled { get; set; } = true;
        /// <summary>
        /// Always false here; in Unity it is true while any camera sees the renderer.
        /// </summary>
        public bool isVisible { get { return false; } }
        public int sortingOrder { get; set; }
        /// <summary>
        /// Zero-sized box at the transform in this stub; Unity gives the world bounds of what is
        /// drawn.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        public Material sharedMaterial
        {
            get { return m_Material; }
            set { m_Material = value; }
        }

        public Material material
        {
            // Unity hands out a per-renderer copy of the shared material; this stub returns the
            // shared one, so edits also change sharedMaterial.
            get
            {
                if (m_Material == null) m_Material = new Material((Shader)null);
                return m_Material;
            }
            set { m_Material = value; }
        }

        public Material[] sharedMaterials
        {
            get { return materials; }
            set { materials = value; }
        }

        public Material[] materials
        {
            get
            {
                if (m_Materials == null) m_Materials = m_Material == null ? new Material[0] : new[] { m_Material };
                return (Material[])m_Materials.Clone();
            }
            set
            {
                m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
                m_Material = m_Materials.Length > 0 ? m_Materials[0] : null;
            }
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Transform rootBone { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public Mesh sharedMesh { get; set; }
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;

        public void Clear()
        {
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Mesh : Object
    {
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();

        public static Shader Find(string name)
        {
            // Never null in this stub, unlike Unity, which gives null for a shader name it cannot
            // find.
            Shader s = new Shader();
            s.name = name;
            return s;
        }

        public static int PropertyToID(string name)
        {
            lock (s_Ids)
            {
                int id;
                if (!s_Ids.TryGetValue(name, out id))
                {
                    id = s_Ids.Count + 1;
                    s_Ids[name] = id;
                }
                return id;
            }
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<int, object> m_Properties = new Dictionary<int, object>();

        private Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            foreach (KeyValuePair<int, object> p in source.m_Properties) m_Properties[p.Key] = p.Value;
            name = source.name;
        }

        public Shader shader { get; set; }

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

        private static int Id(string name)
        {
            return Shader.PropertyToID(name);
        }

        private T Get<T>(int id, T fallback)
        {
            object v;
            return m_Properties.TryGetValue(id, out v) && v is T ? (T)v : fallback;
        }

        public bool HasProperty(string name) { return HasProperty(Id(name)); }
        public bool HasProperty(int nameID) { return m_Properties.ContainsKey(nameID); }
        public void SetColor(string name, Color value) { SetColor(Id(name), value); }
        public void SetColor(int nameID, Color value) { m_Properties[nameID] = value; }
        public Color GetColor(string name) { return GetColor(Id(name)); }
        public Color GetColor(int nameID) { return Get(nameID, Color.white); }
        public void SetFloat(string name, float value) { SetFloat(Id(name), value); }
        public void SetFloat(int nameID, float value) { m_Properties[nameID] = value; }
        public float GetFloat(string name) { return GetFloat(Id(name)); }
        public float GetFloat(int nameID) { return Get(nameID, 0f); }
        public void SetInt(string name, int value) { m_Properties[Id(name)] = value; }
        public void SetTexture(string name, Texture value) { m_Properties[Id(name)] = value; }
        public Texture GetTexture(string name) { return Get<Texture>(Id(name), null); }
        public void SetTextureOffset(string name, Vector2 value) { m_Properties[Id(name + "_ST.offset")] = value; }
        public void SetTextureScale(string name, Vector2 value) { m_Properties[Id(name + "_ST.scale")] = value; }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        private Color[] m_Pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
            m_Pixels = new Color[Math.Max(0, width * height)];
        }

        private Texture2D() : this(0, 0)
        {
        }

        public TextureFormat format { get; private set; }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) m_Pixels[y * width + x] = color;
        }

        public void Apply()
        {
        }

        public Color[] GetPixels()
        {
            return (Color[])m_Pixels.Clone();
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
            {
                for (int i = 0; i < blockWidth; i++)
                {
                    int k = j * blockWidth + i;
                    if (k < colors.Length) SetPixel(x + i, y + j, colors[k]);
                }
            }
        }

        /// <summary>The pixels as a PNG file (8-bit RGBA, uncompressed deflate blocks).</summary>
        public byte[] EncodeToPNG()
        {
            return Png.Encode(width, height, m_Pixels);
        }

        public bool LoadImage(byte[] data)
        {
            // Pixels and size stay unchanged in this stub; Unity decodes the PNG or JPG data and
            // resizes the texture.
            return data != null && data.Length > 0;
        }
    }

    public class RenderTexture : Texture
    {
    }

    public class Sprite : Object
    {
        private Sprite()
        {
        }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            Sprite s = new Sprite();
            s.texture = texture;
            s.rect = rect;
            return s;
        }
    }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float range { get; set; } = 10f;
        public LightShadows shadows { get; set; }
    }

    public class Font : Object
    {
    }
}
