/*
 * Search page code-behind whose bindings use a SearchViewModel resolved through IocHelper.
 */
using RackLog.Utility.Helpers;
using RackLog.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RackLog.Views.Pages
{
    public partial class SearchPage : BaseContentPage
    {
        public SearchPage()
        {
            // Set before InitializeComponent, so XAML bindings already have this source when
            // loaded.
            BindingContext = IocHelper.Resolve<SearchViewModel>();

            InitializeComponent();
        }
    }
}
