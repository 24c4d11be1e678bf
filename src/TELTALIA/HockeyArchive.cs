using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TELTALIA.Models;

namespace TELTALIA
{
    /// <summary>
    /// A zip of one scene or of a package with its scenes. archive.json holds {"Scene": ...} or
    /// {"Package": ..., "Date": ...}; the files of each scene lie under scenes/{key}/ as file, preview
    /// and audio with the extensions of their sources, key being the scene's Uid, or its Id while
    /// the Uid is 0. An archive is made empty, filled and compressed, or opened from a folder it
    /// was extracted to.
    /// </summary>
    public class HockeyArchive
    {
        private const string jsonFileName = "archive.json";

        private readonly string _folder;
        private readonly Dictionary<string, string> _files = new Dictionary<string, string>();

        public bool IsValid { get; private set; }

        /// <summary>
        /// Why the archive is not valid, when it failed with an exception.
        /// </summary>
        public Exception Exception { get; private set; }

        public Package Package { get; set; }

        public Scene Scene { get; set; }

        public DateTime? Date { get; set; }

        /// <summary>
        /// A new archive, to be filled and compressed.
        /// </summary>
        public HockeyArchive()
        {
            IsValid = true;
        }

        /// <summary>
        /// An archive already extracted to the folder.
        /// </summary>
        public HockeyArchive(string extractedFolder)
        {
            _folder = extractedFolder;
            read();
        }

        /// <summary>
        /// Extracts the zip into the folder and opens it.
        /// </summary>
        public HockeyArchive(string archiveFilePath, string extractFolder)
        {
            _folder = extractFolder;
            try
            {
                new FastZip().ExtractZip(archiveFilePath, extractFolder, null);
            }
            catch (Exception e)
            {
                Exception = e;
                return;
            }
            read();
        }

        public string GetSceneFilePath(Scene scene)
        {
            return getPath(scene, "file");
        }

        public string GetScenePreviewPath(Scene scene)
        {
            return getPath(scene, "preview");
        }

        /// <summary>
        /// Null when the scene has no audio comment.
        /// </summary>
        public string GetAudioCommentFilePath(Scene scene)
        {
            return getPath(scene, "audio");
        }

        public void SetSceneFilePath(Scene scene, string path)
        {
            setPath(scene, "file", path);
        }

        public void SetScenePreviewPath(Scene scene, string path)
        {
            setPath(scene, "preview", path);
        }

        public void SetAudioCommentPath(Scene scene, string path)
        {
            setPath(scene, "audio", path);
        }

        public void Compress(string outPath)
        {
            var json = Scene != null
                ? JsonConvert.SerializeObject(new { Scene = Scene })
                : JsonConvert.SerializeObject(new { Package = Package, Date = Date });

            using (var stream = new ZipOutputStream(File.Create(outPath)))
            {
                var jsonBytes = Encoding.UTF8.GetBytes(json);
                stream.PutNextEntry(new ZipEntry(jsonFileName) { Size = jsonBytes.Length });
                stream.Write(jsonBytes, 0, jsonBytes.Length);

                foreach (var file in _files)
                {
                    stream.PutNextEntry(new ZipEntry(file.Key) { Size = new FileInfo(file.Value).Length });
                    using (var source = File.OpenRead(file.Value))
                    {
                        source.CopyTo(stream);
                    }
                }
                stream.Finish();
            }
        }

        private void read()
        {
            try
            {
                var json = JObject.Parse(File.ReadAllText(Path.Combine(_folder, jsonFileName)));
                Scene = json["Scene"]?.ToObject<Scene>();
                Package = json["Package"]?.ToObject<Package>();
                Date = json["Date"]?.ToObject<DateTime?>();
                IsValid = Scene != null || Package != null;
            }
            catch (Exception e)
            {
                Exception = e;
            }
        }

        private static string getEntryFolder(Scene scene)
        {
            return "scenes/" + (scene.Uid != 0 ? scene.Uid.ToString() : scene.Id.ToString()) + "/";
        }

        private string getPath(Scene scene, string name)
        {
            var entryPrefix = getEntryFolder(scene) + name + ".";
            var added = _files.FirstOrDefault(x => x.Key.StartsWith(entryPrefix));
            if (added.Key != null || _folder == null)
            {
                return added.Value;
            }

            var folder = Path.Combine(_folder, getEntryFolder(scene));
            return Directory.Exists(folder) ? Directory.GetFiles(folder, name + ".*").FirstOrDefault() : null;
        }

        private void setPath(Scene scene, string name, string path)
        {
            _files[getEntryFolder(scene) + name + Path.GetExtension(path)] = path;
        }
    }
}
