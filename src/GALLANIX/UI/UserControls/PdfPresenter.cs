using System;
using GALLANIX.MVVM;
using UnityEngine;

namespace GALLANIX.UI.UserControls
{
    /// <summary>
    /// Hands the PDF to the system's viewer.
    /// </summary>
    public class PdfPresenter : IPdfPresenter
    {
        public void Show(string pdfFilePath, string fileName)
        {
            Application.OpenURL(new Uri(pdfFilePath).AbsoluteUri);
        }
    }
}
