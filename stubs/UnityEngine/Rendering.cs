// Stands in for the Unity engine: cameras, lights, renderers, materials, shaders, textures, meshes (plain data, nothing is drawn).
using System;
using System.Collections.Generic;
using SkiaSharp;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, RGBAHalf = 17, RGBAFloat = 20, ETC_RGB4 = 34, ETC2_RGBA8 = 47 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7, ARGB2101010 = 8, DefaultHDR = 9, ARGBFloat = 11, RGFloat = 12, RGHalf = 13, RFloat = 14, RHalf = 15, R8 = 16 }
    public enum LightShadows { None = 0, Hard = 1, Soft = 2 }
    public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3 }
    public enum ShadowResolution { Low = 0, Medium = 1, High = 2, VeryHigh = 3 }
    public enum ShadowQuality { Disable = 0, HardOnly = 1, All = 2 }

    public class Camera : Behaviour
    {
        static readonly List<Camera> cameras = new List<Camera>();
        public Camera() { cameras.Add(this); }
        /// <summary>The first enabled camera tagged MainCamera (or any live camera).</summary>
        public static Camera main
        {
            get
            {
                cameras.RemoveAll(c => c.destroyed);
                foreach (var c in cameras) if (c.gameObjectRef != null && !c.gameObjectRef.isAsset && c.isActiveAndEnabled && c.tag == "MainCamera") return c;
                // When no camera is tagged MainCamera, this stub falls back to the first enabled,
                // active camera outside assets, where Unity would give null.
                foreach (var c in cameras) if (c.gameObjectRef != null && !c.gameObjectRef.isAsset && c.isActiveAndEnabled) return c;
                return null;
            }
        }
        /// <summary>
        /// Unity's current is the camera now rendering, and null outside rendering; here it is
        /// whatever main gives.
        /// </summary>
        public static Camera current { get { return main; } }
        public static Camera[] allCameras { get { return cameras.FindAll(c => !c.destroyed && c.isActiveAndEnabled).ToArray(); } }
        public RenderTexture targetTexture { get; set; }
        public float farClipPlane { get; set; } = 1000f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float fieldOfView { get; set; } = 60f;
        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; }
        /// <summary>
        /// Worked out from the screen size, not from rect, and a set value is dropped, whereas
        /// Unity lets aspect be overridden.
        /// </summary>
        public float aspect { get { return (float)Screen.width / Screen.height; } set { } }
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public int eventMask { get; set; } = -1;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public Rect pixelRect { get { return new Rect(0f, 0f, Screen.width, Screen.height); } set { } }
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        public DepthTextureMode depthTextureMode { get; set; }
        public bool allowHDR { get; set; }
        public bool useOcclusionCulling { get; set; } = true;
        public void Render() { }
        public void ResetAspect() { }
        // The stand-in camera maps screen and viewport points straight onto world x/y (no projection).
        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
        public Vector3 WorldToScreenPoint(Vector3 position) { return position; }
        public Vector3 ViewportToWorldPoint(Vector3 position) { return new Vector3(position.x * Screen.width, position.y * Screen.height, position.z); }
        public Vector3 WorldToViewportPoint(Vector3 position) { return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z); }
        public Vector3 ScreenToViewportPoint(Vector3 position) { return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z); }
        public Vector3 ViewportToScreenPoint(Vector3 position) { return new Vector3(position.x * Screen.width, position.y * Screen.height, position.z); }
        /// <summary>
        /// The ray starts at the screen point at the camera's z and runs along world forward
        /// whatever the camera's rotation, unlike Unity, which casts it through the camera's
        /// projection.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position) { return new Ray(new Vector3(position.x, position.y, transform.position.z), Vector3.forward); }
        public Ray ViewportPointToRay(Vector3 position) { return ScreenPointToRay(ViewportToScreenPoint(position)); }
    }
    [Flags] public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Directional;
        public float intensity { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
        public float range { get; set; } = 10f;
        public float spotAngle { get; set; } = 30f;
        public LightShadows shadows { get; set; }
        public float shadowStrength { get; set; } = 1f;
        public int cullingMask { get; set; } = -1;
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        public static Shader Find(string name)
        {
            Shader s;
            // Any name gives a shader, made once and then reused, where Unity returns null for a
            // shader it can't find.
            if (!shaders.TryGetValue(name, out s)) shaders[name] = s = new Shader { name = name };
            return s;
        }
        public static int PropertyToID(string name)
        {
            int id;
            if (!ids.TryGetValue(name, out id)) ids[name] = id = ids.Count + 1;
            return id;
        }
        internal static string NameOf(int id) { foreach (var kv in ids) if (kv.Value == id) return kv.Key; return "#" + id; }
        public bool isSupported { get { return true; } }
        public int maximumLOD { get; set; }
        public static void SetGlobalTexture(string name, Texture value) { }
        public static void SetGlobalTexture(int nameID, Texture value) { }
        public static void SetGlobalFloat(string name, float value) { }
        public static void SetGlobalColor(string name, Color value) { }
        public static void SetGlobalVector(string name, Vector4 value) { }
        public static void EnableKeyword(string keyword) { }
        public static void DisableKeyword(string keyword) { }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        readonly HashSet<string> keywords = new HashSet<string>();
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; foreach (var kv in source.props) props[kv.Key] = kv.Value; keywords.UnionWith(source.keywords); name = source.name; }
        internal Material() { }
        /// <summary>The renderer whose own copy this is (Renderer.material).</summary>
        internal Renderer owner;
        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;
        public string[] shaderKeywords { get { return new List<string>(keywords).ToArray(); } set { keywords.Clear(); keywords.UnionWith(value); } }
        T Get<T>(string n, T d) { object v; return props.TryGetValue(n, out v) && v is T ? (T)v : d; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        /// <summary>
        /// Always true here; Unity gives false when the material's shader lacks the property.
        /// </summary>
        public bool HasProperty(string n) { return true; }
        public bool HasProperty(int id) { return true; }
        public void SetColor(string n, Color v) { props[n] = v; }
        public void SetColor(int id, Color v) { SetColor(Shader.NameOf(id), v); }
        public Color GetColor(string n) { return Get(n, Color.white); }
        public Color GetColor(int id) { return GetColor(Shader.NameOf(id)); }
        public void SetFloat(string n, float v) { props[n] = v; }
        public void SetFloat(int id, float v) { SetFloat(Shader.NameOf(id), v); }
        public float GetFloat(string n) { return Get(n, 0f); }
        public float GetFloat(int id) { return GetFloat(Shader.NameOf(id)); }
        public void SetInt(string n, int v) { props[n] = (float)v; }
        public int GetInt(string n) { return (int)Get(n, 0f); }
        public void SetVector(string n, Vector4 v) { props[n] = v; }
        public void SetVector(int id, Vector4 v) { SetVector(Shader.NameOf(id), v); }
        public Vector4 GetVector(string n) { return Get(n, Vector4.zero); }
        public void SetTexture(string n, Texture v) { props[n] = v; }
        public void SetTexture(int id, Texture v) { SetTexture(Shader.NameOf(id), v); }
        public Texture GetTexture(string n) { return Get<Texture>(n, null); }
        public Texture GetTexture(int id) { return GetTexture(Shader.NameOf(id)); }
        public void SetTextureOffset(string n, Vector2 v) { props[n + "_ST_offset"] = v; }
        public void SetTextureOffset(int id, Vector2 v) { SetTextureOffset(Shader.NameOf(id), v); }
        public Vector2 GetTextureOffset(string n) { return Get(n + "_ST_offset", Vector2.zero); }
        public void SetTextureScale(string n, Vector2 v) { props[n + "_ST_scale"] = v; }
        public void SetTextureScale(int id, Vector2 v) { SetTextureScale(Shader.NameOf(id), v); }
        public Vector2 GetTextureScale(string n) { return Get(n + "_ST_scale", Vector2.one); }
        public void EnableKeyword(string k) { keywords.Add(k); }
        public void DisableKeyword(string k) { keywords.Remove(k); }
        public bool IsKeywordEnabled(string k) { return keywords.Contains(k); }
        public void CopyPropertiesFromMaterial(Material m) { foreach (var kv in m.props) props[kv.Key] = kv.Value; }
        /// <summary>
        /// Only color is blended here; Unity interpolates every color and float property.
        /// </summary>
        public void Lerp(Material a, Material b, float t) { color = Color.Lerp(a.color, b.color, t); }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; } = 2;
        public virtual int height { get; set; } = 2;
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; } = 1;
        public float mipMapBias { get; set; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;
        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
        public Texture2D() : this(2, 2) { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { Resize(width, height); this.format = format; }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) : this(width, height, format, mipmap) { }
        public static Texture2D whiteTexture { get { var t = new Texture2D(4, 4); for (int i = 0; i < t.pixels.Length; i++) t.pixels[i] = Color.white; return t; } }
        public static Texture2D blackTexture { get { var t = new Texture2D(4, 4); for (int i = 0; i < t.pixels.Length; i++) t.pixels[i] = Color.black; return t; } }
        public bool Resize(int w, int h) { width = Math.Max(1, w); height = Math.Max(1, h); pixels = new Color[width * height]; return true; }
        public bool Resize(int w, int h, TextureFormat f, bool hasMipMap) { format = f; return Resize(w, h); }
        /// <summary>
        /// Out-of-range coordinates are always clamped, whatever wrapMode is, while Unity clamps or
        /// repeats by the wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) { return pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }
        public Color[] GetPixels() { return (Color[])pixels.Clone(); }
        public Color[] GetPixels(int miplevel) { return GetPixels(); }
        public Color32[] GetPixels32() { return Array.ConvertAll(pixels, c => (Color32)c); }
        public void SetPixels(Color[] colors) { Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length)); }
        public void SetPixels(Color[] colors, int miplevel) { SetPixels(colors); }
        public void SetPixels32(Color32[] colors) { for (int i = 0; i < Math.Min(colors.Length, pixels.Length); i++) pixels[i] = colors[i]; }
        /// <summary>
        /// Nothing is read, so the pixels keep their values, where Unity copies them from the
        /// active render target.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        /// <summary>Reads the size from a PNG or JPEG header; the pixels stay blank.</summary>
        public bool LoadImage(byte[] data) { return LoadImage(data, false); }
        /// <summary>
        /// Unity replaces the texture's contents with the decoded image; here only the size
        /// changes, from the PNG header (width, then height, big-endian) or a JPEG SOF0–SOF2 frame
        /// header, and a JPEG whose frame header isn't found still gives true with the old size.
        /// </summary>
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (data == null || data.Length < 24) return false;
            if (data[0] == 0x89 && data[1] == 0x50)
            {
                Resize((data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19], (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23]);
                return true;
            }
            if (data[0] == 0xFF && data[1] == 0xD8)
            {
                for (int i = 2; i + 9 < data.Length;)
                {
                    if (data[i] != 0xFF) { i++; continue; }
                    int marker = data[i + 1], len = (data[i + 2] << 8) | data[i + 3];
                    if (marker >= 0xC0 && marker <= 0xC2) { Resize((data[i + 7] << 8) | data[i + 8], (data[i + 5] << 8) | data[i + 6]); return true; }
                    i += 2 + len;
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// The bytes are ignored and the pixels left as they were, unlike Unity, which loads them
        /// into the texture.
        /// </summary>
        public bool LoadRawTextureData(byte[] data) { return true; }
        /// <summary>A real PNG of the pixels (SkiaSharp encodes it), so LoadImage reads its size back.</summary>
        public byte[] EncodeToPNG()
        {
            using (var bitmap = new SKBitmap(width, height, SKColorType.Rgba8888, SKAlphaType.Unpremul))
            {
                for (int y = 0; y < height; y++)
                    for (int x = 0; x < width; x++) { Color32 c = pixels[y * width + x]; bitmap.SetPixel(x, height - 1 - y, new SKColor(c.r, c.g, c.b, c.a)); }
                using (SKData png = bitmap.Encode(SKEncodedImageFormat.Png, 100)) return png.ToArray();
            }
        }
        /// <summary>
        /// Not a JPEG here: an 8-byte header of width and height from BitConverter, in the
        /// machine's byte order, then four RGBA bytes per pixel in array order; Unity gives JPEG
        /// data.
        /// </summary>
        public byte[] EncodeToJPG() { return Encode(); }
        public byte[] EncodeToJPG(int quality) { return Encode(); }
        byte[] Encode()
        {
            var b = new byte[8 + pixels.Length * 4];
            BitConverter.GetBytes(width).CopyTo(b, 0); BitConverter.GetBytes(height).CopyTo(b, 4);
            for (int i = 0; i < pixels.Length; i++) { Color32 c = pixels[i]; b[8 + i * 4] = c.r; b[9 + i * 4] = c.g; b[10 + i * 4] = c.b; b[11 + i * 4] = c.a; }
            return b;
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { this.width = width; this.height = height; this.depth = depth; this.format = format; }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public int antiAliasing { get; set; } = 1;
        public bool useMipMap { get; set; }
        /// <summary>
        /// Always true here, where Unity gives false until the texture has been created.
        /// </summary>
        public bool IsCreated() { return true; }
        public bool Create() { return true; }
        public void Release() { }
        public void DiscardContents() { }
        /// <summary>
        /// Each call makes a new texture and ReleaseTemporary frees nothing, where Unity can reuse
        /// textures from a pool.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height) { return new RenderTexture(width, height, 0); }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) { return new RenderTexture(width, height, depthBuffer); }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) { return new RenderTexture(width, height, depthBuffer, format); }
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public struct BoneWeight
    {
        public int boneIndex0 { get; set; }
        public int boneIndex1 { get; set; }
        public int boneIndex2 { get; set; }
        public int boneIndex3 { get; set; }
        public float weight0 { get; set; }
        public float weight1 { get; set; }
        public float weight2 { get; set; }
        public float weight3 { get; set; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];
        public Color[] colors { get; set; } = new Color[0];
        public Color32[] colors32 { get; set; } = new Color32[0];
        public BoneWeight[] boneWeights { get; set; } = new BoneWeight[0];
        public int vertexCount { get { return vertices.Length; } }
        public Bounds bounds { get; set; }
        /// <summary>
        /// Normals, uv, colors32 and bone weights are kept here, though Unity's Clear removes all
        /// vertex data.
        /// </summary>
        public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; colors = new Color[0]; }
        public void RecalculateBounds() { }
        public void RecalculateNormals() { }
        public void MarkDynamic() { }
    }

    public class MeshFilter : Component
    {
        /// <summary>
        /// The same mesh backs mesh and sharedMesh, where Unity's mesh getter gives the filter its
        /// own copy.
        /// </summary>
        public Mesh mesh { get; set; } = new Mesh();
        public Mesh sharedMesh { get { return mesh; } set { mesh = value; } }
    }

    public class Renderer : Component
    {
        Material[] mats = { new Material((Shader)null) };
        public bool enabled { get; set; } = true;
        /// <summary>
        /// Enabled and active stands in for visible here, where Unity means rendered by some
        /// camera.
        /// </summary>
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
        // As in Unity, material(s) are the renderer's own copies of its shared materials, made on first use, so the copies
        // that Instantiate makes of one renderer (sharing its materials) each get their own.
        public Material material { get { return materials.Length > 0 ? mats[0] : null; } set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; } }
        public Material sharedMaterial { get { return mats.Length > 0 ? mats[0] : null; } set { material = value; } }
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < mats.Length; i++)
                    if (mats[i] != null && mats[i].owner != this) mats[i] = new Material(mats[i]) { owner = this };
                return mats;
            }
            set { mats = value ?? new Material[0]; }
        }
        public Material[] sharedMaterials { get { return mats; } set { mats = value ?? new Material[0]; } }
        public bool receiveShadows { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public LightProbeUsage lightProbeUsage { get; set; } = LightProbeUsage.BlendProbes;
        public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;
        public int lightmapIndex { get; set; } = -1;
        public Vector4 lightmapScaleOffset { get; set; } = new Vector4(1, 1, 0, 0);
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        /// <summary>
        /// A box at the transform's position sized by its lossy scale, not the mesh's world bounds
        /// as in Unity.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer
    {
        public Transform[] bones { get; set; } = new Transform[0];
        public Mesh sharedMesh { get; set; } = new Mesh();
        public Transform rootBone { get; set; }
        /// <summary>
        /// Leaves the given mesh untouched; Unity writes the skinned snapshot into it.
        /// </summary>
        public void BakeMesh(Mesh mesh) { }
    }
    public class LineRenderer : Renderer
    {
        public int positionCount { get; set; }
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public void SetPosition(int index, Vector3 position) { }
    }
    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public void Clear() { }
    }

    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        string value = "";
        public string text { get { return value; } set { this.value = value ?? ""; } }
        public Color color { get; set; } = Color.white;
        public bool richText { get; set; } = true;
        public float characterSize { get; set; } = 1f;
        public float lineSpacing { get; set; } = 1f;
        public float offsetZ { get; set; }
        public Font font { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAlignment alignment { get; set; }
        public TextAnchor anchor { get; set; }
        public int fontSize { get; set; }
        public float tabSize { get; set; } = 4f;
    }

    public static class RenderSettings
    {
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
        public static float ambientIntensity { get; set; } = 1f;
        public static bool fog { get; set; }
        public static Color fogColor { get; set; } = Color.gray;
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300f;
        public static float fogDensity { get; set; } = 0.01f;
        public static Material skybox { get; set; }
    }

    public static class QualitySettings
    {
        static int level = 2;
        public static string[] names { get; set; } = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        public static int GetQualityLevel() { return level; }
        // Each level's texture quality is full resolution, which a level switch applies.
        public static void SetQualityLevel(int index) { level = index; masterTextureLimit = 0; }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = index; masterTextureLimit = 0; }
        public static float shadowDistance { get; set; } = 40f;
        public static ShadowResolution shadowResolution { get; set; } = ShadowResolution.Medium;
        public static ShadowQuality shadows { get; set; } = ShadowQuality.All;
        public static int masterTextureLimit { get; set; }
        public static int antiAliasing { get; set; }
        public static int vSyncCount { get; set; } = 1;
        public static int pixelLightCount { get; set; } = 4;
        public static float lodBias { get; set; } = 1f;
    }

    public static class Graphics
    {
        /// <summary>
        /// No Blit overload draws anything, so a destination keeps its contents, where Unity
        /// renders the source into it.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { }
        public static void Blit(Texture source, Material mat) { }
        public static void Blit(Texture source, Material mat, int pass) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawIcon(Vector3 center, string name) { }
    }

    public struct Matrix4x4
    {
        public float m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33;
        public static Matrix4x4 identity { get { return new Matrix4x4 { m00 = 1f, m11 = 1f, m22 = 1f, m33 = 1f }; } }
        /// <summary>
        /// There is no divide by the bottom row, so this acts as MultiplyPoint3x4, whereas Unity's
        /// MultiplyPoint applies the projective divide.
        /// </summary>
        public Vector3 MultiplyPoint(Vector3 v) { return new Vector3(m00 * v.x + m01 * v.y + m02 * v.z + m03, m10 * v.x + m11 * v.y + m12 * v.z + m13, m20 * v.x + m21 * v.y + m22 * v.z + m23); }
        public Vector3 MultiplyPoint3x4(Vector3 v) { return MultiplyPoint(v); }
        public Vector3 MultiplyVector(Vector3 v) { return new Vector3(m00 * v.x + m01 * v.y + m02 * v.z, m10 * v.x + m11 * v.y + m12 * v.z, m20 * v.x + m21 * v.y + m22 * v.z); }
        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            var x = q * new Vector3(s.x, 0f, 0f); var y = q * new Vector3(0f, s.y, 0f); var z = q * new Vector3(0f, 0f, s.z);
            return new Matrix4x4 { m00 = x.x, m10 = x.y, m20 = x.z, m01 = y.x, m11 = y.y, m21 = y.z, m02 = z.x, m12 = z.y, m22 = z.z, m03 = pos.x, m13 = pos.y, m23 = pos.z, m33 = 1f };
        }
    }

    public static class ScreenCapture
    {
        /// <summary>
        /// No file is written here, and CaptureScreenshotAsTexture gives a blank screen-sized
        /// texture, not the rendered frame.
        /// </summary>
        public static void CaptureScreenshot(string filename) { }
        public static void CaptureScreenshot(string filename, int superSize) { }
        public static Texture2D CaptureScreenshotAsTexture() { return new Texture2D(Screen.width, Screen.height); }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
    public enum LightProbeUsage { Off = 0, BlendProbes = 1, UseProxyVolume = 2 }
    public enum ReflectionProbeUsage { Off = 0, BlendProbes = 1, BlendProbesAndSkybox = 2, Simple = 3 }
}
