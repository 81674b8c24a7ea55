// Part of the Unity engine stand-in: Unity is the game's host and is not rebuilt here.
// Cameras (with their projection maths), renderers, materials and textures: state only, nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    /// <summary>A camera looking along its transform's forward axis, with a perspective or orthographic projection.</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public Rect rect = new Rect(0, 0, 1, 1);
        float m_Aspect = -1f;

        /// <summary>Width over height of the camera's pixel rectangle unless set.</summary>
        public float aspect
        {
            get { Rect r = pixelRect; return m_Aspect > 0 ? m_Aspect : r.height > 0 ? r.width / r.height : 1f; }
            set { m_Aspect = value; }
        }

        public Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main => LiveCameras().FirstOrDefault(c => c.m_GameObject.tag == "MainCamera");
        public static Camera[] allCameras => LiveCameras().ToArray();

        static IEnumerable<Camera> LiveCameras()
            => EngineHost.SceneObjects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.m_Components.OfType<Camera>()).Where(c => !c.m_Destroyed && c.enabled);

        float TanHalfFov => Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        /// <summary>World point to viewport: x and y run 0..1 across the view, z is the distance along the view direction.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float hw = orthographic ? orthographicSize : Math.Abs(local.z) < 1e-7f ? 1e-7f * TanHalfFov : local.z * TanHalfFov;
            return new Vector3(local.x / (2f * hw * aspect) + 0.5f, local.y / (2f * hw) + 0.5f, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float hw = orthographic ? orthographicSize : position.z * TanHalfFov;
            var local = new Vector3((position.x - 0.5f) * 2f * hw * aspect, (position.y - 0.5f) * 2f * hw, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 ViewportToScreenPoint(Vector3 p) { Rect r = pixelRect; return new Vector3(r.x + p.x * r.width, r.y + p.y * r.height, p.z); }
        public Vector3 ScreenToViewportPoint(Vector3 p) { Rect r = pixelRect; return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z); }
        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));

        /// <summary>A ray from the near plane through the viewport point.</summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            if (orthographic) return new Ray(near, transform.forward);
            return new Ray(near, ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane + 1f)) - near);
        }

        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material[] m_Materials = new Material[0];
        [NonSerialized] bool m_Instanced;

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { m_Materials = new[] { value }; m_Instanced = false; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = (Material[])(value ?? new Material[0]).Clone(); m_Instanced = false; }
        }

        /// <summary>This renderer's own copies of its materials, made on first access as Unity does (a blank one when none is set).</summary>
        public Material material
        {
            get { return materials[0]; }
            set { sharedMaterial = value; m_Instanced = true; }
        }

        public Material[] materials
        {
            get
            {
                if (m_Materials.Length == 0) m_Materials = new[] { new Material { name = "Default-Material" } };
                if (!m_Instanced)
                {
                    for (int i = 0; i < m_Materials.Length; i++)
                        if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
                    m_Instanced = true;
                }
                return (Material[])m_Materials.Clone();
            }
            set { sharedMaterials = value; m_Instanced = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    /// <summary>A material's named float properties.</summary>
    public class Material : Object
    {
        [NonSerialized] Dictionary<string, object> m_Properties = new Dictionary<string, object>();

        internal Material() { }

        public Material(Material source)
        {
            name = source.name;
            m_Properties = new Dictionary<string, object>(source.m_Properties);
        }

        internal override Object CloneAsset()
        {
            var copy = (Material)base.CloneAsset();
            copy.m_Properties = new Dictionary<string, object>(m_Properties);
            return copy;
        }

        T Get<T>(string name, T fallback) => m_Properties.TryGetValue(name, out object v) && v is T t ? t : fallback;

        public void SetFloat(string name, float value) { m_Properties[name] = value; }
        public float GetFloat(string name) => Get(name, 0f);
    }

    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    /// <summary>A texture with its pixels in memory. Nothing is rendered, so ReadPixels reads black; PNG encoding is real.</summary>
    public class Texture2D : Texture
    {
        Color[] m_Pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// The format and mipmap arguments are ignored, and every texture keeps one Color per
        /// pixel; Unity stores the pixels in the format it is given.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            Resize(width, height);
        }

        internal Texture2D() : this(2, 2) { }

        internal override Object CloneAsset()
        {
            var copy = (Texture2D)base.CloneAsset();
            copy.m_Pixels = (Color[])m_Pixels.Clone();
            return copy;
        }

        public bool Resize(int w, int h)
        {
            base.width = Math.Max(1, w);
            base.height = Math.Max(1, h);
            m_Pixels = new Color[base.width * base.height];
            return true;
        }

        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) m_Pixels[y * width + x] = color; }
        /// <summary>
        /// Apply has an empty body because no GPU copy exists here, whereas Unity uploads the pixel
        /// changes to the GPU.
        /// </summary>
        public void Apply() { }

        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++) SetPixel(destX + x, destY + y, Color.black);
        }

        public byte[] EncodeToPNG()
        {
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            var header = new byte[13];
            BigEndian(header, 0, (uint)width);
            BigEndian(header, 4, (uint)height);
            header[8] = 8; header[9] = 6;
            Chunk(png, "IHDR", header);
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
                for (int y = height - 1; y >= 0; y--)
                {
                    z.WriteByte(0);
                    for (int x = 0; x < width; x++)
                    {
                        Color c = m_Pixels[y * width + x];
                        foreach (float f in new[] { c.r, c.g, c.b, c.a }) z.WriteByte((byte)Math.Round(Mathf.Clamp01(f) * 255f));
                    }
                }
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void BigEndian(byte[] b, int at, uint v) { for (int i = 0; i < 4; i++) b[at + i] = (byte)(v >> (24 - 8 * i)); }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var buf = new byte[4];
            BigEndian(buf, 0, (uint)data.Length);
            s.Write(buf, 0, 4);
            byte[] body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            s.Write(body, 0, body.Length);
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
            }
            BigEndian(buf, 0, crc ^ 0xFFFFFFFFu);
            s.Write(buf, 0, 4);
        }
    }

    /// <summary>Editor drawing: nothing is drawn.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
