using Xamarin.Forms;

namespace RackLog.Views.Controls
{
    /// <summary>
    /// An Entry that the platform draws in the material style.
    /// </summary>
    public class MaterialEntry : Entry
    {
    }
}
