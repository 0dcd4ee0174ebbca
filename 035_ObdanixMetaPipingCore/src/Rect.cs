using System;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Axis-aligned rectangle as a value type. Intersect returns the overlap of two rectangles, or
    /// an all-zero Rect when they do not overlap.
    /// </summary>
    public struct Rect
    {
        public double Left;
        public double Right;
        public double Bottom;
        public double Top;
        public bool Additive;

        public double Area
        {
            get
            {
                // Negative when exactly one span is inverted, for example Left 5 and Right 3 with
                // Bottom 0 and Top 2 gives -4.
                return (Right - Left) * (Top - Bottom);
            }
        }

        public Rect Intersect(Rect r)
        {
            // Touching edges count as no overlap: r.Left equal to Right returns the all-zero Rect,
            // whose Area is 0.
            if (r.Left >= Right || r.Right <= Left || r.Bottom >= Top || r.Top <= Bottom)
            {
                return new Rect();
            }

            // Example: [0,4]x[0,2] with [3,6]x[1,5] gives Left 3, Right 4, Bottom 1, Top 2, so
            // Area is 1; Additive is never copied and stays false.
            Rect res = new Rect();
            res.Left = Math.Max(r.Left, Left);
            res.Right = Math.Min(r.Right, Right);
            res.Bottom = Math.Max(r.Bottom, Bottom);
            res.Top = Math.Min(r.Top, Top);
            return res;
        }

        public Rect(double left, double right, double bottom, double top)
        {
            Left = left;
            Right = right;
            Bottom = bottom;
            Top = top;
            Additive = false;
        }
    }
}
