/*
 * Contract for picking a video from library or camera, limited by a maximum duration.
 */
using System;
using UnityEngine;

namespace GALLANIX.MVVM
{
    public interface IVideoPicker
    {
        void Show(MediaType type, Action<string, byte[]> onChooseVideo, float maxVideoDurationTime);
    }
}
