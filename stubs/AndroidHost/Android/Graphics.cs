// Stand-in for Android.Graphics and Android.Graphics.Drawables as 003's renderers and
// RoundTheCornersEffectAndroid use them: Color and the drawables they build. They only keep
// what is set on them; nothing is drawn.
using System;

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int r, int g, int b, int a)
        {
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
            A = (byte)a;
        }

        public byte A { get; }

        public byte R { get; }

        public byte G { get; }

        public byte B { get; }

        public static Color Transparent => new Color(0, 0, 0, 0);

        public override string ToString()
        {
            return $"#{A:X2}{R:X2}{G:X2}{B:X2}";
        }
    }
}

namespace Android.Graphics.Drawables
{
    public enum ShapeType
    {
        Rectangle = 0,
    }

    /// <summary>
    /// Declares no members, unlike Android's Drawable, which has Draw, SetBounds and SetAlpha, so
    /// code can only build these drawables and pass them on.
    /// </summary>
    public abstract class Drawable : Java.Lang.Object
    {
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Android.Graphics.Color color)
        {
            Color = color;
        }

        public Android.Graphics.Color Color { get; }
    }

    public class GradientDrawable : Drawable
    {
        public enum Orientation
        {
            TopBottom = 0,
            LeftRight = 6,
        }

        internal Android.Graphics.Color Color { get; private set; }

        internal Orientation GradientOrientation { get; private set; }

        internal ShapeType Shape { get; private set; }

        internal float[] CornerRadii { get; private set; }

        internal int StrokeWidth { get; private set; }

        internal Android.Graphics.Color StrokeColor { get; private set; }

        public void SetColor(Android.Graphics.Color color)
        {
            Color = color;
        }

        public void SetOrientation(Orientation orientation)
        {
            GradientOrientation = orientation;
        }

        public void SetShape(ShapeType shape)
        {
            Shape = shape;
        }

        public void SetCornerRadii(float[] radii)
        {
            CornerRadii = radii;
        }

        public void SetStroke(int width, Android.Graphics.Color color)
        {
            StrokeWidth = width;
            StrokeColor = color;
        }
    }

    public class PaintDrawable : Drawable
    {
        public PaintDrawable(Android.Graphics.Color color)
        {
            Color = color;
        }

        internal Android.Graphics.Color Color { get; }

        internal float[] CornerRadii { get; private set; }

        public void SetCornerRadii(float[] radii)
        {
            CornerRadii = radii;
        }
    }

    public class LayerDrawable : Drawable
    {
        public LayerDrawable(Drawable[] layers)
        {
            Layers = layers;
        }

        internal Drawable[] Layers { get; }
    }
}
