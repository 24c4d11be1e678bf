/*
 * Loads an audio file from disk into a Unity AudioClip. It turns the path into an absolute URI,
 * picks the decoder from the extension, and runs a UnityWebRequest to completion while the calling
 * thread waits. Any failure is logged and gives null.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

namespace TELTALIA.Utilities
{
    public class AudioUtilities
    {
        public static AudioClip LoadAudioClipFromFile(string path)
        {
            if (path == null)
            {
                return null;
            }
            Uri uri;
            // Only absolute paths convert, such as "C:/audio/a.wav" or "/data/a.ogg"; a relative
            // path like "a.wav" is logged and gives null.
            if (!Uri.TryCreate(path, UriKind.Absolute, out uri))
            {
                Debug.LogError("Could not convert the path " + path + " to an Uri.");
                return null;
            }
            AudioClip audioClip = null;
            // WAV is used unless the extension is exactly ".ogg" or ".mp3"; the comparison is
            // case-sensitive, so "clip.OGG" is requested as WAV.
            AudioType audioType = AudioType.WAV;
            if (Path.GetExtension(path) == ".ogg")
            {
                audioType = AudioType.OGGVORBIS;
            }
            if (Path.GetExtension(path) == ".mp3")
            {
                audioType = AudioType.MPEG;
            }
            using (var request = UnityWebRequestMultimedia.GetAudioClip(uri.AbsoluteUri, audioType))
            {
                request.SendWebRequest();
                while (!request.isDone)
                {
                    Task.Delay(5).Wait();
                }
                if (request.result != UnityWebRequest.Result.Success)
                {
                    Debug.LogError(request.error ?? "");
                    return null;
                }
                audioClip = DownloadHandlerAudioClip.GetContent(request);
            }
            return audioClip;
        }
    }
}
