/*
 * Grid-based control whose constructor just builds the child layout declared in its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RackLog.Views.Controls {
    
    
    public partial class BottomNavigationControl : Grid {
        public BottomNavigationControl() {
            InitializeComponent();
        }
    }
}
