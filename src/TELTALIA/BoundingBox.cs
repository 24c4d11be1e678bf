/*
 * An axis-aligned rectangle stored as a corner plus a size, with y growing upward: Bottom and Lly
 * are y, while Top and Ury are y + height. The public fields and the X/Y/Width/Height properties
 * share the same storage. Inset and NewHeight return new boxes and leave this one unchanged.
 */
namespace TELTALIA
{
    public struct BoundingBox
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public float Llx => x;
        public float Lly => y;
        public float Urx => x + width;
        public float Ury => y + height;
        public float Left => x;
        public float Right => x + width;
        public float Top => y + height;
        public float Bottom => y;

        public float X { get => x; set => x = value; }
        public float Y { get => y; set => y = value; }
        public float Width { get => width; set => width = value; }
        public float Height { get => height; set => height = value; }

        public BoundingBox(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Moves every side inward by f. For example, (0, 0, 10, 6).Inset(1) gives (1, 1, 8, 4). A
        /// negative f grows the box, and an f above half the width or height yields a negative
        /// size.
        /// </summary>
        public BoundingBox Inset(float f)
        {
            return new BoundingBox
            {
                x = this.x + f,
                y = this.y + f,
                width = this.width - 2 * f,
                height = this.height - 2 * f
            };
        }

        /// <summary>
        /// Keeps the lower-left corner and width, so only Top and Ury move.
        /// </summary>
        public BoundingBox NewHeight(float height)
        {
            return new BoundingBox
            {
                x = this.x,
                y = this.y,
                width = this.width,
                height = height
            };
        }
    }
}
