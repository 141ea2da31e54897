/*
 * Exposes Save and Cancel commands that only invoke the OnSaved and OnCanceled callbacks, doing
 * nothing when unset; each read builds a new Command.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace CydeBex
{
    public class CalculatorViewModel : BaseViewModel
    {
        public Action OnCanceled { get; set; }
        public Action OnSaved { get; set; }

        public ICommand SaveCommand => new Command(() => this.OnSaved?.Invoke());
        public ICommand CancelCommand => new Command(() => this.OnCanceled?.Invoke());
    }
}
