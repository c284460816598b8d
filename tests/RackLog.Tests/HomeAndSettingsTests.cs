/*
 * Drives the home, settings, help and web pages through the AppTest driver. Each test starts the
 * app, sometimes with a stored user or a licence. It then taps, types and answers alerts by their
 * visible labels. Finally it checks the navigation stack, view-model state, rendered screen text
 * or the console log of platform actions.
 */
using System;
using System.IO;
using RackLog.Models;
using RackLog.Utility.Helpers;
using RackLog.ViewModels;
using RackLog.Views.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace RackLog.Tests
{
    public class HomeAndSettingsTests : AppTest
    {
        [Fact]
        public void BottomNavigationMovesBetweenHomeAndSettings()
        {
            Start();

            Tap("Settings");
            // Switching tabs replaces the stack instead of pushing onto it, so exactly one page
            // must remain.
            Assert.IsType<SettingsPage>(Assert.Single(App.Navigation.Navigation.NavigationStack));
            Assert.True(TopContext<SettingsViewModel>().IsSettingsSelected);
            // Item text carries the icon name in brackets, which lets the active icon variant be
            // checked as plain text.
            Assert.Equal("Settings [settings_active]", Item("Settings").Text);

            Tap("Home");
            Assert.IsType<HomePage>(Assert.Single(App.Navigation.Navigation.NavigationStack));
            Assert.Equal("Home [home_active]", Item("Home").Text);
        }

        /// <summary>
        /// The first three targets use the standard edition and the last uses the quality-check
        /// edition; every case must end with the alert and a single home page.
        /// </summary>
        [Theory]
        [InlineData(false, "Search")]
        [InlineData(false, "Help")]
        [InlineData(false, "Stahl")]
        [InlineData(true, "Detailliertes Abnahme Protokoll")]
        public void WithoutLicenceTheAppAsksForIt(bool qualityCheckEdition, string target)
        {
            Start(qualityCheckEdition);

            Tap(target);

            ExpectAlert("Please submit your license Id");
            Answer("Ok");
            Assert.IsType<HomePage>(Assert.Single(App.Navigation.Navigation.NavigationStack));
        }

        /// <summary>
        /// A whitespace-only licence id counts as no licence, but the stored user still becomes
        /// CurrentUser.
        /// </summary>
        [Theory]
        [InlineData("a1b2c3", true)]
        [InlineData("  ", false)]
        public void HomeTakesTheLicenceFromUserOne(string licenseId, bool available)
        {
            Start(storedUser: new User { Name = "Erika Muster", DeviceId = Guid.NewGuid().ToString(), LicenseId = licenseId });

            Assert.Equal(available, App.IsLicenseAvailable);
            Assert.Equal("Erika Muster", App.CurrentUser.Name);
        }

        [Fact]
        public void HomeWithoutUserHasNoLicence()
        {
            Start();

            Assert.False(App.IsLicenseAvailable);
            Assert.Null(App.CurrentUser);
        }

        [Fact]
        public void SettingsRefusesALicenceIdThatDoesNotFitTheDevice()
        {
            Start();
            Tap("Settings");
            var user = TopContext<SettingsViewModel>().User;
            // A new settings page already holds a GUID device id before anything is saved, and the
            // screen shows it.
            Assert.True(Guid.TryParse(user.DeviceId, out _));
            Assert.Contains($"Devide Id: {user.DeviceId}", Screen);

            Type("Name", "Erika Muster");
            Type("Mobile", "0170 1234567");
            Type("Email", "erika@example.com");
            Type("Dept No", "EF-12");
            Type("License Id", "abcdef");
            // Typing updates the bound User at once, before Save is tapped.
            Assert.Equal(("Erika Muster", "0170 1234567", "erika@example.com", "EF-12", "abcdef"),
                (user.Name, user.Phone, user.Email, user.DepartmentNo, user.LicenseId));
            Tap("Save");

            // The id abcdef is refused for this device, and after Retry nothing is stored and the
            // app stays unlicensed.
            ExpectAlert("Invalid license key");
            Answer("Retry");
            Assert.Empty(Stored(() => App.Database.GetUsersAsync()));
            Assert.False(App.IsLicenseAvailable);
        }

        [Fact]
        public void SettingsShowsTheStoredUser()
        {
            var deviceId = Guid.NewGuid().ToString();
            Start(storedUser: new User { DeviceId = deviceId, LicenseId = "x1y2z3", Name = "Erika Muster", Phone = "0170 1234567", Email = "erika@example.com", DepartmentNo = "EF-12" });

            Tap("Settings");

            Assert.Contains($"Devide Id: {deviceId}", Screen);
            Assert.Contains("License Id = x1y2z3", Screen);
            Assert.Contains("Name = Erika Muster", Screen);
            Assert.Contains("Mobile = 0170 1234567", Screen);
            Assert.Contains("Email = erika@example.com", Screen);
            Assert.Contains("Dept No = EF-12", Screen);
        }

        [Fact]
        public void SettingsTakesThePictureAndKeepsItWhenAPickIsCancelledOrFails()
        {
            Start();
            Tap("Settings");
            // The picked photo is the file named by RACKLOG_PHOTO, as the base64 check below
            // confirms.
            ChoosePhoto();

            Tap("camera");
            Assert.Equal("Select Image Source", Phone.Alert.Title);
            Answer("Open Camera");

            var viewModel = TopContext<SettingsViewModel>();
            Assert.True(viewModel.User.IsCaptured);
            Assert.Equal(Convert.ToBase64String(File.ReadAllBytes(Environment.GetEnvironmentVariable("RACKLOG_PHOTO"))), viewModel.User.ImageBase64String);
            Assert.NotNull(viewModel.LogoImageSource);
            Assert.Contains("picture (Logo)", Screen);

            var photo = viewModel.User.ImageBase64String;
            // A cancelled pick and a failing pick both leave the earlier photo and its captured
            // flag unchanged.
            CancelPhoto("picture");
            Assert.Equal((true, photo), (viewModel.User.IsCaptured, viewModel.User.ImageBase64String));
            Assert.Contains("picture (Logo)", Screen);
            ExpectPhotoError("picture");
            Assert.Equal((true, photo), (viewModel.User.IsCaptured, viewModel.User.ImageBase64String));
        }

        [Fact]
        public void SettingsSharesTheDeviceId()
        {
            Start();
            Tap("Settings");

            Tap("share");

            // Sharing is recorded in the console log with the title in quotes, followed by the
            // shared device id.
            Assert.Contains($"[share] \"Device ID\": {TopContext<SettingsViewModel>().User.DeviceId}", Console.ToString());
        }

        [Fact]
        public void HomeWebTileOpensTheVendorLink()
        {
            Start();

            // The web tile is found by its link text, and tapping it opens that same address in
            // the browser.
            Tap("https://vendor.example/");

            Assert.Contains("[browser] opens https://vendor.example/", Console.ToString());
        }

        [Fact]
        public void HelpShowsTheVersionAndTheHelpText()
        {
            StartLicensed();

            Tap("Help");

            Assert.IsType<HelpPage>(Phone.TopPage);
            Assert.Contains($"Version {AppInfo.VersionString}", Screen);
            Assert.Contains("RackLog hilft bei der Abnahme von Stahlbehältern.", Screen);
        }

        [Fact]
        public void RackLogWebPageShowsItsLinkAndGoesBack()
        {
            Start();
            // The web page is resolved from the container and pushed directly; Phone.Settle runs
            // before TopPage is read.
            var page = IocHelper.Resolve<RackLogWebPage>();

            App.NavigationManager.PushAsync(page);
            Phone.Settle();

            Assert.Same(page, Phone.TopPage);
            var webView = page.FindByName<WebView>("rackLogWeb");
            Assert.Equal("https://tracking-portal.example/", ((UrlWebViewSource)webView.Source).Url);
            // The back label on the web page must return to the home page.
            Tap("< zurück");
            Assert.IsType<HomePage>(Phone.TopPage);
        }
    }
}
