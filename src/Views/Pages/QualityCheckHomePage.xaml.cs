namespace RackLog.Views.Pages
{
    using Microsoft.Extensions.DependencyInjection;
    using RackLog.Utility.Helpers;
    using RackLog.ViewModels;
    using RackLog.Views.Controls;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// Quality Check Home Page
    /// </summary>
    public partial class QualityCheckHomePage : BaseContentPage
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="QualityCheckHomePage"/> class
        /// </summary>
        public QualityCheckHomePage()
        {
            // The view model is set before InitializeComponent so bindings in the XAML, including
            // row taps that read this page's BindingContext by reference, resolve against it at
            // load.
            this.BindingContext = IocHelper.Resolve<QualityCheckHomeViewModel>();
            this.InitializeComponent();
        }


        #endregion
    }
}
