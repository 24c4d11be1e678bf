using System;
using System.IO;
using GALLANIX.MVVM;
using Noesis;
using UnityEngine;

namespace GALLANIX.UI.UserControls
{
    /// <summary>
    /// Picks an image file through the file dialog; a desktop has no camera, so both media types
    /// open the dialog.
    /// </summary>
    public class ImagePicker : IImagePicker
    {
        private readonly OpenFileDialog _fileDialog;

        public ImagePicker(OpenFileDialog fileDialog)
        {
            _fileDialog = fileDialog;
        }

        public void Show(MediaType type, Action<string> _onChooseImage, Action onCancel)
        {
            _fileDialog.AllowedFileExtensions = new[] { "jpg", "jpeg", "png" };
            _fileDialog.OpenFile = _onChooseImage;
            _fileDialog.Cancel = () =>
            {
                _fileDialog.Visibility = Visibility.Collapsed;
                onCancel?.Invoke();
            };
            _fileDialog.Refresh();
            _fileDialog.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The image scaled down to fit the limits, keeping its proportions; a limit of -1 sets
        /// no limit on that side.
        /// </summary>
        public byte[] GetPreviewAsJpeg(string path, int _maxWidth, int _maxHeight)
        {
            var image = new Texture2D(1, 1);
            image.LoadImage(File.ReadAllBytes(path));

            float scale = 1;
            if (_maxWidth > 0 && image.width > _maxWidth)
            {
                scale = (float)_maxWidth / image.width;
            }
            if (_maxHeight > 0 && image.height * scale > _maxHeight)
            {
                scale = (float)_maxHeight / image.height;
            }
            if (scale == 1)
            {
                return image.EncodeToJPG();
            }

            var preview = new Texture2D(Math.Max(1, (int)(image.width * scale)), Math.Max(1, (int)(image.height * scale)));
            for (int y = 0; y < preview.height; y++)
            {
                for (int x = 0; x < preview.width; x++)
                {
                    preview.SetPixel(x, y, image.GetPixel((int)(x / scale), (int)(y / scale)));
                }
            }
            preview.Apply();
            return preview.EncodeToJPG();
        }
    }
}
