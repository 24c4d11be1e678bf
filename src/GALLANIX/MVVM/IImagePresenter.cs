/*
 * Contract for displaying an image given either a file path or raw bytes.
 */
using UnityEngine;

namespace GALLANIX.MVVM
{
    public interface IImagePresenter
    {
        void Show(string imagePath);
        void Show(byte[] img);
    }
}
