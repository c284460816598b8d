/*
 * Declares an Entry subtype that adds no members or behavior.
 */
using Xamarin.Forms;

namespace RackLog.Views.Controls
{
    public class BorderlessEntry : Xamarin.Forms.Entry
    {
        /// <summary>
        /// Empty constructor; construction is just the base Entry's.
        /// </summary>
        public BorderlessEntry() { }
    }
}
