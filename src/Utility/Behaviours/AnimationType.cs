/*
 * Six animation kinds, implicitly numbered from 0 for Fade to 5 for Shake.
 */
namespace RackLog.Utility.Behaviours
{
    public enum AnimationType
    {
        Fade,
        FlipHorizontal,
        FlipVertical,
        Rotate,
        Scale,
        Shake
    }
}
