/*
 * Contract for picking an image from the library or camera through callbacks, and for building a
 * size-bounded JPEG preview.
 */
using System;
using UnityEngine;

namespace GALLANIX.MVVM
{
    public interface IImagePicker
    {
        void Show(MediaType type, Action<string> _onChooseImage, Action onCancel = null);
        byte[] GetPreviewAsJpeg(string path, int _maxWidth, int _maxHeight);
    }
}
