// Stand-in for sharpPDF's pdfBasePage, pdfPage and pdfColor: drawing on a PDFsharp page with sharpPDF's
// coordinates (points, origin at the bottom-left, y of text is its baseline).
using PdfSharp.Drawing;
using sharpPDF.Collections;
using sharpPDF.Elements;
using sharpPDF.Enumerators;
using sharpPDF.Fonts;

namespace sharpPDF
{
    /// <summary>
    /// An RGB colour with components from 0 to 255.
    /// </summary>
    public class pdfColor
    {
        public pdfColor(int red, int green, int blue)
        {
            Color = XColor.FromArgb(red, green, blue);
        }

        internal XColor Color { get; }
    }

    /// <summary>
    /// A page to draw text, paragraphs, images, lines and circles on.
    /// </summary>
    public class pdfBasePage
    {
        private readonly XGraphics _graphics;
        private readonly double _height;

        internal pdfBasePage(XGraphics graphics, int height)
        {
            _graphics = graphics;
            _height = height;
        }

        /// <summary>
        /// Draws the image with its bottom-left corner at (x, y); height comes before width.
        /// </summary>
        public void addImage(pdfImageReference image, float x, float y, float height, float width)
        {
            _graphics.DrawImage(image.Image, x, _height - y - height, width, height);
        }

        public void addText(string text, float x, float y, pdfAbstractFont font, int fontSize)
        {
            drawText(text, x, y, font, fontSize, XColors.Black, XStringFormats.BaseLineLeft);
        }

        public void addCenteredText(string text, float x, float y, pdfAbstractFont font, int fontSize)
        {
            drawText(text, x, y, font, fontSize, XColors.Black, XStringFormats.BaseLineCenter);
        }

        public void addCenteredText(string text, float x, float y, pdfAbstractFont font, int fontSize, pdfColor color)
        {
            drawText(text, x, y, font, fontSize, color.Color, XStringFormats.BaseLineCenter);
        }

        public void addTextAlignedToRight(string text, float x, float y, pdfAbstractFont font, int fontSize)
        {
            drawText(text, x, y, font, fontSize, XColors.Black, XStringFormats.BaseLineRight);
        }

        /// <summary>
        /// Wraps the text to the width as textAdapter.formatParagraph does; y is the top, and line i has
        /// its baseline at y - (i + 1) * lineHeight.
        /// </summary>
        public void addParagraph(string text, float x, float y, pdfAbstractFont font, int fontSize, int lineHeight, int width)
        {
            string rest = text;
            paragraphLineList lines = textAdapter.formatParagraph(ref rest, fontSize, font, width, 0, lineHeight, predefinedAlignment.csLeft);
            addParagraphWthMaxLineNumber(lines, x, y, font, fontSize, lineHeight, width, lines.Count);
        }

        /// <summary>
        /// Draws at most maxLines of lines wrapped beforehand, placed as addParagraph places them.
        /// </summary>
        public void addParagraphWthMaxLineNumber(paragraphLineList lines, float x, float y, pdfAbstractFont font, int fontSize, int lineHeight, int width, int maxLines)
        {
            for (int i = 0; i < lines.Count && i < maxLines; i++)
            {
                addText(lines[i].StrLine, x, y - (i + 1) * lineHeight, font, fontSize);
            }
        }

        public void drawLine(float x1, float y1, float x2, float y2)
        {
            drawLine(x1, y1, x2, y2, predefinedLineStyle.csNormal, new pdfColor(0, 0, 0), 1);
        }

        public void drawLine(float x1, float y1, float x2, float y2, pdfColor color, int width)
        {
            drawLine(x1, y1, x2, y2, predefinedLineStyle.csNormal, color, width);
        }

        public void drawLine(float x1, float y1, float x2, float y2, predefinedLineStyle style, pdfColor color, int width)
        {
            var pen = new XPen(color.Color, width);
            if (style == predefinedLineStyle.csOutlinedBig)
            {
                pen.DashPattern = new double[] { 6, 6 };
            }
            _graphics.DrawLine(pen, x1, _height - y1, x2, _height - y2);
        }

        public void drawCircle(float x, float y, float radius, pdfColor strokeColor, pdfColor fillColor)
        {
            _graphics.DrawEllipse(new XPen(strokeColor.Color, 1), new XSolidBrush(fillColor.Color), x - radius, _height - y - radius, 2 * radius, 2 * radius);
        }

        internal void close()
        {
            _graphics.Dispose();
        }

        private void drawText(string text, float x, float y, pdfAbstractFont font, int fontSize, XColor color, XStringFormat format)
        {
            _graphics.DrawString(text, font.getFont(fontSize), new XSolidBrush(color), x, _height - y, format);
        }
    }

    /// <summary>
    /// A page of a pdfDocument.
    /// </summary>
    public class pdfPage : pdfBasePage
    {
        internal pdfPage(XGraphics graphics, int height)
            : base(graphics, height)
        {
        }
    }
}
