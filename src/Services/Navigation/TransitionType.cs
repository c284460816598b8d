/*
 * Enumerates page transition kinds with explicit values, placing None at -1 below Default at 0.
 */
namespace RackLog.Services.Navigation
{
    public enum TransitionType
    {
        None = -1,
        Default = 0,
        Fade = 1,
        Flip = 2,
        Scale = 3,
        SlideFromLeft = 4,
        SlideFromRight = 5,
        SlideFromTop = 6,
        SlideFromBottom = 7
    }
}
