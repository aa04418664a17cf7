// Stand-in for Unity (UnityEngine): assets - Resources.Load of text from Assets/Resources, TextAsset,
// WWW, AssetBundle, and art (textures, sprites, fonts, shaders, materials, audio clips) as blank
// placeholders that only hold their values; see README.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        /// <summary>Art types give a blank placeholder named after the request; anything else is the file
        /// Assets/Resources/path.* read as a TextAsset, or null when there is none.</summary>
        static Object Load(string path, Type type)
        {
            if (Placeholders.IsArt(type))
            {
                return Placeholders.Make(type, Path.GetFileName(path));
            }
            string full = Path.Combine(Application.dataPath, "Resources", path);
            string dir = Path.GetDirectoryName(full);
            string file = Path.GetFileName(full);
            if (!type.IsAssignableFrom(typeof(TextAsset)) || !Directory.Exists(dir))
            {
                return null;
            }
            foreach (string found in Directory.GetFiles(dir, file + ".*"))
            {
                if (Path.GetFileNameWithoutExtension(found) == file)
                {
                    return new TextAsset(File.ReadAllBytes(found)) { name = file };
                }
            }
            return null;
        }
    }

    /// <summary>Blank art that stands for what the game would load.</summary>
    static class Placeholders
    {
        internal static bool IsArt(Type type)
        {
            return type == typeof(GameObject) || type == typeof(Texture2D) || type == typeof(Sprite) || type == typeof(Font)
                || type == typeof(AudioClip) || type == typeof(Material) || type == typeof(Shader);
        }

        internal static Object Make(Type type, string name)
        {
            Object o;
            if (type == typeof(GameObject))
            {
                o = new GameObject(name, true, false);
            }
            else if (type == typeof(Sprite))
            {
                o = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f), 100);
            }
            else
            {
                o = type == typeof(Texture2D) ? new Texture2D(2, 2) : (Object)Activator.CreateInstance(type, true);
            }
            o.name = name;
            return o;
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;

        internal TextAsset(byte[] data)
        {
            this.data = data;
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); }
        }

        public override string ToString()
        {
            return text;
        }
    }

    /// <summary>A bundle of named assets, filled by whoever opens it; LoadAsset of a name it lacks is null.</summary>
    public class AssetBundle : Object
    {
        internal readonly System.Collections.Generic.Dictionary<string, Object> assets = new System.Collections.Generic.Dictionary<string, Object>();

        public Object LoadAsset(string name)
        {
            Object asset;
            return assets.TryGetValue(name, out asset) ? asset : null;
        }
    }

    /// <summary>A download: "file://" reads a local file at once; http(s) goes through HttpClient and is
    /// done on a later frame. On failure error is set and text is empty.</summary>
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly string url;
        byte[] data = new byte[0];
        volatile bool done;

        public WWW(string url)
        {
            this.url = url;
            if (url.StartsWith("http://") || url.StartsWith("https://"))
            {
                Task.Run(Fetch);
                return;
            }
            string path = url.StartsWith("file://") ? url.Substring("file://".Length) : url;
            try
            {
                data = File.ReadAllBytes(path);
            }
            catch (Exception e)
            {
                error = "Couldn't open file " + path + ": " + e.Message;
            }
            done = true;
        }

        async Task Fetch()
        {
            try
            {
                HttpResponseMessage response = await client.GetAsync(url);
                data = await response.Content.ReadAsByteArrayAsync();
                if (!response.IsSuccessStatusCode)
                {
                    error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            done = true;
        }

        public string error { get; private set; }

        public bool isDone
        {
            get { return done; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); }
        }

        /// <summary>A placeholder texture with the size of the PNG data, if it is one.</summary>
        public Texture2D texture
        {
            get
            {
                Texture2D t = new Texture2D(2, 2);
                t.LoadImage(data);
                return t;
            }
        }

        public void Dispose()
        {
        }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    /// <summary>A texture placeholder: it keeps its size, not its pixels.</summary>
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height)
        {
        }

        public void SetPixel(int x, int y, Color color)
        {
        }

        public void Apply()
        {
        }

        /// <summary>Takes the size from PNG data; true when there is data.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data != null && data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
            return data != null && data.Length > 0;
        }
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        DXT1 = 10,
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, name = texture?.name };
        }
    }

    public class Font : Object
    {
        public void RequestCharactersInTexture(string characters)
        {
        }
    }

    public class Shader : Object
    {
        /// <summary>A placeholder shader of that name.</summary>
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }
    }

    /// <summary>Draws nothing; it holds the shader properties set on it.</summary>
    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }

        public float GetFloat(string name)
        {
            float value;
            return floats.TryGetValue(name, out value) ? value : 0f;
        }
    }

    public class AudioClip : Object
    {
    }
}
