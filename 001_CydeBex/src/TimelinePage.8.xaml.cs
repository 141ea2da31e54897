using PoolMath;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CydeBex {
    public partial class TimelinePage : ContentPage, IDisposable {
    }
}
