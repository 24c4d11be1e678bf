/*
 * Static helpers that route coroutines and web downloads through a singleton MonoBehaviour, plus
 * texture routines that flatten transparency and premultiply alpha. Texture loads and file
 * downloads run as coroutines on UnityHelperGameObject, which reports the outcome through
 * callbacks after the request finishes.
 */
using System;
using System.Collections;


using UnityEngine;
using UnityEngine.Networking;

namespace GALLANIX
{
    public static class UnityHelper
    {
        public static void StartsCoroutine(IEnumerator routine)
        {
            Singleton<UnityHelperGameObject>.Instance.StartCoroutine(routine);
        }

        public static void LoadTextureAsync(Texture2D texture, string url, Action onComplete)
        {
            Singleton<UnityHelperGameObject>.Instance.LoadTextureAsync(texture, url, onComplete);
        }

        /// <summary>
        /// Downloads the file at url (http or file) and hands its bytes to onLoaded, or the
        /// request's error text to onError.
        /// </summary>
        public static void LoadFileFromUrlAsync(string url, Action<byte[]> onLoaded, Action<string> onError)
        {
            Singleton<UnityHelperGameObject>.Instance.StartCoroutine(Singleton<UnityHelperGameObject>.Instance.LoadFile(url, onLoaded, onError));
        }

        /// <summary>
        /// Decodes the image, blends its transparent pixels onto white because JPG has no alpha
        /// channel, encodes the result to JPG and destroys the temporary texture; a null input
        /// returns null. LoadImage resizes the 1x1 texture to the decoded image.
        /// </summary>
        public static Byte[] ConvertToJpgImage(byte[] image)
        {
            if (image != null)
            {
                Texture2D texture = new Texture2D(1, 1);
                texture.LoadImage(image);
                ApplyWhiteOnTransparentArea(texture);
                texture.Apply();
                byte[] jpg = texture.EncodeToJPG();
                UnityEngine.Object.Destroy(texture);
                return jpg;
            }
            return null;
        }

        /// <summary>
        /// Prefers a format with alpha, trying RGBA32 and then ARGB32, and otherwise falls back to
        /// the default constructor.
        /// </summary>
        public static Texture2D GetEmptyTexture()
        {
            if (SystemInfo.SupportsTextureFormat(TextureFormat.RGBA32))
            {
                //Texture supports alpha
                return new Texture2D(1, 1, TextureFormat.RGBA32, mipChain: false);
            }
            if (SystemInfo.SupportsTextureFormat(TextureFormat.ARGB32))
            {
                return new Texture2D(1, 1, TextureFormat.ARGB32, mipChain: false);
            }

            return new Texture2D(1, 1);
        }

        /// <summary>
        /// Blends each partly transparent pixel over white and makes it opaque: red (1,0,0) at
        /// alpha 0.25 becomes (1,0.75,0.75,1). Opaque pixels are untouched. Apply is not called
        /// here; ConvertToJpgImage calls it afterwards.
        /// </summary>
        public static void ApplyWhiteOnTransparentArea(Texture2D texture)
        {
            for (int i = 0; i < texture.width; i++)
            {
                for (int j = 0; j < texture.height; j++)
                {
                    Color pixelColor = texture.GetPixel(i, j);
                    if (pixelColor.a < 1)
                    {
                        Color newColor = Color.Lerp(Color.white, pixelColor, pixelColor.a);
                        newColor.a = 1;
                        texture.SetPixel(i, j, newColor);
                    }
                }
            }
        }

        /// <summary>
        /// Multiplies each color channel by alpha, so (1,0.5,0,0.5) becomes (0.5,0.25,0,0.5), then
        /// uploads the result with Apply.
        /// </summary>
        public static void ApplyPremultipliedAlpha(Texture2D texture)
        {
            int width = texture.width;
            int height = texture.height;

            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    Color pixel = texture.GetPixel(i, j);
                    texture.SetPixel(i, j, Premultiply(pixel));
                }
            }

            texture.Apply();
        }

        static Color Premultiply(Color color)
        {
            float alpha = color.a;
            return new Color(color.r * alpha, color.g * alpha, color.b * alpha, alpha);
        }
    }

    public class UnityHelperGameObject : Singleton<UnityHelperGameObject>
    {
        public void LoadTextureAsync(Texture2D texture, string url, Action onComplete)
        {
            LoadTextueArgument loadTextueArgument = new LoadTextueArgument()
            {
                Texture = texture,
                Url = url,
                OnComplete = onComplete
            };
            // The coroutine is started by method name, and that overload carries only one
            // argument, so the three values are bundled into one object.
            StartCoroutine(nameof(LoadTexture), loadTextueArgument);
        }

        /// <summary>
        /// OnComplete is called whether or not the download succeeded; on failure the texture keeps
        /// its previous content. The final LoadImage argument marks the texture non-readable, which
        /// frees its CPU copy.
        /// </summary>
        IEnumerator LoadTexture(LoadTextueArgument loadTextueArgument)
        {
            using var request = UnityWebRequest.Get(loadTextueArgument.Url);
            yield return request.SendWebRequest();
            if(request.result == UnityWebRequest.Result.Success)
            {
                UnityEngine.ImageConversion.LoadImage(loadTextueArgument.Texture, request.downloadHandler.data, true);
            }
            loadTextueArgument.OnComplete.Invoke();
        }

        /// <summary>
        /// Exactly one of the two callbacks is called once the request ends.
        /// </summary>
        internal IEnumerator LoadFile(string url, Action<byte[]> onLoaded, Action<string> onError)
        {
            using var request = UnityWebRequest.Get(url);
            yield return request.SendWebRequest();
            if (request.result == UnityWebRequest.Result.Success)
            {
                onLoaded(request.downloadHandler.data);
            }
            else
            {
                onError(request.error);
            }
        }
    }

    public class LoadTextueArgument
    {
        public Texture2D Texture { get; set; }
        public string Url { get; set; }
        public Action OnComplete { get; set;}
    }
}
