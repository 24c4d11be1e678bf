namespace TELTALIA.Utilities.Pdf
{
    /// <summary>
    /// The width and height of an image in pixels.
    /// </summary>
    public struct Size
    {
        public int w;
        public int h;

        public Size(int width, int height)
        {
            w = width;
            h = height;
        }
    }
}
