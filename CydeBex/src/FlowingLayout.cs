/*
 * Places visible children left to right and starts a new row when the next child would pass the
 * available width. OnMeasure and LayoutChildren walk the children with the same wrap rule. Each
 * measures every child with unlimited space, so children report their natural size, and each row
 * is as tall as its tallest child. Hidden children take no space. The two methods measure
 * separately, so they agree only while children report the same sizes each time.
 */
using System;
using System.Linq;

using Xamarin.Forms;

namespace CydeBex
{
    /// <summary>
    /// Layout that places controls in a row, moving to the next row when it reaches maximum control width
    /// </summary>
    public class FlowingLayout : Layout<View>
    {
        public static readonly BindableProperty TitleProperty =
           BindableProperty.Create(propertyName: "Title",
                                   returnType: typeof(string),
                                   declaringType: typeof(FlowingLayout),
                                   defaultValue: string.Empty,
                                   defaultBindingMode: BindingMode.TwoWay);

        public FlowingLayout()
        {
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        /// <summary>
        /// Requests the full width constraint and gives the widest row and the summed row heights
        /// as the minimum. With constraint 100 and children 60x20, 50x30 and 30x10, the second
        /// child wraps because 60+50&gt;100. Row one is 60 wide and 20 high, and row two is 80 wide
        /// and 30 high, so the request is 100x50 and the minimum is 80x50.
        /// </summary>
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            Size availableSpace = new Size(widthConstraint, heightConstraint);

            double width = 0,
                currentWidth = 0,
                currentHeight = 0,
                height = 0;

            // Stays at zero size when no child is visible, so the layout then measures zero high.
            SizeRequest sizeRequest = new SizeRequest();

            foreach (View child in Children)
            {
                if (!child.IsVisible)
                {
                    continue;
                }

                sizeRequest = child.Measure(double.PositiveInfinity, double.PositiveInfinity, MeasureFlags.IncludeMargins);

                // A child wider than the whole constraint on an empty row adds nothing here and
                // then sits alone on its row, overflowing it.
                if (currentWidth + sizeRequest.Request.Width > widthConstraint)
                {
                    height += currentHeight;

                    width = Math.Max(currentWidth, width);

                    currentHeight = 0;
                    currentWidth = 0;
                }

                // The child's height joins its own row, after the wrap check, so a tall child
                // that wraps makes only the new row taller.
                currentHeight = Math.Max(currentHeight, sizeRequest.Request.Height);

                currentWidth += sizeRequest.Request.Width;
            }

            width = Math.Max(currentWidth, width);

            // currentHeight already covers the last measured child, so this adds the height of the
            // last row.
            height += Math.Max(currentHeight, sizeRequest.Request.Height);

            return new SizeRequest(new Size(widthConstraint, height), new Size(width, height));
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            if (!Children.Any())
            {
                return;
            }

            double currentTop = 0,
                currentLeft = 0,
                currentHeight = 0;

            foreach (View child in Children)
            {
                if (!child.IsVisible)
                {
                    continue;
                }

                var sizeRequest = child.Measure(double.PositiveInfinity, double.PositiveInfinity, MeasureFlags.IncludeMargins);

                // Uses the same test as OnMeasure, but against the width given for arranging,
                // which can differ from the measured constraint.
                if (currentLeft + sizeRequest.Request.Width > width)
                {
                    currentTop += currentHeight;
                    currentHeight = 0;
                    currentLeft = 0;
                }

                currentHeight = Math.Max(currentHeight, sizeRequest.Request.Height);

                // Gives each child exactly its measured size at the running position; the helper
                // fits the child's margins and alignment inside that box.
                Xamarin.Forms.Layout.LayoutChildIntoBoundingRegion(child, new Rectangle(new Point(currentLeft, currentTop), sizeRequest.Request));

                currentLeft += sizeRequest.Request.Width;
            }
        }

        protected override void InvalidateLayout()
        {
            base.InvalidateLayout();
        }

        protected override void OnChildMeasureInvalidated()
        {
            base.OnChildMeasureInvalidated();
        }
    }
}
