using System;
using GALLANIX.MVVM;
using Noesis;

namespace GALLANIX.UI.UserControls
{
    /// <summary>
    /// Picks a video file through the file dialog. No frame is decoded here, so the chosen video
    /// comes without a preview image, and its length is not checked against the limit.
    /// </summary>
    public class VideoPicker : IVideoPicker
    {
        private readonly OpenFileDialog _fileDialog;

        public VideoPicker(OpenFileDialog fileDialog)
        {
            _fileDialog = fileDialog;
        }

        public void Show(MediaType type, Action<string, byte[]> onChooseVideo, float maxVideoDurationTime)
        {
            _fileDialog.AllowedFileExtensions = new[] { "mp4", "mov" };
            _fileDialog.OpenFile = path => onChooseVideo(path, null);
            _fileDialog.Cancel = () => _fileDialog.Visibility = Visibility.Collapsed;
            _fileDialog.Refresh();
            _fileDialog.Visibility = Visibility.Visible;
        }
    }
}
