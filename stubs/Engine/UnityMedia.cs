// Stand-in for Unity's engine API: Resources, TextAsset, Texture2D, Sprite, audio, SpriteRenderer and Camera.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    // Assets from <BaseDirectory>/Resources: .json/.txt -> TextAsset, .png/.jpg -> Sprite or Texture2D, .wav -> AudioClip.
    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            string dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? string.Empty);
            string name = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            foreach (var file in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
                if (Path.GetFileNameWithoutExtension(file) == name)
                {
                    var asset = LoadFile(file, systemTypeInstance);
                    if (asset != null) return asset;
                }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => LoadFile(f, typeof(T)) as T).Where(a => a != null).ToArray();
        }

        static Object LoadFile(string file, Type type)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            Type kind = ext == ".json" || ext == ".txt" || ext == ".bytes" ? typeof(TextAsset)
                : ext == ".png" || ext == ".jpg" || ext == ".jpeg" ? (type == typeof(Texture2D) ? typeof(Texture2D) : typeof(Sprite))
                : ext == ".wav" ? typeof(AudioClip) : null;
            if (kind == null || !type.IsAssignableFrom(kind)) return null;
            if (cache.TryGetValue((file, kind), out var cached) && cached != null) return cached;

            string name = Path.GetFileNameWithoutExtension(file);
            Object asset;
            if (kind == typeof(TextAsset)) asset = new TextAsset(File.ReadAllBytes(file));
            else if (kind == typeof(AudioClip)) asset = AudioClip.FromWav(File.ReadAllBytes(file));
            else if (kind == typeof(Texture2D))
            {
                var tex = new Texture2D(2, 2);
                if (!tex.LoadImage(File.ReadAllBytes(file))) { Debug.LogError("Could not decode image " + file); return null; }
                asset = tex;
            }
            else
            {
                var tex = (Texture2D)LoadFile(file, typeof(Texture2D));
                if (tex == null) return null;
                asset = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            }
            if (asset == null) return null;
            asset.name = name;
            cache[(file, kind)] = asset;
            return asset;
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? string.Empty); }
        internal TextAsset(byte[] bytes) { data = bytes; }

        public byte[] bytes => data;
        public string text
        {
            get
            {
                bool bom = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF;
                return bom ? Encoding.UTF8.GetString(data, 3, data.Length - 3) : Encoding.UTF8.GetString(data);
            }
        }
        public override string ToString() => text;
    }

    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7 }

    // Pixels kept as RGBA bytes, row 0 at the bottom like Unity.
    public class Texture2D : Object
    {
        byte[] data;
        bool readable = true;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// The mipChain argument is ignored here and no mip levels are kept, unlike Unity, which
        /// builds a mip chain when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.format = format;
            Allocate(width, height);
        }

        public int width { get; private set; }
        public int height { get; private set; }
        public TextureFormat format { get; private set; }
        /// <summary>
        /// Every format is stored as four full bytes per pixel here, and the format only decides
        /// whether alpha is forced to 255; Unity really stores RGB565 and ARGB4444 with fewer bits,
        /// so their values are rounded there but not here.
        /// </summary>
        bool opaque => format == TextureFormat.RGB24 || format == TextureFormat.RGB565;

        void Allocate(int w, int h)
        {
            width = w;
            height = h;
            data = new byte[w * h * 4];
            if (opaque) for (int i = 3; i < data.Length; i += 4) data[i] = 255;
        }

        void CheckReadable()
        {
            if (!readable) throw new UnityException("Texture '" + name + "' is not readable, the texture memory can not be accessed from scripts.");
        }

        static byte ToByte(float v) => (byte)Math.Round(Mathf.Clamp01(v) * 255f);

        public Color GetPixel(int x, int y)
        {
            CheckReadable();
            // Out-of-range coordinates are always clamped to the nearest edge here, while Unity
            // clamps or repeats them according to the texture's wrap mode.
            int i = (Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)) * 4;
            return new Color(data[i] / 255f, data[i + 1] / 255f, data[i + 2] / 255f, data[i + 3] / 255f);
        }

        public void SetPixel(int x, int y, Color color)
        {
            CheckReadable();
            if (x < 0 || y < 0 || x >= width || y >= height) return;
            int i = (y * width + x) * 4;
            data[i] = ToByte(color.r);
            data[i + 1] = ToByte(color.g);
            data[i + 2] = ToByte(color.b);
            data[i + 3] = opaque ? (byte)255 : ToByte(color.a);
        }

        public Color[] GetPixels()
        {
            var colors = new Color[width * height];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++) colors[y * width + x] = GetPixel(x, y);
            return colors;
        }

        public void SetPixels(Color[] colors)
        {
            if (colors.Length != width * height) throw new ArgumentException("SetPixels: array size does not match the texture size.");
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++) SetPixel(x, y, colors[y * width + x]);
        }

        // As in Unity, the content is undefined (here blank) after a resize.
        public bool Resize(int width, int height)
        {
            Allocate(width, height);
            return true;
        }

        // No GPU here: Apply only honours makeNoLongerReadable.
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
        {
            if (makeNoLongerReadable) readable = false;
        }

        // The screen is never drawn, so what is read is opaque black.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++) SetPixel(destX + x, destY + y, Color.black);
        }

        byte[] TopDown(int comps)
        {
            var rows = new byte[width * height * comps];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    for (int c = 0; c < comps; c++)
                        rows[((height - 1 - y) * width + x) * comps + c] = data[(y * width + x) * 4 + c];
            return rows;
        }

        public byte[] EncodeToPNG()
        {
            CheckReadable();
            int comps = opaque ? 3 : 4;
            using (var ms = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WritePng(TopDown(comps), width, height,
                    opaque ? StbImageWriteSharp.ColorComponents.RedGreenBlue : StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
                return ms.ToArray();
            }
        }

        public byte[] EncodeToJPG(int quality = 75)
        {
            CheckReadable();
            using (var ms = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WriteJpg(TopDown(3), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlue, ms, quality);
                return ms.ToArray();
            }
        }

        public bool LoadImage(byte[] bytes)
        {
            StbImageSharp.ImageResult img;
            try { img = StbImageSharp.ImageResult.FromMemory(bytes, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            // Every decoded image becomes RGBA32 here, whereas Unity loads JPG data as RGB24 and
            // PNG data as ARGB32.
            format = TextureFormat.RGBA32;
            Allocate(img.Width, img.Height);
            for (int y = 0; y < height; y++)
                Array.Copy(img.Data, (height - 1 - y) * width * 4, data, y * width * 4, width * 4);
            readable = true;
            return true;
        }

        internal override Object CloneAsset()
        {
            var copy = (Texture2D)base.CloneAsset();
            copy.data = (byte[])data.Clone();
            return copy;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            if (texture == null) throw new ArgumentNullException(nameof(texture));
            if (rect.x < 0 || rect.y < 0 || rect.xMax > texture.width || rect.yMax > texture.height)
                throw new ArgumentException("Could not create sprite " + rect + " from a " + texture.width + "x" + texture.height + " texture.");
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(rect.width * pivot.x, rect.height * pivot.y), pixelsPerUnit = pixelsPerUnit };
        }
    }

    public class AudioClip : Object
    {
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public int samples { get; private set; }
        public float length => frequency == 0 ? 0f : (float)samples / frequency;

        // Reads the RIFF/WAVE header: format chunk and data size.
        internal static AudioClip FromWav(byte[] b)
        {
            if (b.Length < 12 || Encoding.ASCII.GetString(b, 0, 4) != "RIFF" || Encoding.ASCII.GetString(b, 8, 4) != "WAVE")
            {
                Debug.LogError("Not a WAVE file.");
                return null;
            }
            var clip = new AudioClip();
            int bits = 16, dataSize = 0;
            for (int pos = 12; pos + 8 <= b.Length;)
            {
                string id = Encoding.ASCII.GetString(b, pos, 4);
                int size = BitConverter.ToInt32(b, pos + 4);
                if (id == "fmt " && pos + 24 <= b.Length)
                {
                    clip.channels = BitConverter.ToInt16(b, pos + 10);
                    clip.frequency = BitConverter.ToInt32(b, pos + 12);
                    bits = BitConverter.ToInt16(b, pos + 22);
                }
                else if (id == "data") dataSize = Math.Min(size, b.Length - pos - 8);
                pos += 8 + size + (size & 1);
            }
            int frame = Math.Max(1, clip.channels * bits / 8);
            clip.samples = dataSize / frame;
            return clip;
        }
    }

    public class AudioSource : Behaviour
    {
        float _volume = 1f, startTime;
        bool playing;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get => _volume; set => _volume = Mathf.Clamp01(value); }
        public bool isPlaying => playing && clip != null && (loop || Time.time - startTime <= clip.length);

        public void Play()
        {
            if (clip == null) { Debug.LogWarning("AudioSource.Play: no clip set."); return; }
            playing = true;
            startTime = Time.time;
        }

        public void Stop() => playing = false;
    }

    public static class AudioListener
    {
        public static bool pause { get; set; }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;

        // Unity picks the camera tagged MainCamera; tags are not kept here, so the first active camera.
        public static Camera main
        {
            get
            {
                foreach (var go in EngineHost.Hierarchy())
                    if (go.activeInHierarchy)
                    {
                        var cam = go.GetComponent<Camera>();
                        if (cam != null && cam.enabled) return cam;
                    }
                return null;
            }
        }
    }
}
