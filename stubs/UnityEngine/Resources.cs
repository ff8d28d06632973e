// Stand-in for the Unity engine: Resources (host-registered prefabs, text files under a folder), TextAsset and WWW.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] _bytes;

        internal TextAsset(string name, byte[] bytes)
        {
            this.name = name;
            _bytes = bytes;
        }

        public string text { get { return Encoding.UTF8.GetString(_bytes); } }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();
        private static readonly Dictionary<string, TextAsset> _texts = new Dictionary<string, TextAsset>();

        // The folder that Unity's Resources folder stands for (the game's src/Resources).
        public static string Folder { get; set; }

        public static void RegisterPrefab(string path, GameObject prefab)
        {
            _prefabs[path] = prefab;
        }

        // A prefab or a text file with any extension; null when none.
        public static T Load<T>(string path) where T : Object
        {
            GameObject prefab;
            if (_prefabs.TryGetValue(path, out prefab) && prefab != null && prefab is T)
            {
                return prefab as T;
            }
            if (!typeof(T).IsAssignableFrom(typeof(TextAsset)))
            {
                return null;
            }
            TextAsset text;
            if (!_texts.TryGetValue(path, out text))
            {
                text = ReadText(path);
                if (text != null)
                {
                    _texts[path] = text;
                }
            }
            return text as T;
        }

        private static TextAsset ReadText(string path)
        {
            if (string.IsNullOrEmpty(Folder))
            {
                return null;
            }
            string dir = Path.Combine(Folder, Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir))
            {
                return null;
            }
            string file = Path.GetFileName(path);
            // Any extension other than .meta counts, and the first file Directory.GetFiles lists
            // is taken; Unity loads a TextAsset only from its supported text extensions.
            foreach (string candidate in Directory.GetFiles(dir, file + ".*"))
            {
                if (Path.GetFileNameWithoutExtension(candidate) == file && Path.GetExtension(candidate) != ".meta")
                {
                    return new TextAsset(file, File.ReadAllBytes(candidate));
                }
            }
            return null;
        }

        internal static void Reset()
        {
            _prefabs.Clear();
            _texts.Clear();
        }
    }

    // A GET in the background (or a local file read); a coroutine that yields it waits until isDone.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };

        private readonly string _url;
        private volatile bool _isDone;
        private byte[] _bytes = new byte[0];
        private string _error;

        public WWW(string url)
        {
            _url = url;
            Task.Run(() => Fetch());
        }

        public bool isDone { get { return _isDone; } }
        public byte[] bytes { get { return _bytes; } }
        public string text { get { return _isDone ? Encoding.UTF8.GetString(_bytes) : ""; } }
        // Null on success.
        public string error { get { return _error; } }
        public override bool keepWaiting { get { return !_isDone; } }

        private async Task Fetch()
        {
            try
            {
                Uri uri;
                if (!Uri.TryCreate(_url, UriKind.Absolute, out uri) || uri.IsFile)
                {
                    _bytes = File.ReadAllBytes(uri != null && uri.IsFile ? uri.LocalPath : _url);
                }
                else
                {
                    using (HttpResponseMessage response = await _client.GetAsync(uri))
                    {
                        _bytes = await response.Content.ReadAsByteArrayAsync();
                        if (!response.IsSuccessStatusCode)
                        {
                            _error = (int)response.StatusCode + " " + response.ReasonPhrase;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _error = e is TaskCanceledException ? "Request timeout" : e.GetBaseException().Message;
            }
            _isDone = true;
        }

        /// <summary>
        /// Does nothing here, so a running fetch still completes; Unity's Dispose aborts a download
        /// in progress.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
