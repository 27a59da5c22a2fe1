// Stand-in for the engine's services, assets and device (time, screen, input, application,
// resources, textures, materials, renderers, cameras, logging, the Android bridge), written for
// this project; not the engine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using BigGustave;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor, OSXPlayer, WindowsPlayer, OSXWebPlayer, WindowsWebPlayer, WindowsEditor,
        IPhonePlayer, Android, LinuxPlayer, LinuxEditor, SamsungTVPlayer
    }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum LogType { Error, Assert, Warning, Log, Exception }
    public enum TextureFormat { RGB24, ARGB32, RGBA32 }
    public enum RenderTextureFormat { ARGB32, Default }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum LightShadows { None, Hard, Soft }
    public enum SkinQuality { Auto, Bone1, Bone2, Bone4 }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static int frameCount { get; private set; }
        internal static void Advance(float dt) { deltaTime = dt; time += dt; frameCount++; }
        internal static void Reset() { time = 0; deltaTime = 0; frameCount = 0; }
    }

    public static class Screen
    {
        /// <summary>
        /// Width and height are settable here, and Program sets them; in Unity they are read-only
        /// and come from the display.
        /// </summary>
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        /// <summary>Set by the host, as a device would report them.</summary>
        public static Touch[] touches { get; set; } = new Touch[0];
        public static int touchCount { get { return touches.Length; } }
        public static Touch GetTouch(int index) { return touches[index]; }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get; set; } = "PC";
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        /// <summary>
        /// platform and persistentDataPath have setters here, unlike Unity, where both are
        /// read-only.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "persistentData");
        public static string dataPath { get; set; } = AppContext.BaseDirectory;

        /// <summary>Writes a PNG of the screen, blank here, at the end of the frame.</summary>
        public static void CaptureScreenshot(string filename)
        {
            Host.endOfFrameActions.Add(() =>
            {
                var tex = new Texture2D(Screen.width, Screen.height);
                tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
                File.WriteAllBytes(filename, tex.EncodeToPNG());
            });
        }
        internal static void Raise(string condition, string stackTrace, LogType type)
        {
            if (logMessageReceived != null) logMessageReceived(condition, stackTrace, type);
        }
    }

    public static class Debug
    {
        static void Write(string text, string stack, LogType type)
        {
            if (Host.EchoLog) Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.Raise(text, stack, type);
        }
        public static void Log(object message) { Write(message == null ? "Null" : message.ToString(), string.Empty, LogType.Log); }
        /// <summary>
        /// The context object is dropped here; Unity keeps it with the message.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        /// <summary>
        /// A null message throws here when ToString is called, while Unity logs the text Null.
        /// </summary>
        public static void LogWarning(object message) { Write(message.ToString(), string.Empty, LogType.Warning); }
        public static void LogError(object message) { Write(message.ToString(), string.Empty, LogType.Error); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogException(Exception exception)
        {
            Write(exception.GetType().Name + ": " + exception.Message, exception.StackTrace, LogType.Exception);
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; private set; }
        public override string ToString() { return text; }
    }

    public static class Resources
    {
        /// <summary>Reads the file of that name, any extension, from the Resources folder beside the build.</summary>
        public static Object Load(string path)
        {
            var full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            var dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            // Any matching file comes back as a TextAsset holding its text, whatever its kind;
            // Unity gives the asset of its imported type.
            foreach (var file in Directory.GetFiles(dir, Path.GetFileName(full) + ".*"))
                if (Path.GetFileNameWithoutExtension(file) == Path.GetFileName(full))
                    return new TextAsset(File.ReadAllText(file)) { name = path };
            return null;
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            Resize(width, height);
            this.format = format;
        }
        public TextureFormat format { get; private set; }
        void Resize(int w, int h)
        {
            width = w;
            height = h;
            pixels = new Color[w * h];
        }
        public Color GetPixel(int x, int y) { return pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
        public void SetPixel(int x, int y, Color color) { pixels[y * width + x] = color; }
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            if (x < 0 || y < 0 || x + blockWidth > width || y + blockHeight > height)
                throw new ArgumentException("Texture rectangle is out of bounds");
            var r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    r[j * blockWidth + i] = GetPixel(x + i, y + j);
            return r;
        }
        /// <summary>Copies from the screen, which is blank (opaque black) in the stand-in.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int j = 0; j < (int)source.height && destY + j < height; j++)
                for (int i = 0; i < (int)source.width && destX + i < width; i++)
                    pixels[(destY + j) * width + destX + i] = Color.black;
        }
        /// <summary>
        /// Does nothing here; Unity uploads the pixels to the GPU.
        /// </summary>
        public void Apply() { }
        /// <summary>
        /// Leaves the pixels and format unchanged, unlike Unity, which compresses the texture.
        /// </summary>
        public void Compress(bool highQuality) { }

        /// <summary>Row 0 is the bottom row, as in the engine; a PNG stores the top row first.</summary>
        public bool LoadImage(byte[] data)
        {
            Png png;
            // Only PNG data decodes here; JPG data, which Unity also loads, makes this return
            // false.
            try { png = Png.Open(data); }
            catch (Exception) { return false; }
            Resize(png.Width, png.Height);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    var p = png.GetPixel(x, height - 1 - y);
                    pixels[y * width + x] = new Color(p.R / 255f, p.G / 255f, p.B / 255f, p.A / 255f);
                }
            return true;
        }
        public byte[] EncodeToPNG()
        {
            var builder = PngBuilder.Create(width, height, true);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    var c = pixels[y * width + x];
                    builder.SetPixel(new Pixel(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a), false), x, height - 1 - y);
                }
            using (var stream = new MemoryStream())
            {
                builder.Save(stream);
                return stream.ToArray();
            }
        }
        static byte ToByte(float v) { return (byte)Mathf.RoundToInt(Mathf.Clamp01(v) * 255); }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
        }
        public bool useMipMap { get; set; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            // pixelsPerUnit is ignored here; Unity keeps it on the sprite.
            return new Sprite { texture = texture, rect = rect, pivot = pivot };
        }
    }

    public class Shader : Object
    {
        static Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        public static Shader Find(string name)
        {
            Shader s;
            // Any name gives a shader here, made on first request; Unity returns null for a shader
            // it cannot find.
            if (!shaders.TryGetValue(name, out s)) shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        HashSet<string> keywords = new HashSet<string>();
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Material(Shader shader) { this.shader = shader; name = shader.name; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            keywords = new HashSet<string>(source.keywords);
            floats = new Dictionary<string, float>(source.floats);
            colors = new Dictionary<string, Color>(source.colors);
            textures = new Dictionary<string, Texture>(source.textures);
        }
        public Shader shader { get; set; }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public void EnableKeyword(string keyword) { keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { keywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) { return keywords.Contains(keyword); }
        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { float v; return floats.TryGetValue(name, out v) ? v : 0f; }
        public void SetColor(string name, Color value) { colors[name] = value; }
        public Color GetColor(string name) { Color v; return colors.TryGetValue(name, out v) ? v : new Color(0, 0, 0, 0); }
        public void SetTexture(string name, Texture value) { textures[name] = value; }
        public Texture GetTexture(string name) { Texture v; return textures.TryGetValue(name, out v) ? v : null; }
    }

    public class Renderer : Component
    {
        [SerializeField] Material[] m_Materials = new Material[0];
        bool instanced;
        public bool enabled = true;
        public bool receiveShadows = true;
        public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = (Material[])value.Clone(); }
        }
        public Material sharedMaterial { get { return m_Materials.Length > 0 ? m_Materials[0] : null; } }
        /// <summary>The first read gives this renderer its own copies of the shared materials.</summary>
        public Material[] materials
        {
            get
            {
                if (!instanced)
                {
                    instanced = true;
                    for (int i = 0; i < m_Materials.Length; i++)
                        if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
                }
                return (Material[])m_Materials.Clone();
            }
            set { instanced = true; m_Materials = (Material[])value.Clone(); }
        }
        public Material material { get { var m = materials; return m.Length > 0 ? m[0] : null; } }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Transform[] bones = new Transform[0];
        public Transform rootBone;
        public bool updateWhenOffscreen;
        public SkinQuality quality = SkinQuality.Auto;
    }

    public class Camera : Behaviour
    {
        public int cullingMask = -1;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public float fieldOfView = 60f;
        public RenderTexture targetTexture;
        public void CopyFrom(Camera other)
        {
            cullingMask = other.cullingMask;
            nearClipPlane = other.nearClipPlane;
            farClipPlane = other.farClipPlane;
            fieldOfView = other.fieldOfView;
            targetTexture = other.targetTexture;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
        }
        /// <summary>
        /// Empty here; Unity resets the camera's aspect to the screen ratio.
        /// </summary>
        public void ResetAspect() { }
    }

    public class Light : Behaviour
    {
        public LightShadows shadows = LightShadows.None;
    }

    public class GUIText : Behaviour
    {
        public string text = string.Empty;
    }

    [Serializable]
    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }
        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0;
            if (time <= keys[0].time) return keys[0].value;
            // Keys are joined by straight lines here; Unity follows the keys' tangents, so values
            // between keys can differ.
            for (int i = 1; i < keys.Length; i++)
                if (time <= keys[i].time)
                    return Mathf.Lerp(keys[i - 1].value, keys[i].value, (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time));
            return keys[keys.Length - 1].value;
        }
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha, time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) };
        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }
        public Color Evaluate(float time)
        {
            int ci, ai;
            float ct = Between(time, colorKeys.Length, k => colorKeys[k].time, out ci);
            float at = Between(time, alphaKeys.Length, k => alphaKeys[k].time, out ai);
            var c = Color.Lerp(colorKeys[Math.Max(ci - 1, 0)].color, colorKeys[ci].color, ct);
            c.a = Mathf.Lerp(alphaKeys[Math.Max(ai - 1, 0)].alpha, alphaKeys[ai].alpha, at);
            return c;
        }
        /// <summary>Finds the first key at or after time, i, and how far time lies from key i - 1 to it.</summary>
        static float Between(float time, int count, Func<int, float> timeAt, out int i)
        {
            for (i = 0; i < count; i++)
                if (time <= timeAt(i))
                    return i == 0 ? 1 : (time - timeAt(i - 1)) / (timeAt(i) - timeAt(i - 1));
            i = count - 1;
            return 1;
        }
    }

    /// <summary>Only local files are read; there is no network in the stand-in.</summary>
    public class WWW : YieldInstruction
    {
        public WWW(string url) { this.url = url; }
        public string url { get; private set; }
        public bool isDone { get { return true; } }
        string LocalPath { get { return url.StartsWith("file://") ? url.Substring(7) : url; } }
        public Texture2D texture
        {
            get
            {
                var tex = new Texture2D(2, 2);
                if (File.Exists(LocalPath)) tex.LoadImage(File.ReadAllBytes(LocalPath));
                return tex;
            }
        }
        public static string EscapeURL(string s) { return System.Net.WebUtility.UrlEncode(s); }
    }

    /// <summary>No Java here: objects are handed out and the calls made on them are logged.</summary>
    public class AndroidJavaObject
    {
        protected readonly string className;
        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            Debug.Log("AndroidJavaObject " + className);
        }
        public void Call(string methodName, params object[] args) { Debug.Log(className + "." + methodName + "()"); }
        public T GetStatic<T>(string fieldName)
        {
            Debug.Log(className + ".GetStatic " + fieldName);
            if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)))
                return (T)(object)new AndroidJavaObject(className + "." + fieldName);
            // A field of any other type gives its default value here, such as 0, false or null.
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
