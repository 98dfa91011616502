// Stand-in for Mapsui 2.x (not served here): the style classes (colours, brushes, pens, symbol
// and label styles). They only hold values; nothing is drawn here.
namespace Mapsui.Styles
{
    public class Color
    {
        public Color() { }
        public Color(int r, int g, int b, int a = 255) { R = r; G = g; B = b; A = a; }

        public int R { get; set; }
        public int G { get; set; }
        public int B { get; set; }
        public int A { get; set; }

        public static Color Gray => new Color(128, 128, 128);
        public static Color Red => new Color(255, 0, 0);
        public static Color Black => new Color(0, 0, 0);
        public static Color White => new Color(255, 255, 255);
        public static Color Transparent => new Color(255, 255, 255, 0);

        public override bool Equals(object obj) => obj is Color c && c.R == R && c.G == G && c.B == B && c.A == A;
        public override int GetHashCode() => (R << 24) ^ (G << 16) ^ (B << 8) ^ A;
        public override string ToString() => $"#{A:X2}{R:X2}{G:X2}{B:X2}";
    }

    public class Brush
    {
        public Brush() { }
        public Brush(Color color) => Color = color;
        public Color Color { get; set; }
    }

    public class Pen
    {
        public Pen() { }
        public Pen(Color color, double width = 1) { Color = color; Width = width; }
        public Color Color { get; set; }
        public double Width { get; set; } = 1;
    }

    public class Font
    {
        public string FontFamily { get; set; }
        public double Size { get; set; }
    }

    public interface IStyle { }

    /// <summary>
    /// Unlike Mapsui, whose styles carry MinVisible, MaxVisible, Enabled and Opacity, this stub's
    /// Style has no members at all, so its styles hold no visibility range or opacity.
    /// </summary>
    public class Style : IStyle { }

    public enum SymbolType { Ellipse, Rectangle, Triangle }

    public class SymbolStyle : Style
    {
        public double SymbolScale { get; set; } = 1;
        public Brush Fill { get; set; }
        public Pen Outline { get; set; }
        public Pen Line { get; set; }
        public SymbolType SymbolType { get; set; }
    }

    public class LabelStyle : Style
    {
        public Brush BackColor { get; set; }
        public Color ForeColor { get; set; }
        public string LabelColumn { get; set; }
        public Font Font { get; set; }
    }
}
