// Stand-in for Unity's textures and image codecs (Texture, Texture2D, ImageConversion, ScreenCapture):
// pixels are kept in memory, bottom row first as in Unity; images are decoded with StbImageSharp and
// encoded with StbImageWriteSharp. Nothing is rendered, so a screen capture is blank.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    /// <summary>An image of a given size.</summary>
    public class Texture : Object
    {
        internal int _width;
        internal int _height;

        internal Texture(int width, int height)
        {
            _width = width;
            _height = height;
        }

        public int width => _width;

        public int height => _height;
    }

    /// <summary>A texture whose pixels can be read and written.</summary>
    public sealed class Texture2D : Texture
    {
        private Color[] _pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : base(width, height)
        {
            _pixels = new Color[width * height];
        }

        /// <summary>(0, 0) is the bottom left pixel; coordinates outside repeat the texture.</summary>
        public Color GetPixel(int x, int y) => _pixels[Wrap(y, _height) * _width + Wrap(x, _width)];

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && x < _width && y >= 0 && y < _height)
            {
                _pixels[y * _width + x] = color;
            }
        }

        /// <summary>Would upload the pixels to the graphics card; there is none.</summary>
        public void Apply()
        {
        }

        /// <summary>Would copy from the frame buffer, but nothing is rendered, so the pixels stay as they are.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        /// <summary>Takes RGBA bytes with the top row first, and the size with them.</summary>
        internal void SetRgba(byte[] rgba, int width, int height)
        {
            _width = width;
            _height = height;
            _pixels = new Color[width * height];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int i = ((height - 1 - y) * width + x) * 4;
                    _pixels[y * width + x] = new Color(rgba[i] / 255f, rgba[i + 1] / 255f, rgba[i + 2] / 255f, rgba[i + 3] / 255f);
                }
            }
        }

        /// <summary>RGBA bytes with the top row first.</summary>
        internal byte[] GetRgba()
        {
            var rgba = new byte[_width * _height * 4];
            for (int y = 0; y < _height; y++)
            {
                for (int x = 0; x < _width; x++)
                {
                    Color c = _pixels[y * _width + x];
                    int i = ((_height - 1 - y) * _width + x) * 4;
                    rgba[i] = ToByte(c.r);
                    rgba[i + 1] = ToByte(c.g);
                    rgba[i + 2] = ToByte(c.b);
                    rgba[i + 3] = ToByte(c.a);
                }
            }
            return rgba;
        }

        private static byte ToByte(float value) => (byte)Math.Round(Mathf.Clamp01(value) * 255f);

        private static int Wrap(int value, int size) => (value % size + size) % size;
    }

    /// <summary>Pixel formats.</summary>
    public enum TextureFormat
    {
        RGBA32,
        ARGB32
    }

    /// <summary>Decodes and encodes images of a Texture2D.</summary>
    public static class ImageConversion
    {
        public static bool LoadImage(this Texture2D tex, byte[] data) => LoadImage(tex, data, false);

        /// <summary>
        /// Decodes a PNG or JPG (or another format stb_image reads) into the texture, which takes its size.
        /// Returns false, leaving the texture as it was, when the data is no image.
        /// </summary>
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable)
        {
            ImageResult image;
            try
            {
                image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            tex.SetRgba(image.Data, image.Width, image.Height);
            return true;
        }

        /// <summary>JPG at quality 75; alpha is dropped.</summary>
        public static byte[] EncodeToJPG(this Texture2D tex)
        {
            using (var stream = new MemoryStream())
            {
                new ImageWriter().WriteJpg(tex.GetRgba(), tex.width, tex.height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream, 75);
                return stream.ToArray();
            }
        }

        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            using (var stream = new MemoryStream())
            {
                new ImageWriter().WritePng(tex.GetRgba(), tex.width, tex.height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
                return stream.ToArray();
            }
        }
    }

    /// <summary>Screenshots of the rendered screen, which stays blank here.</summary>
    public static class ScreenCapture
    {
        /// <summary>Writes a blank PNG of the screen's size to the file.</summary>
        public static void CaptureScreenshot(string filename)
        {
            File.WriteAllBytes(filename, new Texture2D(Screen.width, Screen.height).EncodeToPNG());
        }
    }
}
