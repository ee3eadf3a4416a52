// Stand-in for the macOS API: CoreGraphics geometry and colours.
using System;

namespace CoreGraphics
{
    public struct CGRect
    {
        public double X;
        public double Y;
        public double Width;
        public double Height;

        public CGRect(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public static readonly CGRect Empty = new CGRect();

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

        public double[] Components { get; }

        public double Alpha => Components[3];
    }
}
