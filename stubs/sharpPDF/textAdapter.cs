// Stand-in for sharpPDF's textAdapter, paragraphLine, paragraphLineList, predefinedAlignment and
// predefinedLineStyle: text wrapped to a width measured in the font, as the page's paragraphs draw it.
using System.Collections.Generic;
using sharpPDF.Collections;
using sharpPDF.Elements;
using sharpPDF.Enumerators;
using sharpPDF.Fonts;

namespace sharpPDF
{
    /// <summary>
    /// Breaks text into lines that fit a width.
    /// </summary>
    public static class textAdapter
    {
        /// <summary>
        /// Wraps the text at spaces so that each line fits width points at fontSize; "\n" starts a new
        /// line and an empty input line gives an empty line. A word wider than the line is split.
        /// With maxLines above 0 it stops after that many lines. The words placed are taken from text,
        /// which keeps what is left.
        /// </summary>
        public static paragraphLineList formatParagraph(ref string text, int fontSize, pdfAbstractFont font, int width, int maxLines, int lineHeight, predefinedAlignment alignment)
        {
            var lines = new paragraphLineList();
            string[] paragraphs = text.Split('\n');
            for (int p = 0; p < paragraphs.Length; p++)
            {
                string[] words = paragraphs[p].TrimEnd('\r').Split(' ');
                string line = "";
                int w = 0;
                while (w < words.Length)
                {
                    string candidate = line.Length == 0 ? words[w] : line + " " + words[w];
                    if (font.getWordWidth(candidate, fontSize) <= width)
                    {
                        line = candidate;
                        w++;
                        continue;
                    }
                    if (line.Length == 0)
                    {
                        // The word alone is too wide: as many characters as fit (at least one) make the line.
                        int fit = 1;
                        while (fit < words[w].Length && font.getWordWidth(words[w].Substring(0, fit + 1), fontSize) <= width)
                        {
                            fit++;
                        }
                        line = words[w].Substring(0, fit);
                        words[w] = words[w].Substring(fit);
                    }
                    lines.Add(new paragraphLine(line));
                    line = "";
                    if (lines.Count == maxLines)
                    {
                        text = rest(words, w, paragraphs, p);
                        return lines;
                    }
                }
                lines.Add(new paragraphLine(line));
                if (lines.Count == maxLines)
                {
                    text = rest(new string[0], 0, paragraphs, p);
                    return lines;
                }
            }
            text = "";
            return lines;
        }

        private static string rest(string[] words, int firstWord, string[] paragraphs, int paragraph)
        {
            var parts = new List<string>();
            if (firstWord < words.Length)
            {
                parts.Add(string.Join(" ", words, firstWord, words.Length - firstWord));
            }
            for (int p = paragraph + 1; p < paragraphs.Length; p++)
            {
                parts.Add(paragraphs[p]);
            }
            return string.Join("\n", parts);
        }
    }
}

namespace sharpPDF.Elements
{
    /// <summary>
    /// One wrapped line of a paragraph.
    /// </summary>
    public class paragraphLine
    {
        internal paragraphLine(string strLine)
        {
            StrLine = strLine;
        }

        public string StrLine { get; }
    }
}

namespace sharpPDF.Collections
{
    /// <summary>
    /// The lines of a wrapped paragraph, in order.
    /// </summary>
    public class paragraphLineList : List<paragraphLine>
    {
    }
}

namespace sharpPDF.Enumerators
{
    /// <summary>
    /// The alignment asked of a wrapped paragraph.
    /// </summary>
    public enum predefinedAlignment
    {
        csLeft,
        csCenter
    }

    /// <summary>
    /// csNormal is a solid line, csOutlinedBig a dashed one.
    /// </summary>
    public enum predefinedLineStyle
    {
        csNormal,
        csOutlinedBig
    }
}
