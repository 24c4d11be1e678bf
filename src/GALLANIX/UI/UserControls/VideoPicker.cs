using System;
using GALLANIX.MVVM;

namespace GALLANIX.UI.UserControls
{
    /// <summary>
    /// Picks an MP4 or MOV file through the app's open-file dialog. A desktop has no camera and no
    /// frame grabber, so both media types open the dialog, the duration is not checked, and the
    /// preview is null (the editor then asks for a thumbnail).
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
            _fileDialog.Cancel = () => _fileDialog.Visibility = Noesis.Visibility.Collapsed;
            _fileDialog.Refresh();
            _fileDialog.Visibility = Noesis.Visibility.Visible;
        }
    }
}
