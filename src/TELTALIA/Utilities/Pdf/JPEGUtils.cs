using System;

namespace TELTALIA.Utilities.Pdf
{
    /// <summary>
    /// Reads facts about a JPEG from its bytes, without decoding the image.
    /// </summary>
    public static class JPEGUtils
    {
        /// <summary>
        /// Walks the marker segments after the start-of-image marker up to the first frame header
        /// (SOF0 to SOF15, which are 0xC0 to 0xCF less 0xC4, 0xC8 and 0xCC) and returns the size
        /// stored there: height at offset 5 and width at offset 7, big-endian. Throws
        /// ArgumentException for bytes that are no JPEG or hold no frame header.
        /// </summary>
        public static Size GetJpegImageSize(byte[] jpeg)
        {
            int i = 2;
            while (jpeg[0] == 0xFF && jpeg[1] == 0xD8 && i + 8 < jpeg.Length && jpeg[i] == 0xFF)
            {
                byte marker = jpeg[i + 1];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    return new Size((jpeg[i + 7] << 8) | jpeg[i + 8], (jpeg[i + 5] << 8) | jpeg[i + 6]);
                }
                // A 0xFF fill byte is skipped alone; any other marker is followed by its length.
                i += marker == 0xFF ? 1 : 2 + ((jpeg[i + 2] << 8) | jpeg[i + 3]);
            }
            throw new ArgumentException("The bytes hold no JPEG frame header.");
        }
    }
}
