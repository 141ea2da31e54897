using PoolMath;
using System;
using CydeBex.Utils;
using CydeBex.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CydeBex {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimelinePage : ContentPage, IDisposable {
    }
}
