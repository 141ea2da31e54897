// Stand-in for Android.Views as CydeBexDroid uses it: View and ViewGroup (the native views
// behind renderers and effects; never drawn here), Window with its flags and soft input mode,
// WindowManagerFlags and SoftInput.
using System;
using Android.Content;
using Android.Graphics.Drawables;

namespace Android.Views
{
    /// <summary>
    /// Android views and window that only keep the values set on them; nothing is measured or
    /// drawn, and SetFlags swaps in just the bits in mask while keeping the others.
    /// </summary>
    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public Drawable Background { get; private set; }

        public bool ClipToOutline { get; set; }

        public float Elevation { get; set; }

        public int PaddingTop { get; private set; }

        public int PaddingBottom { get; private set; }

        internal int PaddingStart { get; private set; }

        internal int PaddingEnd { get; private set; }

        public void SetBackground(Drawable background)
        {
            Background = background;
        }

        internal void SetPaddingRelative(int start, int top, int end, int bottom)
        {
            PaddingStart = start;
            PaddingTop = top;
            PaddingEnd = end;
            PaddingBottom = bottom;
        }
    }

    public class ViewGroup : View
    {
        public ViewGroup(Context context)
            : base(context)
        {
        }
    }

    [Flags]
    public enum WindowManagerFlags
    {
        TranslucentStatus = 0x4000000,
        TranslucentNavigation = 0x8000000,
    }

    [Flags]
    public enum SoftInput
    {
        AdjustPan = 0x20,
    }

    public class Window : Java.Lang.Object
    {
        public WindowManagerFlags Flags { get; private set; }

        public SoftInput SoftInputMode { get; private set; }

        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask)
        {
            Flags = (Flags & ~mask) | (flags & mask);
        }

        public void AddFlags(WindowManagerFlags flags)
        {
            Flags |= flags;
        }

        public void SetSoftInputMode(SoftInput mode)
        {
            SoftInputMode = mode;
        }
    }
}
