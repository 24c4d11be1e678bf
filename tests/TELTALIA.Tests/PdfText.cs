/*
 * Reads a PDF back as plain text, one string per page, for assertions. For each page it walks the
 * content operators in order: Tf selects the font whose ToUnicode map is parsed, and Tj and TJ
 * strings are decoded two bytes per glyph through that map. Each text operator ends with a
 * newline, so separate runs stay apart.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Content;
using PdfSharp.Pdf.Content.Objects;
using PdfSharp.Pdf.IO;

namespace TELTALIA.Tests
{
    /// <summary>
    /// Reads a PDF file back with PDFsharp: per page, the strings its text operators show, turned
    /// back into characters through the ToUnicode map of the font they are shown in.
    /// </summary>
    internal static class PdfText
    {
        public static List<string> ReadPages(string path)
        {
            // Import mode opens the file read-only; ToList reads every page before the using block
            // disposes the document.
            using (PdfDocument document = PdfReader.Open(path, PdfDocumentOpenMode.Import))
            {
                return document.Pages.Cast<PdfPage>().Select(readPage).ToList();
            }
        }

        private static string readPage(PdfPage page)
        {
            var text = new StringBuilder();
            // The page's font resources, keyed by the names Tf operators use.
            PdfDictionary fonts = page.Resources.Elements.GetDictionary("/Font");
            // Replaced on each Tf, so strings are decoded with the font most recently selected.
            Dictionary<int, string> toUnicode = null;
            foreach (COperator op in ContentReader.ReadContent(page).OfType<COperator>())
            {
                if (op.OpCode.Name == "Tf")
                {
                    // Tf's first operand is the font's resource name, looked up in the page's font
                    // dictionary.
                    toUnicode = readToUnicode(fonts.Elements.GetDictionary(((CName)op.Operands[0]).Name));
                }
                else if (op.OpCode.Name == "Tj" || op.OpCode.Name == "TJ")
                {
                    // TJ takes an array that mixes strings with spacing numbers; OfType keeps only
                    // the strings. Tj has a single string.
                    var strings = op.Operands[0] is CArray array ? array.OfType<CString>() : new[] { (CString)op.Operands[0] };
                    foreach (CString s in strings)
                    {
                        // Glyph codes are two bytes each; a trailing odd byte is skipped by the i
                        // + 1 bound.
                        for (int i = 0; i + 1 < s.Value.Length; i += 2)
                        {
                            // High byte first: bytes 0x01 and 0x02 give glyph 258. A glyph missing
                            // from the map throws KeyNotFoundException.
                            text.Append(toUnicode[s.Value[i] << 8 | s.Value[i + 1]]);
                        }
                    }
                    // The newline after each operator is what lets assertions such as "87\n" match
                    // a whole run.
                    text.Append('\n');
                }
            }
            return text.ToString();
        }

        /// <summary>
        /// The glyph-to-text map of the font's bfchar and bfrange sections.
        /// </summary>
        private static Dictionary<int, string> readToUnicode(PdfDictionary font)
        {
            // UnfilteredValue is the decompressed stream; the CMap is plain text, so ASCII is
            // enough.
            string cmap = Encoding.ASCII.GetString(font.Elements.GetDictionary("/ToUnicode").Stream.UnfilteredValue);
            var map = new Dictionary<int, string>();
            // Singleline lets the lazy .*? cross lines, and the \1 back-reference makes a bfchar
            // section end at endbfchar and a bfrange section at endbfrange.
            foreach (Match section in Regex.Matches(cmap, @"beginbf(char|range)(.*?)endbf\1", RegexOptions.Singleline))
            {
                bool range = section.Groups[1].Value == "range";
                // Range entries are first, last and start code point; char entries are glyph and
                // code point.
                foreach (Match entry in Regex.Matches(section.Groups[2].Value, range ? @"<(\w+)>\s*<(\w+)>\s*<(\w+)>" : @"<(\w+)>\s*<(\w+)>"))
                {
                    int first = hex(entry.Groups[1].Value);
                    int last = range ? hex(entry.Groups[2].Value) : first;
                    int unicode = hex(entry.Groups[range ? 3 : 2].Value);
                    // A range <0003> <0005> <0041> maps glyphs 3, 4 and 5 to A, B and C.
                    for (int glyph = first; glyph <= last; glyph++)
                    {
                        map[glyph] = char.ConvertFromUtf32(unicode + glyph - first);
                    }
                }
            }
            return map;
        }

        private static int hex(string value)
        {
            // HexNumber parses the digits between the angle brackets, which carry no 0x prefix.
            return int.Parse(value, NumberStyles.HexNumber);
        }
    }
}
