using System;
using RackLog.Views.Controls;
using RackLog.Utility.Helpers;
using RackLog.ViewModels;
using Xamarin.Forms;
using RackLog.CustomControls;

namespace RackLog.Views.Pages
{
    public partial class QualityCheckPage : BaseContentPage
    {
        public QualityCheckPage()
        {
            // BindingContext is set before InitializeComponent, so bindings in the XAML find the
            // view model when they are created.
            BindingContext = IocHelper.Resolve<QualityCheckViewModel>();
            InitializeComponent();
        }
        void Handle_TargetDate(object sender, EventArgs args)
        {
            // Focusing the picker opens its dialog.
            targetDatePicker.Focus();
        }
    }
}
