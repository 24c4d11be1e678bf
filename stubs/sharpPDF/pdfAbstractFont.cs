// Stand-in for sharpPDF's pdfAbstractFont (a TrueType font embedded in the document): a PDFsharp font
// read from the .ttf file that the caller names by path, embedded as Unicode so any script prints.
using System.Collections.Generic;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace sharpPDF.Fonts
{
    /// <summary>
    /// A TrueType font from a file, measured and drawn at any size.
    /// </summary>
    public class pdfAbstractFont
    {
        private static readonly XGraphics _measure;
        private readonly string _fontPath;
        private readonly Dictionary<int, XFont> _sizes = new Dictionary<int, XFont>();

        static pdfAbstractFont()
        {
            if (GlobalFontSettings.FontResolver == null)
            {
                GlobalFontSettings.FontResolver = new FontFileResolver();
            }
            _measure = XGraphics.CreateMeasureContext(new XSize(595, 842), XGraphicsUnit.Point, XPageDirection.Downwards);
        }

        internal pdfAbstractFont(string fontPath)
        {
            _fontPath = fontPath;
        }

        /// <summary>
        /// The width of the text in points at the given size.
        /// </summary>
        public float getWordWidth(string text, int fontSize)
        {
            lock (_measure)
            {
                return (float)_measure.MeasureString(text, getFont(fontSize)).Width;
            }
        }

        internal XFont getFont(int fontSize)
        {
            lock (_sizes)
            {
                if (!_sizes.TryGetValue(fontSize, out XFont font))
                {
                    font = new XFont(_fontPath, fontSize, XFontStyleEx.Regular, new XPdfFontOptions(PdfFontEncoding.Unicode));
                    _sizes.Add(fontSize, font);
                }
                return font;
            }
        }

        /// <summary>
        /// Serves each font by its file path, which is the family name given to XFont.
        /// </summary>
        private class FontFileResolver : IFontResolver
        {
            public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
            {
                return new FontResolverInfo(familyName);
            }

            public byte[] GetFont(string faceName)
            {
                return File.ReadAllBytes(faceName);
            }
        }
    }
}
