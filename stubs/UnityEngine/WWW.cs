// Stand-in for the Unity engine (not Unity itself): WWW over HttpClient (which honours http_proxy)
// and file:// from disk, WWWForm, Texture2D, PlayerPrefs kept in a file, and Resources text assets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW
    {
        const int FileChunk = 64 * 1024;
        static HttpClient client;
        readonly Task<(byte[], string)> request;
        readonly Stream file;
        readonly MemoryStream read = new MemoryStream();
        bool done;

        public WWW(string url) : this(url, (byte[])null) { }
        public WWW(string url, WWWForm form) : this(url, form.data) { }

        public WWW(string url, byte[] postData)
        {
            try
            {
                if (url.StartsWith("file://")) file = File.OpenRead(url.Substring("file://".Length));
                else request = Send(url, postData);
            }
            catch (Exception e)
            {
                (error, done) = (e.Message, true);
            }
        }

        /// <summary>Read like any WWW: the stand-in keeps no cache.</summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url);

        static async Task<(byte[], string)> Send(string url, byte[] postData)
        {
            client ??= new HttpClient();
            var message = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (postData != null)
            {
                message.Content = new ByteArrayContent(postData);
                message.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
            }
            try
            {
                var response = await client.SendAsync(message);
                var body = await response.Content.ReadAsByteArrayAsync();
                return (body, response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase);
            }
            catch (Exception e)
            {
                return (null, e.Message);
            }
        }

        /// <summary>One frame's work: a chunk of a file, or waiting for the HTTP answer.</summary>
        internal void Step()
        {
            if (done) return;
            if (request != null)
            {
                request.Wait(TimeSpan.FromSeconds(10));
                return;
            }
            try
            {
                var buffer = new byte[FileChunk];
                int n = file.Read(buffer, 0, buffer.Length);
                read.Write(buffer, 0, n);
                if (n == 0 || read.Length >= file.Length) (bytes, done) = (read.ToArray(), true);
            }
            catch (Exception e)
            {
                (error, done) = (e.Message, true);
            }
            if (done) file.Dispose();
        }

        public bool isDone
        {
            get
            {
                if (!done && request != null && request.IsCompleted) ((bytes, error), done) = (request.Result, true);
                return done;
            }
        }

        public float progress => isDone ? 1f : file != null && file.Length > 0 ? (float)read.Length / file.Length : 0f;
        public string error { get; private set; }
        public byte[] bytes { get; private set; }
        public string text => bytes == null ? "" : Encoding.UTF8.GetString(bytes);
        public Texture2D texture => new Texture2D(bytes);
    }

    public class WWWForm
    {
        readonly List<string> fields = new List<string>();
        public void AddField(string fieldName, string value) => fields.Add(Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(value));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields));
    }

    /// <summary>No renderer is rebuilt: the texture keeps the downloaded image bytes, and encoding
    /// gives them back as they came.</summary>
    public class Texture2D : Object
    {
        readonly byte[] image;
        internal Texture2D(byte[] image) { this.image = image; }
        public byte[] EncodeToJPG() => image;
    }

    /// <summary>Kept as JSON in PlayerPrefs.json under persistentDataPath, written on each change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> prefs;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, string> Prefs => prefs ??= File.Exists(FilePath)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
            : new Dictionary<string, string>();

        public static string GetString(string key) => Prefs.TryGetValue(key, out var v) ? v : "";
        public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out var v) ? int.Parse(v) : defaultValue;
        public static void SetInt(string key, int value) => SetString(key, value.ToString());

        public static void SetString(string key, string value)
        {
            Prefs[key] = value;
            // Written to disk on every set in this stub, unlike Unity, which writes on
            // PlayerPrefs.Save or on quit.
            File.WriteAllText(FilePath, JsonSerializer.Serialize(prefs));
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    /// <summary>Text assets from the Resources folder beside the program (path + ".txt").</summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            // Only a TextAsset can come back: any other T gives null in this stub, while Unity
            // loads any asset type kept under Resources.
            return File.Exists(file) ? new TextAsset { name = path, text = File.ReadAllText(file) } as T : null;
        }
    }
}
