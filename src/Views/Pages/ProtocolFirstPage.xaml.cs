/*
 * Code-behind for a page that gets its view model from the IoC helper and focuses the target date
 * picker when the handler fires.
 */
using RackLog.Utility.Helpers;
using RackLog.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RackLog.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProtocolFirstPage : BaseContentPage
    {
        public ProtocolFirstPage()
        {
            // The context is set before InitializeComponent, so bindings created from the XAML
            // find the view model as soon as they attach.
            BindingContext = IocHelper.Resolve<ProtocolFirstViewModel>();
            InitializeComponent();
        }

        void Handle_TargetDate(object sender, EventArgs args)
        {
            targetDatePicker.Focus();
        }
    }
}
