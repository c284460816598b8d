/*
 * Creates or edits a SteelDetail record with free-form label and value rows, extra phone numbers
 * and an optional photo, and saves it to App.Database. While the page is open, the rows and phones
 * live in two observable collections. On navigation these collections are rebuilt from JSON
 * strings stored on the detail. On save they are filtered, written back to the detail as lists and
 * serialized again into those JSON strings. Save requires company, container number and component
 * name, then writes the detail, confirms, and pops with refresh set.
 */
using Newtonsoft.Json;
using RackLog.Models;
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace RackLog.ViewModels
{
	public class CreateSteelViewModel : BaseViewModel
	{
		private SteelDetail _detail = new SteelDetail();
		public SteelDetail Detail
        {
			get => _detail;
			set => SetProperty(ref _detail, value);
        }

		/// <summary>
		/// Starts empty so that a new record can add rows before any navigation parameter arrives.
		/// </summary>
		private ObservableCollection<AdditionalInput> _inputList = new ObservableCollection<AdditionalInput>();
		public ObservableCollection<AdditionalInput> InputList
        {
			get => _inputList;
			set => SetProperty(ref _inputList, value);
        }

		private ObservableCollection<AdditionalPhone> _phoneList = new ObservableCollection<AdditionalPhone>();
		public ObservableCollection<AdditionalPhone> PhoneList
		{
			get => _phoneList;
			set => SetProperty(ref _phoneList, value);
		}

		private ImageSource _steelImageSource;
		public ImageSource SteelImageSource
        {
			get => _steelImageSource;
			set => SetProperty(ref _steelImageSource, value);
        }

		public string InfoText { get; set; }
		public string InfoText2 { get; set; }

		public ICommand AddInputCommand { get; private set; }
		public ICommand DeleteInputCommand { get; private set; }
		public ICommand AddPhoneCommand { get; private set; }
		public ICommand DeletePhoneCommand { get; private set; }
		public ICommand SaveCommand { get; private set; }
		public ICommand CaptureCommand { get; private set; }

		public CreateSteelViewModel()
		{
			IsHomeSelected = true;
			InfoText = "Tipp: bei vielen Teilen die Teileliste vom Bildschirm abfotografieren";
			InfoText2 = "Blanko Feld hinzu / Beschriftung individuell";

			AddInputCommand = new Command(OnAddInputClicked);
			DeleteInputCommand = new Command<AdditionalInput>(OnDeleteInputClicked);
			AddPhoneCommand = new Command(OnAddPhoneClicked);
			DeletePhoneCommand = new Command<AdditionalPhone>(OnDeletePhoneClicked);
			SaveCommand = new Command(OnSaveClicked);
			CaptureCommand = new Command(OnCaptureClicked);
		}

        public override void NavigatedTo(object parameter = null)
        {
            base.NavigatedTo(parameter);

            if (parameter != null)
            {
				Detail = (SteelDetail)parameter;

				// A null JSON string becomes "". DeserializeObject returns null for that instead
				// of throwing, so the existing empty list is kept.
				var additionalInputs = JsonConvert.DeserializeObject<List<AdditionalInput>>(Detail.AdditionalInputsJson ?? "");
                if (additionalInputs != null)
                {
					InputList = new ObservableCollection<AdditionalInput>(additionalInputs);
				}

				var additionalPhones = JsonConvert.DeserializeObject<List<AdditionalPhone>>(Detail.AdditionalTelephonesJson ?? "");
                if(additionalPhones != null)
                {
					PhoneList = new ObservableCollection<AdditionalPhone>(additionalPhones);
                }

				LoadImage();
            }
        }

        private void LoadImage()
        {
			// Detail.IsCaptured guards the Base64 decode, so a detail without a photo keeps the
			// preview null.
			if(Detail.IsCaptured)
            {
				var imageBytes = Convert.FromBase64String(Detail.ImageBase64String);
				SteelImageSource = ImageSource.FromStream(() => new MemoryStream(imageBytes));
			}
        }

        private void OnAddInputClicked()
        {
			InputList.Add(new AdditionalInput());
        }

		private void OnDeleteInputClicked(AdditionalInput input)
        {
			InputList.Remove(input);
        }

		private void OnAddPhoneClicked()
        {
			PhoneList.Add(new AdditionalPhone());
        }

		private void OnDeletePhoneClicked(AdditionalPhone phone)
        {
			PhoneList.Remove(phone);
        }

		private async void OnSaveClicked()
        {
            // Only these three fields are mandatory, and a field holding only whitespace counts as
            // empty. When one is missing, nothing is filtered, serialized or saved.
            if (string.IsNullOrWhiteSpace(Detail.Company) ||
                string.IsNullOrWhiteSpace(Detail.ContainerNumber) ||
                string.IsNullOrWhiteSpace(Detail.ComponentName))
            {
				await DisplayAlert("", "Please enter mandatory fields", "Ok");
            }
            else
            {
				// A row is kept when either side has text, and rows with both sides blank are
				// dropped. For example, the rows ("Color","Blue"), ("","") and ("Note","") keep
				// the first and the third.
				Detail.AdditionalInputs = InputList.Where(x => !string.IsNullOrWhiteSpace(x.LeftText) ||
                                                               !string.IsNullOrWhiteSpace(x.RightText)).ToList();
				// Both the list and its JSON copy are written. NavigatedTo reads the JSON copy
				// back when the record is edited.
				Detail.AdditionalInputsJson = JsonConvert.SerializeObject(Detail.AdditionalInputs);

				// Phone rows with a blank Phone value are dropped in the same way.
				Detail.AdditionalTelephoneNumbers = PhoneList.Where(x => !string.IsNullOrWhiteSpace(x.Phone)).ToList();
				Detail.AdditionalTelephonesJson = JsonConvert.SerializeObject(Detail.AdditionalTelephoneNumbers);

				IsBusy = true;
				// Database Operations
				await App.Database.SaveSteelAsync(Detail);
				IsBusy = false;

				await DisplayAlert("", "Successfully created", "Ok");

				// Pops with the refresh flag set and no parameter.
				await App.NavigationManager.PopAsync(true);

			}
		}

		private async void OnCaptureClicked()
        {
            try
            {
				byte[] imageData = null;
				var isCameraSourceSelected = await DisplayAlert("Select Image Source",
														   "",
														   "Open Camera",
														   "Open Gallery");

				IsBusy = true;
				if (isCameraSourceSelected)
                {
				    imageData = await App.MediaService.TakePhotoAsync();
				}
                else
                {
				    imageData = await App.MediaService.PickPhotoAsync();
				}
				IsBusy = false;

				// If the user cancels, the null result keeps the stored photo, as its preview does.
				if(imageData != null)
                {
					// A successful capture replaces the stored Base64 photo and the preview
					// together, so the two stay in step.
					Detail.IsCaptured = true;
					Detail.ImageBase64String = Convert.ToBase64String(imageData);
					SteelImageSource = ImageSource.FromStream(() => new MemoryStream(imageData));
                }
            }
            catch (Exception ex)
            {
				System.Console.WriteLine(ex.Message);
				IsBusy = false;
				await DisplayAlert("Error", ex.Message, "Ok");
            }

			
		}
	}
}
