// Stand-in for UnityEngine.PlayerPrefs, Resources, TextAsset, AudioClip and WWW (Unity is not here):
// preferences kept in a file in Application.persistentDataPath, assets read from the Resources folder
// beside the build (TextAsset from a file, AudioClip from a WAV with its real length), local WWW loads.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static string loadedFrom;
        static Dictionary<string, object> values = new Dictionary<string, object>();

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
        static string Esc(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unesc(string s)
        {
            var b = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
                if (s[i] == '\\' && i + 1 < s.Length) { char c = s[++i]; b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c); }
                else b.Append(s[i]);
            return b.ToString();
        }

        // The values of the current data folder; read again when the folder changes.
        static Dictionary<string, object> Data
        {
            get
            {
                string path = FilePath;
                // When persistentDataPath changes, values set under the old folder but not yet
                // saved are dropped; Unity keeps one store for the whole run.
                if (path == loadedFrom) return values;
                loadedFrom = path;
                values = new Dictionary<string, object>();
                if (File.Exists(path))
                    foreach (string line in File.ReadAllLines(path))
                    {
                        string[] p = line.Split('\t');
                        if (p.Length != 3) continue;
                        string key = Unesc(p[0]);
                        if (p[1] == "i") values[key] = int.Parse(p[2], CultureInfo.InvariantCulture);
                        else if (p[1] == "f") values[key] = float.Parse(p[2], CultureInfo.InvariantCulture);
                        else values[key] = Unesc(p[2]);
                    }
                return values;
            }
        }

        /// <summary>
        /// There is no SetString or HasKey here, unlike Unity's PlayerPrefs, so a string value can
        /// only come from the file; a key that is missing or holds another type gives the default.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Data.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => Data[key] = value;
        public static void SetFloat(string key, float value) => Data[key] = value;
        public static void DeleteKey(string key) => Data.Remove(key);

        public static void Save()
        {
            var lines = new List<string>();
            foreach (var kv in Data)
                lines.Add(Esc(kv.Key) + "\t" + (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" +
                          (kv.Value is string s ? Esc(s) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture)));
            File.WriteAllLines(FilePath, lines);
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        internal TextAsset(string name, byte[] bytes) { this.name = name; data = bytes; }
        public byte[] bytes => data;
        public string text => new StreamReader(new MemoryStream(data), Encoding.UTF8, true).ReadToEnd();
        public override string ToString() => text;
    }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }
        public int frequency { get; private set; }
        public int channels { get; private set; }
        public int samples { get; private set; }

        // A clip read from WAV data: the length follows from the format and the data chunk's size.
        internal static AudioClip FromBytes(string name, byte[] b)
        {
            var clip = new AudioClip { name = name };
            // Only RIFF WAVE data is read: the .ogg, .mp3 and .aif files that Resources passes
            // here give a clip whose length, frequency, channels and samples stay 0, where Unity
            // decodes them.
            if (b.Length < 12 || Encoding.ASCII.GetString(b, 0, 4) != "RIFF" || Encoding.ASCII.GetString(b, 8, 4) != "WAVE") return clip;
            int bits = 16;
            for (int i = 12; i + 8 <= b.Length;)
            {
                string id = Encoding.ASCII.GetString(b, i, 4);
                int size = BitConverter.ToInt32(b, i + 4);
                if (id == "fmt ")
                {
                    clip.channels = BitConverter.ToInt16(b, i + 10);
                    clip.frequency = BitConverter.ToInt32(b, i + 12);
                    bits = BitConverter.ToInt16(b, i + 22);
                }
                else if (id == "data" && clip.channels > 0 && clip.frequency > 0)
                {
                    size = Math.Min(size, b.Length - i - 8);
                    clip.samples = size / (clip.channels * Math.Max(1, bits / 8));
                    clip.length = (float)clip.samples / clip.frequency;
                }
                i += 8 + size + (size & 1);
            }
            return clip;
        }
    }

    public static class Resources
    {
        static readonly string[] audio = { ".wav", ".ogg", ".mp3", ".aif", ".aiff" };

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        // The first file in Resources/ named path (without its extension) that makes an asset of the type.
        public static Object Load(string path, Type type)
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            string name = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            string[] files = Directory.GetFiles(dir);
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
            {
                if (Path.GetFileNameWithoutExtension(file) != name || file.EndsWith(".meta")) continue;
                byte[] bytes = File.ReadAllBytes(file);
                // Every file that is not audio becomes a TextAsset, so an image here never loads
                // as the Texture2D that Unity would import, and Load<Texture2D> returns null for
                // it.
                Object asset = Array.IndexOf(audio, Path.GetExtension(file).ToLowerInvariant()) >= 0
                    ? AudioClip.FromBytes(name, bytes) : new TextAsset(name, bytes);
                if (type.IsInstanceOfType(asset)) return asset;
            }
            return null;
        }
    }

    public class WWW : IDisposable
    {
        public string url { get; }
        /// <summary>
        /// The file is read in the constructor, so this is true at once; Unity's WWW downloads in
        /// the background and isDone turns true later.
        /// </summary>
        public bool isDone => true;
        public string error { get; }
        public byte[] bytes { get; } = new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);

        // Only local (file://) loads can be served here; anything else ends with an error.
        public WWW(string url)
        {
            this.url = url;
            if (!url.StartsWith("file://")) { error = "Cannot connect to destination host"; return; }
            string path = Uri.UnescapeDataString(url.Substring(7));
            if (File.Exists(path)) bytes = File.ReadAllBytes(path);
            else error = "Couldn't open file " + path;
        }

        public AudioClip GetAudioClip(bool threeD) => AudioClip.FromBytes(Path.GetFileNameWithoutExtension(url), bytes);
        /// <summary>
        /// Disposing does nothing here; Unity's Dispose aborts a download still running and frees
        /// its data.
        /// </summary>
        public void Dispose() { }

        // As Unity's: UTF-8 bytes, space as '+', controls, non-ASCII and reserved characters as %XX.
        public static string EscapeURL(string s)
        {
            const string forbidden = "@&;:<>=?\"'/\\!#%+$,{}|^[]`";
            var b = new StringBuilder();
            foreach (byte c in Encoding.UTF8.GetBytes(s))
                if (c == ' ') b.Append('+');
                else if (c < 32 || c > 126 || forbidden.IndexOf((char)c) >= 0) b.Append('%').Append(c.ToString("X2"));
                else b.Append((char)c);
            return b.ToString();
        }
    }
}
