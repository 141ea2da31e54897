// Stand-in for Rg.Plugins.Popup's Enums namespace: the side a popup would slide in from or
// out to.
namespace Rg.Plugins.Popup.Enums
{
    public enum MoveAnimationOptions
    {
        Center,
        Left,
        Right,
        Top,
        Bottom
    }
}
