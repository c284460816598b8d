/*
 * Base page that applies shared styling and platform settings when constructed and decides what
 * the hardware back button does. The decision goes to the bound view model when there is one, and
 * otherwise to a flag that can block back navigation.
 */
using System;
using RackLog.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace RackLog.Views.Pages
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public class BaseContentPage : ContentPage
    {
        public bool IsBackButtonDisabled
        {
            get
            {
                return _isBackButtonDisabled;
            }

            set
            {
                _isBackButtonDisabled = value;
                // Raises the change event under this property's name so bindings to it refresh.
                OnPropertyChanged ("IsBackButtonDisabled");
            }
        }

        private readonly DateTime dt;

        private bool _isBackButtonDisabled;

        public BaseContentPage()
        {
            dt = DateTime.Now;
            BackgroundColor = App.BackgroundColor;

            // Hides the navigation bar when this page is shown inside a NavigationPage.
            Xamarin.Forms.NavigationPage.SetHasNavigationBar (this, false);
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
            // The Android soft-input resize setting applies to the whole application, so it is
            // only set once an application instance exists.
            if (Xamarin.Forms.Application.Current !=null)
            {
                Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(Xamarin.Forms.PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust.Resize);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true cancels the default back navigation. Whenever a binding context is
            // set, the view model's answer is used and IsBackButtonDisabled is ignored.
            if (BindingContext != null)
                return (BindingContext as BaseViewModel).OnBackPressed();
            return IsBackButtonDisabled;
        }
    }
}
