/*
 * Loads a song's resources from its local folder with UnityWebRequest inside coroutines.
 * LoadHandler lists the folder returned by Paths.GetMusicFolderPath, walks the subclass's
 * extension list in order, and for a match stores path and extention, asks the subclass for a
 * request, yields until it finishes and passes the response to GetFile for conversion.
 * AudioHandler, SpriteHandler, SheetHandler and InfoHandler only supply the extensions, the
 * request type and the conversion. Results reach the caller through a callback, with null when
 * nothing was loaded.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace DB.Handler
{
    internal abstract class LoadHandler
    {
        protected string folder = null;
        /// <summary>
        /// Per-instance state read by GetWebRequest and GetFile, so it must be assigned before the
        /// request is built; each pass overwrites it.
        /// </summary>
        protected string path = null;
        protected string extention = null;

        protected LoadHandler(string folder) => this.folder = folder;

        protected abstract string[] GetExtention();
        protected abstract UnityWebRequest GetWebRequest();
        protected abstract object GetFile(UnityWebRequest request);

        /// <summary>
        /// Loads a single file: within one extension only the first matching file is tried; if its
        /// request ends in ConnectionError the next extension is tried, any other result counts as
        /// success, and the callback gets null only when every extension fails or matches nothing.
        /// </summary>
        public IEnumerator Download(Action<object> onEndedLoad)
        {
            bool isSuccess = false;
            var files = Directory.GetFiles(Paths.GetMusicFolderPath(folder)).
                        Select(path => new { path, extention = Path.GetExtension(path) });

            foreach (string extention in GetExtention())
            {
                var matched = files.Where(file => file.extention.Equals(extention));
                if (matched.Count() > 0)
                {
                    path = matched.First().path;
                    this.extention = extention;
                    using (var request = GetWebRequest())
                    {
                        yield return request.SendWebRequest();
                        if (request.result != UnityWebRequest.Result.ConnectionError)
                        {
                            onEndedLoad?.Invoke(GetFile(request));
                            isSuccess = true;
                            break;
                        }
                    }
                }
            }
            if (!isSuccess) onEndedLoad?.Invoke(null);
        }

        /// <summary>
        /// Loads every file of the first extension that has any match, then stops without trying
        /// later extensions; files whose request ends in ConnectionError are left out, so the array
        /// can be shorter than the match count or empty, and null is passed only when no extension
        /// matched.
        /// </summary>
        public IEnumerator Downloads(Action<object[]> onEndedLoad)
        {
            bool isSuccess = false;
            var files = Directory.GetFiles(Paths.GetMusicFolderPath(folder)).
                        Select(path => new { path, extention = Path.GetExtension(path) }).
                        Where(file => file.extention != ".meta");

            foreach (string extention in GetExtention())
            {
                var matched = files.Where(file => file.extention.Equals(extention));
                if (matched.Count() > 0)
                {
                    var results = new List<object>();
                    this.extention = extention;

                    foreach(var file in matched)
                    {
                        // Set per file because GetWebRequest and GetFile both read path.
                        this.path = file.path;
                        using (var request = GetWebRequest())
                        {
                            yield return request.SendWebRequest();
                            if (request.result != UnityWebRequest.Result.ConnectionError)
                            {
                                results.Add(GetFile(request));
                            }
                        }
                    }
                    onEndedLoad?.Invoke(results.ToArray());
                    isSuccess = true;
                    break;
                }
            }
            if (!isSuccess) onEndedLoad?.Invoke(null);
        }
    }

    internal class AudioHandler : LoadHandler
    {
        private Dictionary<string, AudioType> extentions = null;
        public AudioHandler(string folder) : base(folder)
        {
            // Each key both selects the files to look for and gives the AudioType used to decode
            // them.
            extentions = new Dictionary<string, AudioType>()
            {
                { ".ogg",AudioType.OGGVORBIS },
                { ".mp3",AudioType.MPEG },
                { ".wav",AudioType.WAV },
            };
        }

        protected override string[] GetExtention() => extentions.Keys.ToArray();
        protected override UnityWebRequest GetWebRequest() => UnityWebRequestMultimedia.GetAudioClip(path, extentions[extention]);
        protected override object GetFile(UnityWebRequest request)
        {
            var audio = DownloadHandlerAudioClip.GetContent(request);
            // Names the clip after its source file, e.g. "intro.ogg".
            audio.name = Path.GetFileName(path);
            return audio;
        }
    }

    internal class SpriteHandler : LoadHandler
    {
        private string[] extentions = new string[] { ".jpg", ".jpeg", ".png" };
        public SpriteHandler(string folder) : base(folder) { }

        protected override string[] GetExtention() => extentions;
        protected override UnityWebRequest GetWebRequest() => UnityWebRequestTexture.GetTexture(path);
        protected override object GetFile(UnityWebRequest request)
        {
            var texture = DownloadHandlerTexture.GetContent(request);
            // The sprite covers the whole texture with its pivot at the centre.
            var sprite = Sprite.Create(texture,
                new Rect(0, 0, texture.width, texture.height),
                new Vector2(0.5f, 0.5f));
            sprite.name = "Album";
            return sprite;
        }
    }

    internal class SheetHandler : LoadHandler
    {
        private string[] extentions = new string[] { ".txt" };
        public SheetHandler(string folder) : base(folder) { }

        protected override string[] GetExtention() => extentions;
        protected override UnityWebRequest GetWebRequest() => UnityWebRequest.Get(path);
        /// <summary>
        /// Returns the body as raw text without parsing.
        /// </summary>
        protected override object GetFile(UnityWebRequest request) => request.downloadHandler.text;
    }

    internal class InfoHandler : LoadHandler
    {
        private string[] extentions = new string[] { ".info" };
        public InfoHandler(string folder) : base(folder) { }

        protected override string[] GetExtention() => extentions;
        protected override UnityWebRequest GetWebRequest() => UnityWebRequest.Get(path);
        protected override object GetFile(UnityWebRequest request) => request.downloadHandler.text;
    }
}
