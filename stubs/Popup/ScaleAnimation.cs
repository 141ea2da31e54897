// Stand-in for Rg.Plugins.Popup's ScaleAnimation: the settings a popup page gives for its
// entry and exit (position, scale, duration, easing). They are only stored; no animation runs.
using Rg.Plugins.Popup.Enums;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Animations
{
    public class ScaleAnimation
    {
        public MoveAnimationOptions PositionIn { get; set; }

        public MoveAnimationOptions PositionOut { get; set; }

        public double ScaleIn { get; set; } = 1;

        public double ScaleOut { get; set; } = 1;

        /// <summary>
        /// Milliseconds.
        /// </summary>
        public uint DurationIn { get; set; }

        /// <summary>
        /// Milliseconds.
        /// </summary>
        public uint DurationOut { get; set; }

        public Easing EasingIn { get; set; } = Easing.Linear;

        public Easing EasingOut { get; set; } = Easing.Linear;

        public bool HasBackgroundAnimation { get; set; }
    }
}
