/*
 * Manages the user record stored under key 1. It loads that record, lets the user pick a logo from
 * the camera or the gallery, checks the license key against the device id, saves the record and
 * shares the device id. The logo lives on User as a Base64 string with an IsCaptured flag, and
 * both LoadImage and OnCaptureClicked turn those bytes into LogoImageSource. Loading and saving
 * run on a worker thread, and bound properties are set back on the main thread.
 */
using RackLog.Models;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace RackLog.ViewModels
{
    public class SettingsViewModel : BaseViewModel
    {
        #region Variables

        /// <summary>
        /// User starts as an empty object, so bindings and the no-record branch of NavigatedTo
        /// always have an instance to write into.
        /// </summary>
        User _user = new User();

        ImageSource _logoImageSource;

        #endregion

        #region Properties

        public User User
        {
            get { return _user; }
            set { SetProperty(ref _user, value); }
        }

        public ImageSource LogoImageSource
        {
            get { return _logoImageSource; }
            set { SetProperty(ref _logoImageSource, value); }
        }

        #endregion

        #region Commands

        public ICommand SaveCommand { get; private set; }

        public ICommand CaptureCommand { get; private set; }

        public ICommand ShareCommand { get; private set; }


        #endregion

        #region Constructor

        public SettingsViewModel()
        {
            IsSettingsSelected = true;

            SaveCommand = new Command(OnSaveClicked);
            CaptureCommand = new Command(OnCaptureClicked);
            ShareCommand = new Command(OnShareClicked);
        }
        #endregion

        #region override methods

        public override void NavigatedTo(object parameter = null)
        {
            IsBusy = true;

            Task.Run(async () =>
            {
                var userDetails = await App.Database.GetUserAsync(1);

                if (userDetails != null)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        User = userDetails;

                        LoadImage();
                    });
                }
                else
                {
                    // With no saved record, a new GUID string becomes the device id. It is stored
                    // only when a save succeeds, so each NavigatedTo without a record assigns a
                    // fresh id.
                    User.DeviceId = Guid.NewGuid().ToString();
                }

                IsBusy = false;
            });

        }

        #endregion

        #region Private Methods

        void LoadImage()
        {
            if (User.IsCaptured)
            {
                // When IsCaptured is true, ImageBase64String has to be valid Base64, otherwise
                // FromBase64String throws FormatException.
                var binaryData = Convert.FromBase64String(User.ImageBase64String);
                // The stream factory creates a new MemoryStream over the same bytes on every call,
                // so the image can be read more than once.
                LogoImageSource = ImageSource.FromStream(() => new System.IO.MemoryStream(binaryData));
            }
        }

        void OnSaveClicked()
        {
            // The license is checked before anything is written, so a wrong key leaves the
            // database untouched.
            if (!IsValidLicense(User.LicenseId, User.DeviceId))
            {
                DisplayAlert("Error", "Invalid license key", "Retry");
                return;
            }

            IsBusy = true;

            Task.Run(async () =>
            {
                await App.Database.SaveUserAsync(User);

                Device.BeginInvokeOnMainThread(async () => {

                    // A blank LicenseId marks the app as unlicensed, and App.CurrentUser then
                    // refers to the saved User instance.
                    App.IsLicenseAvailable = !string.IsNullOrWhiteSpace(User.LicenseId);
                    App.CurrentUser = User; 

                    await DisplayAlert("", "Successfully saved", "Ok");
                });

                IsBusy = false;
            });

        }

        bool IsValidLicense(string license, string deviceId)
        {
            var isValidLicense = false;

            try
            {
                // The expected key is six characters taken from fixed positions of deviceId, so
                // the id needs at least 32 characters. A shorter or null id throws, the catch
                // below handles it, and the method returns false.
                var validText = $@"{ deviceId[17]}{deviceId[2]}{deviceId[20]}{deviceId[10]}{deviceId[31]}{deviceId[14]}";

                // The comparison ignores case, and a null license gives false because null never
                // equals the built string.
                isValidLicense = license?.ToLower() == validText.ToLower();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            return isValidLicense;
        }

        async void OnCaptureClicked()
        {
            try
            {
                byte[] imageByteArray = null;

                var result = await DisplayAlert("Select Image Source", "", "Open Camera", "Open Gallery");

                IsBusy = true;

                // A true result from the two-button alert selects the camera, and false selects
                // the gallery.
                if (result)
                {
                    imageByteArray = await App.MediaService.TakePhotoAsync();
                }
                else
                {
                    imageByteArray = await App.MediaService.PickPhotoAsync();
                }

                IsBusy = false;

                // A null result leaves the current logo in place. A new logo changes User only in
                // memory until Save is pressed.
                if (imageByteArray != null)
                {
                    User.IsCaptured = true;
                    User.ImageBase64String = Convert.ToBase64String(imageByteArray);

                    LogoImageSource = ImageSource.FromStream(() => new System.IO.MemoryStream(imageByteArray));
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                IsBusy = false;
                await DisplayAlert("Error", ex.Message, "Ok");
            }
        }

        async void OnShareClicked()
        {
            try
            {
                // Shares the device id as plain text, and any exception from the share request is
                // caught and dropped.
                await Share.RequestAsync(new ShareTextRequest
                {
                    Text = User.DeviceId,
                    Title = "Device ID"
                });
            }catch (Exception) { }
        }

        #endregion
    }
}
