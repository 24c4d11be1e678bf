// Stand-in for sharpPDF's pdfDocument and pdfImageReference: a document written with PDFsharp 6.2.4,
// holding the TrueType fonts and JPEG images that its pages use by name.
using System.Collections.Generic;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using sharpPDF.Elements;
using sharpPDF.Fonts;

namespace sharpPDF
{
    /// <summary>
    /// A PDF document: fonts and images are added under a name and fetched by it, pages are added,
    /// and createPDF writes the file.
    /// </summary>
    public class pdfDocument
    {
        private readonly PdfDocument _document = new PdfDocument();
        private readonly Dictionary<string, pdfAbstractFont> _fonts = new Dictionary<string, pdfAbstractFont>();
        private readonly Dictionary<string, pdfImageReference> _images = new Dictionary<string, pdfImageReference>();
        private readonly List<pdfPage> _pages = new List<pdfPage>();

        public pdfDocument(string title, string author)
        {
            _document.Info.Title = title;
            _document.Info.Author = author;
        }

        public void addTrueTypeFont(string fontPath, string fontName)
        {
            _fonts[fontName] = new pdfAbstractFont(fontPath);
        }

        public pdfAbstractFont getFontReference(string fontName)
        {
            return _fonts[fontName];
        }

        public void addImageReference(byte[] imageBytes, string imageName)
        {
            _images[imageName] = new pdfImageReference(XImage.FromStream(new MemoryStream(imageBytes)));
        }

        public pdfImageReference getImageReference(string imageName)
        {
            return _images[imageName];
        }

        /// <summary>
        /// Adds a page of the given size in points, height first.
        /// </summary>
        public pdfPage addPage(int height, int width)
        {
            PdfPage page = _document.AddPage();
            page.Width = XUnit.FromPoint(width);
            page.Height = XUnit.FromPoint(height);
            var newPage = new pdfPage(XGraphics.FromPdfPage(page), height);
            _pages.Add(newPage);
            return newPage;
        }

        /// <summary>
        /// Writes the document to the file, replacing it.
        /// </summary>
        public void createPDF(string outputFile)
        {
            foreach (pdfPage page in _pages)
            {
                page.close();
            }
            _document.Save(outputFile);
        }
    }
}

namespace sharpPDF.Elements
{
    /// <summary>
    /// An image added to a document, to be drawn on its pages.
    /// </summary>
    public class pdfImageReference
    {
        internal pdfImageReference(XImage image)
        {
            Image = image;
        }

        internal XImage Image { get; }
    }
}
