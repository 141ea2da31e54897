// Stand-in for Android.Widget as 003's renderers use it: EditText (the native control of the
// Entry/Picker/DatePicker/TimePicker renderers) and ListView; they keep what is set on them.
using Android.Content;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        public TextView(Context context)
            : base(context)
        {
        }

        internal bool SelectAllOnFocus { get; private set; }

        public void SetSelectAllOnFocus(bool selectAllOnFocus)
        {
            SelectAllOnFocus = selectAllOnFocus;
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context)
            : base(context)
        {
        }
    }

    public class ListView : ViewGroup
    {
        public ListView(Context context)
            : base(context)
        {
        }

        public Android.Graphics.Color CacheColorHint { get; set; }

        internal int Selector { get; private set; }

        public void SetSelector(int resourceId)
        {
            Selector = resourceId;
        }
    }
}
