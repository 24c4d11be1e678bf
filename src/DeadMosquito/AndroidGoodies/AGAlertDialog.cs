/*
 * Enums for the AndroidGoodies namespace: a dialog theme where Default is -1 and Light and Dark
 * are 0 and 1, two image formats, and result sizes whose values match the number in their names,
 * with Original as 0.
 */
using JetBrains.Annotations;
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace DeadMosquito.AndroidGoodies {
    public enum AGDialogTheme {
        Default = -1,
        Light = 0,
        Dark = 1
    }

    [PublicAPI]
    public enum ImageFormat {
        [PublicAPI] PNG,
        [PublicAPI] JPEG
    }

    [PublicAPI]
    public enum ImageResultSize {
        [PublicAPI] Original = 0,
        [PublicAPI] Max256 = 256,
        [PublicAPI] Max512 = 512,
        [PublicAPI] Max1024 = 1024,
        [PublicAPI] Max2048 = 2048
    }
}
