using GALLANIX.MVVM;
using UnityEngine;

namespace GALLANIX.UI.UserControls
{
    /// <summary>
    /// Opens a written PDF with the system's viewer. The file name is what a mobile share sheet
    /// would offer; a desktop opens the file where it lies.
    /// </summary>
    public class PdfPresenter : IPdfPresenter
    {
        public void Show(string pdfFilePath, string fileName)
        {
            Application.OpenURL("file://" + pdfFilePath);
        }
    }
}
