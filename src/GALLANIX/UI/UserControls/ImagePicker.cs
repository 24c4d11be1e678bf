using System;
using System.IO;
using GALLANIX.MVVM;
using UnityEngine;

namespace GALLANIX.UI.UserControls
{
    /// <summary>
    /// Picks a JPG or PNG file through the app's open-file dialog. A desktop has no camera, so both
    /// media types open the dialog; Cancel hides it and calls onCancel.
    /// </summary>
    public class ImagePicker : IImagePicker
    {
        private readonly OpenFileDialog _fileDialog;

        public ImagePicker(OpenFileDialog fileDialog)
        {
            _fileDialog = fileDialog;
        }

        public void Show(MediaType type, Action<string> onChooseImage, Action onCancel)
        {
            _fileDialog.AllowedFileExtensions = new[] { "jpg", "jpeg", "png" };
            _fileDialog.OpenFile = onChooseImage;
            _fileDialog.Cancel = () =>
            {
                _fileDialog.Visibility = Noesis.Visibility.Collapsed;
                onCancel?.Invoke();
            };
            _fileDialog.Refresh();
            _fileDialog.Visibility = Noesis.Visibility.Visible;
        }

        /// <summary>
        /// The image scaled down, keeping its aspect ratio, to fit the limits (a limit of -1 or 0
        /// leaves that side free), as a JPG.
        /// </summary>
        public byte[] GetPreviewAsJpeg(string path, int maxWidth, int maxHeight)
        {
            var image = new Texture2D(1, 1);
            image.LoadImage(File.ReadAllBytes(path));
            float scale = 1f;
            if (maxWidth > 0 && image.width > maxWidth)
            {
                scale = (float)maxWidth / image.width;
            }
            if (maxHeight > 0 && image.height * scale > maxHeight)
            {
                scale = (float)maxHeight / image.height;
            }
            if (scale == 1f)
            {
                return image.EncodeToJPG();
            }
            var preview = new Texture2D(Math.Max(1, (int)(image.width * scale)), Math.Max(1, (int)(image.height * scale)));
            for (int x = 0; x < preview.width; x++)
            {
                for (int y = 0; y < preview.height; y++)
                {
                    preview.SetPixel(x, y, image.GetPixel((int)(x / scale), (int)(y / scale)));
                }
            }
            preview.Apply();
            return preview.EncodeToJPG();
        }
    }
}
