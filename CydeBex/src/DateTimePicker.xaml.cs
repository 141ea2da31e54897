/*
 * Combines a date picker and a time picker into one bindable DateTime Value and keeps them in step
 * both ways. An edit in either picker rebuilds Value from the changed part plus the other part of
 * the current Value. Setting Value from code pushes its date and time into both pickers. A flag
 * set just before SetValue tells the change callback not to write back into the pickers when the
 * change came from them.
 */
using System;
using Xamarin.Forms;

namespace CydeBex
{
    public partial class DateTimePicker : ContentView
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(
            propertyName: "Value",
            returnType: typeof(DateTime),
            declaringType: typeof(BindablePicker),
            defaultValue: DateTime.UtcNow,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: Value_Changed);

        /// <summary>
        /// Set only for changes that start in the pickers, between UpdateValue and the
        /// Value_Changed it triggers; Value_Changed clears it again.
        /// </summary>
        private bool skipControlValueUpdate;

        public DateTimePicker()
        {
            InitializeComponent();

            timePicker.PropertyChanged += DateOrTimePicker_PropertyChanged;
            datePicker.PropertyChanged += DateOrTimePicker_PropertyChanged;
        }

        private static void Value_Changed(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is DateTimePicker picker && newValue is DateTime dateTime)
            {
                if (!picker.skipControlValueUpdate)
                {
                    picker.datePicker.Date = dateTime;
                    picker.timePicker.Time = dateTime.TimeOfDay;
                }

                // Cleared on every change, so only the one change that set it skips the picker
                // update.
                picker.skipControlValueUpdate = false;
            }
        }

        private void DateOrTimePicker_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == DatePicker.DateProperty.PropertyName)
            {
                // Takes the day from the picker and keeps the hour, minute and second of Value,
                // dropping any fraction of a second; picking 5 March while Value is 1 January
                // 14:30:00 gives 5 March 14:30:00.
                UpdateValue(
                    new DateTime(
                        datePicker.Date.Year,
                        datePicker.Date.Month,
                        datePicker.Date.Day,
                        Value.Hour,
                        Value.Minute,
                        Value.Second),
                        skipControlUpdate: true
                );
            }
            else if (e.PropertyName == TimePicker.TimeProperty.PropertyName)
            {
                UpdateValue(
                    new DateTime(
                        Value.Year,
                        Value.Month,
                        Value.Day,
                        timePicker.Time.Hours,
                        timePicker.Time.Minutes,
                        timePicker.Time.Seconds),
                        skipControlUpdate: true);
            }
        }

        private void UpdateValue(DateTime newValue, bool skipControlUpdate)
        {
            if (skipControlUpdate)
            {
                skipControlValueUpdate = true;
            }

            SetValue(ValueProperty, newValue);
        }

        public DateTime Value
        {
            get => (DateTime)GetValue(ValueProperty);
            // Passing false lets Value_Changed copy the new value into both pickers.
            set => UpdateValue(value, skipControlUpdate: false);
        }
    }
}
