using Xamarin.Forms;

namespace RackLog.Views.Controls
{
    /// <summary>
    /// A Frame that the platform draws raised; it takes the Frame styles.
    /// </summary>
    public class ElevatedFrame : Frame
    {
    }
}
