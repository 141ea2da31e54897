using Microsoft.AppCenter.Analytics;
using PoolMath;
using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CydeBex
{
    public partial class TimelinePage : ContentPage, IDisposable
    {
    }
}
