/*
 * Lists seven image capture positions with no explicit values, so Front is 0 and A3 is 6.
 */
namespace RackLog.Models
{
    public enum ImageCapture
    {
        Front,
        Right,
        Left,
        Behind,
        Lso,
        A1,
        A3
    }
}
