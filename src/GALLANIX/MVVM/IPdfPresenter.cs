/*
 * Contract for displaying a PDF, given its file path and a file name.
 */
namespace GALLANIX.MVVM
{
    public interface IPdfPresenter
    {
        void Show(string pdfFilePath, string fileName);
    }
}
