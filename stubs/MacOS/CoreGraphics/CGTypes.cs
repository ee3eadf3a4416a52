// Stand-in for the macOS API: CoreGraphics geometry and colours.
using System;

namespace CoreGraphics
{
    public struct CGRect
    {
        internal double X;
        internal double Y;
        internal double Width;
        internal double Height;

        internal CGRect(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public override string ToString()
        {
            return $"{{{{{X}, {Y}}}, {{{Width}, {Height}}}}}";
        }
    }

    public class CGColor
    {
        internal CGColor(double red, double green, double blue, double alpha)
        {
            Components = new[] { red, green, blue, alpha };
        }

        internal double[] Components { get; }
    }
}
