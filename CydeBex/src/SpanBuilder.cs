using Xamarin.Forms;

namespace CydeBex
{
    public static class SpanBuilder
    {
        /// <summary>
        /// A span of text; the default colour and size leave the label's own in place.
        /// </summary>
        public static Span Create(string text, Color color = default(Color), bool bold = false, NamedSize size = NamedSize.Default)
        {
            var span = new Span
            {
                Text = text,
                TextColor = color,
                FontAttributes = bold ? FontAttributes.Bold : FontAttributes.None
            };
            // Only a non-default size sets FontSize, using the Label size for that name; otherwise
            // the span keeps the label's size.
            if (size != NamedSize.Default)
            {
                span.FontSize = Device.GetNamedSize(size, typeof(Label));
            }
            return span;
        }
    }

    public static class FormattedTextBuilder
    {
        public static FormattedString Create(params Span[] spans)
        {
            var formatted = new FormattedString();
            // Spans keep the order they were passed in; an empty call gives an empty
            // FormattedString.
            foreach (var span in spans)
            {
                formatted.Spans.Add(span);
            }
            return formatted;
        }
    }
}
