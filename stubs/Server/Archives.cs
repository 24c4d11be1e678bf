// Stands in for the backend's package builder: reads uploaded scene archives and writes the HockeyArchive
// zips that the client downloads (format in the project's client/server contract).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.Json.Nodes;

namespace TeltaliaServer
{
    /// <summary>
    /// HockeyArchive zips: `archive.json` ({"Scene": ...} or {"Package": ..., "Date": ...}) and each scene's
    /// files under `scenes/{key}/` (file, preview, audio).
    /// </summary>
    public static class Archives
    {
        /// <summary>
        /// An uploaded single-scene archive: its Scene object, the folder key of its files and its kind
        /// (Animation, Picture or Video). Throws InvalidDataException when it is no such archive.
        /// </summary>
        public static (JsonObject scene, string folder, string type) ReadSceneUpload(byte[] zip)
        {
            try
            {
                using (var archive = new ZipArchive(new MemoryStream(zip), ZipArchiveMode.Read))
                {
                    var jsonEntry = archive.Entries.FirstOrDefault(e => Name(e) == "archive.json");
                    if (jsonEntry == null)
                    {
                        throw new InvalidDataException("archive.json is missing");
                    }
                    JsonObject scene;
                    using (var stream = jsonEntry.Open())
                    {
                        scene = JsonNode.Parse(stream)?["Scene"] as JsonObject;
                    }
                    if (scene == null)
                    {
                        throw new InvalidDataException("archive.json holds no Scene");
                    }
                    var folder = archive.Entries.Select(Name).Where(n => n.StartsWith("scenes/")).Select(n => n.Split('/')[1])
                        .FirstOrDefault(k => k.Length > 0);
                    if (folder == null)
                    {
                        var uid = scene["Uid"]?.ToString();
                        folder = string.IsNullOrEmpty(uid) || uid == "0" ? scene["Id"]?.ToString() ?? "" : uid;
                    }
                    return (scene, folder, SceneType(scene["Type"]));
                }
            }
            catch (Exception e) when (e is not InvalidDataException)
            {
                throw new InvalidDataException(e.Message, e);
            }
        }

        /// <summary>
        /// The uploaded scene as a single-scene archive under its server uid: "Uid" set and the files
        /// moved to `scenes/{uid}/`.
        /// </summary>
        public static byte[] SingleScene(long uid, JsonObject scene, byte[] upload, string folder)
        {
            var copy = (JsonObject)scene.DeepClone();
            copy["Uid"] = uid;
            return Write(new JsonObject { ["Scene"] = copy }, new[] { (uid, upload, folder) });
        }

        /// <summary>
        /// A package archive: the package with its ScenesInPackage (each the uploaded Scene with its server
        /// Uid, Minutes and Order) and each scene's files under `scenes/{uid}/`.
        /// </summary>
        public static byte[] Package(JsonObject package, IEnumerable<(long uid, int minutes, JsonObject scene, byte[] upload, string folder)> scenes)
        {
            var list = new JsonArray();
            var files = new List<(long, byte[], string)>();
            int order = 0;
            foreach (var s in scenes)
            {
                var copy = (JsonObject)s.scene.DeepClone();
                copy["Uid"] = s.uid;
                copy["Minutes"] = s.minutes;
                copy["Order"] = order++;
                list.Add(copy);
                if (!files.Any(f => f.Item1 == s.uid))
                {
                    files.Add((s.uid, s.upload, s.folder));
                }
            }
            package["ScenesInPackage"] = list;
            return Write(new JsonObject { ["Package"] = package, ["Date"] = null }, files);
        }

        /// <summary>
        /// The preview image of an uploaded scene (its bytes and extension), or null when it has none.
        /// </summary>
        public static (byte[] bytes, string extension)? Preview(byte[] upload, string folder)
        {
            using (var archive = new ZipArchive(new MemoryStream(upload), ZipArchiveMode.Read))
            {
                var entry = archive.Entries.FirstOrDefault(e => Name(e).StartsWith($"scenes/{folder}/preview"));
                if (entry == null)
                {
                    return null;
                }
                using (var stream = entry.Open())
                using (var memory = new MemoryStream())
                {
                    stream.CopyTo(memory);
                    return (memory.ToArray(), Path.GetExtension(Name(entry)));
                }
            }
        }

        private static byte[] Write(JsonObject json, IEnumerable<(long uid, byte[] upload, string folder)> scenes)
        {
            using (var memory = new MemoryStream())
            {
                using (var archive = new ZipArchive(memory, ZipArchiveMode.Create, true))
                {
                    using (var writer = new StreamWriter(archive.CreateEntry("archive.json").Open()))
                    {
                        writer.Write(json.ToJsonString());
                    }
                    foreach (var (uid, upload, folder) in scenes)
                    {
                        using (var source = new ZipArchive(new MemoryStream(upload), ZipArchiveMode.Read))
                        {
                            var prefix = $"scenes/{folder}/";
                            foreach (var entry in source.Entries.Where(e => Name(e).StartsWith(prefix) && Name(e).Length > prefix.Length))
                            {
                                using (var from = entry.Open())
                                using (var to = archive.CreateEntry($"scenes/{uid}/{Name(entry).Substring(prefix.Length)}").Open())
                                {
                                    from.CopyTo(to);
                                }
                            }
                        }
                    }
                }
                return memory.ToArray();
            }
        }

        private static string Name(ZipArchiveEntry entry)
        {
            return entry.FullName.Replace('\\', '/');
        }

        /// <summary>
        /// SceneType as Newtonsoft writes it: a number (Animation 0, Picture 1, Video 2, Poomsae3D 3) or a name.
        /// </summary>
        private static string SceneType(JsonNode type)
        {
            switch (type?.ToString())
            {
                case "1":
                case "Picture":
                    return "Picture";
                case "2":
                case "Video":
                    return "Video";
                default:
                    return "Animation";
            }
        }
    }
}
