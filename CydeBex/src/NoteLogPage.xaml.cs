/*
 * Hosts a note log in a Xamarin.Forms page: the constructor reports the opening, then binds a view
 * model built from the log, shortcut flag and callback. The screen stays on while the page shows.
 */
using PoolMath.Data;

using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace CydeBex
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class NoteLogPage : ContentPage
  {
    NoteLogViewModel viewModel;

    public NoteLogPage(NoteLog log = null, bool fromShortcut = false, Action callback = null)
    {
      // Passes true when no log is given or its Id is empty.
      EventService.OpenPage<NoteLogPage>(string.IsNullOrEmpty(log?.Id));

      this.viewModel = new NoteLogViewModel(log, fromShortcut, callback);
      InitializeComponent();
      this.BindingContext = viewModel;
    }

    protected override void OnAppearing()
    {
      base.OnAppearing();
      DisplayService.KeepScreenOn = true;
    }

    protected override void OnDisappearing()
    {
      // Turns off the keep-on flag set in OnAppearing.
      DisplayService.KeepScreenOn = false;
      base.OnDisappearing();
    }
  }
}
