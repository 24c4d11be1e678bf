/*
 * Turns colour channels given as floats or as hex text into Noesis colours. The float path clamps
 * and rounds each channel to a byte before building the colour.
 */
using System;
using System.Globalization;
using Noesis;

namespace NoesisExtensions.Utilities
{
    /// <summary>
    /// Builds colours from channels between 0 and 1, or from hex text ("#RRGGBB").
    /// </summary>
    public static class ColorFactory
    {
        public static Color FromRgb(float r, float g, float b)
        {
            return FromRgba(r, g, b, 1f);
        }

        public static Color FromRgba(float r, float g, float b, float a)
        {
            // Color.FromArgb takes alpha first, so the arguments are reordered from the r, g, b, a
            // order of this method.
            return Color.FromArgb(toByte(a), toByte(r), toByte(g), toByte(b));
        }

        public static Color FromRgb(string hex)
        {
            // A leading '#' is trimmed and the rest is parsed as one hex number, for example
            // "#FF8000" gives 0xFF8000.
            int value = int.Parse(hex.TrimStart('#'), NumberStyles.HexNumber);
            // The byte casts keep the low eight bits of each shift. For 0xFF8000: >> 16 gives
            // 0xFF, >> 8 gives 0xFF80 and so 0x80, and the value itself gives 0x00.
            return Color.FromRgb((byte)(value >> 16), (byte)(value >> 8), (byte)value);
        }

        private static byte toByte(float channel)
        {
            // The channel is clamped to 0..1, so 1.5 gives 255 and -0.2 gives 0. Math.Round uses
            // banker's rounding here, so 0.5 × 255 = 127.5 becomes 128.
            return (byte)Math.Round(Math.Clamp(channel, 0f, 1f) * 255f);
        }
    }
}
