/*
 * Extends the Xamarin.Forms Picker so a two-way SelectedValue stays in step with SelectedIndex.
 * Setting the value, or refilling the item list, selects the first item whose value equals it.
 * Choosing an item writes that item's value back and raises ItemSelected. An item's value is read
 * by reflection from the property named by SelectedValuePath, or is the item itself when no path
 * is set. Equality checks in both directions stop each update from setting off the other again.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Reflection;
using Xamarin.Forms;

namespace CydeBex
{
    /// <summary>
    /// A Picker whose SelectedValue is the selected item's SelectedValuePath property (the item
    /// itself without a path), and whose items show their DisplayMemberPath property.
    /// </summary>
    public class BindablePicker : Picker
    {
        public static readonly BindableProperty SelectedValueProperty =
            BindableProperty.Create(nameof(SelectedValue), typeof(object), typeof(BindablePicker), null, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((BindablePicker)bindable).SelectItemForValue());

        string displayMemberPath;

        public BindablePicker()
        {
            SelectedIndexChanged += BindablePicker_SelectedIndexChanged;
            ((INotifyCollectionChanged)Items).CollectionChanged += Items_CollectionChanged;
        }

        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;

        public object SelectedValue
        {
            get => GetValue(SelectedValueProperty);
            set => SetValue(SelectedValueProperty, value);
        }

        public string SelectedValuePath { get; set; }

        public string DisplayMemberPath
        {
            get => displayMemberPath;
            set
            {
                displayMemberPath = value;
                ItemDisplayBinding = string.IsNullOrEmpty(value) ? null : new Binding(value);
            }
        }

        /// <summary>
        /// Fires on every change to Items, and comparing the counts skips the states where Items
        /// does not yet match ItemsSource.
        /// </summary>
        void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Once the new items are all shown, select the one that holds the current value.
            if (ItemsSource is IList items && Items.Count == items.Count)
            {
                SelectItemForValue();
            }
        }

        object GetItemValue(object item)
        {
            if (item == null || string.IsNullOrEmpty(SelectedValuePath))
            {
                return item;
            }

            // A property that does not exist gives null, which then matches a null SelectedValue.
            return item.GetType().GetRuntimeProperty(SelectedValuePath)?.GetValue(item);
        }

        void SelectItemForValue()
        {
            if (!(ItemsSource is IList items))
            {
                return;
            }

            for (int i = 0; i < items.Count; i++)
            {
                // Object.Equals compares boxed numbers and strings by value. When no item matches,
                // the current selection stays: for example, value 7 with items valued 3 and 5
                // leaves SelectedIndex unchanged.
                if (Equals(GetItemValue(items[i]), SelectedValue))
                {
                    // Skipping an unchanged index avoids raising SelectedIndexChanged again.
                    if (SelectedIndex != i)
                    {
                        SelectedIndex = i;
                    }
                    return;
                }
            }
        }

        void BindablePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Losing the selection (new items) leaves the bound value alone.
            if (SelectedItem == null)
            {
                return;
            }

            var value = GetItemValue(SelectedItem);
            // Writing SelectedValue runs SelectItemForValue through the property's change handler,
            // and that finds the index already set, so there is no loop.
            if (!Equals(value, SelectedValue))
            {
                SelectedValue = value;
            }
            ItemSelected?.Invoke(this, new SelectedItemChangedEventArgs(SelectedItem, SelectedIndex));
        }
    }
}
