// Stand-in for the Xamarin.Forms Android renderer bases that 003 derives from (Entry, Picker,
// DatePicker, TimePicker, ViewCell). The headless platform never makes renderers; if something
// does, SetElement gives the renderer its element and a plain native Control and calls
// OnElementChanged, which is all 003's renderers use.
using global::Android.Content;
using global::Android.Widget;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// Renderer bases that hold one element and one native control. SetElement records the new
    /// element and asks the subclass's CreateNativeControl for a control only when none exists yet
    /// and the new element is not null. It then raises OnElementChanged with the old and new
    /// element.
    /// </summary>
    public class ElementChangedEventArgs<TElement> : System.EventArgs
        where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    public abstract class ViewRenderer<TView, TNativeView> : global::Android.Views.ViewGroup
        where TView : View
        where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(Context context)
            : base(context)
        {
        }

        public TView Element { get; private set; }

        public TNativeView Control { get; private set; }

        public void SetElement(TView element)
        {
            var old = Element;
            Element = element;
            if (Control == null && element != null)
            {
                Control = CreateNativeControl();
            }
            OnElementChanged(new ElementChangedEventArgs<TView>(old, element));
        }

        protected abstract TNativeView CreateNativeControl();

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
        }
    }

    public class EntryRenderer : ViewRenderer<Entry, EditText>
    {
        public EntryRenderer(Context context)
            : base(context)
        {
        }

        protected override EditText CreateNativeControl()
        {
            return new EditText(Context);
        }
    }

    public class PickerRenderer : ViewRenderer<Picker, EditText>
    {
        public PickerRenderer(Context context)
            : base(context)
        {
        }

        protected override EditText CreateNativeControl()
        {
            return new EditText(Context);
        }
    }

    public class DatePickerRenderer : ViewRenderer<DatePicker, EditText>
    {
        public DatePickerRenderer(Context context)
            : base(context)
        {
        }

        protected override EditText CreateNativeControl()
        {
            return new EditText(Context);
        }
    }

    public class TimePickerRenderer : ViewRenderer<TimePicker, EditText>
    {
        public TimePickerRenderer(Context context)
            : base(context)
        {
        }

        protected override EditText CreateNativeControl()
        {
            return new EditText(Context);
        }
    }

    public class ViewCellRenderer
    {
        public global::Android.Views.View GetCell(Cell item, global::Android.Views.View convertView, global::Android.Views.ViewGroup parent, Context context)
        {
            return GetCellCore(item, convertView, parent, context);
        }

        protected virtual global::Android.Views.View GetCellCore(Cell item, global::Android.Views.View convertView, global::Android.Views.ViewGroup parent, Context context)
        {
            // Returns convertView, or a new bare View, without looking at the cell; Xamarin.Forms
            // instead builds the native view from the ViewCell's content.
            return convertView ?? new global::Android.Views.View(context);
        }
    }
}
