/*
 * Builds a new SteelLog, or edits an existing one, for a SteelProtocol, together with one Comment
 * that may carry a photo. NavigatedTo receives a dictionary with "protocol", "log", "isEdit" and
 * "comment" keys and works out from it whether the log and the comment are new or existing. While
 * the page is open, the date and responsibility commands write TargetDate and ResponsibleType onto
 * the log, and capture stores a photo as Base64 on the comment. Save attaches the comment and the
 * log to the protocol only when they are new, then pops back with the protocol.
 */
using RackLog.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Input;
using Xamarin.Forms;

namespace RackLog.ViewModels
{
	public class AddLogViewModel : BaseViewModel
	{
		/// <summary>
		/// A new log starts with the current user as responsible, so App.CurrentUser must already
		/// be set when this view model is created.
		/// </summary>
		private SteelLog _steelLog = new SteelLog
        {
			Responsible = App.CurrentUser.Name
        };

		public SteelLog SteelLog
        {
			get => _steelLog;
			set => SetProperty(ref _steelLog, value);
        }

		/// <summary>
		/// Defaults to today, so a new log gets today's date when NavigatedTo writes it through
		/// OnDateSelected.
		/// </summary>
		private DateTime _targetDate = DateTime.Today;
		private Comment _selectedComment = new Comment();

		public Comment SelectedComment
		{
			get => _selectedComment;
			set => SetProperty(ref _selectedComment, value);
		}

		public DateTime TargetDate
        {
			get => _targetDate;
			set => SetProperty(ref _targetDate, value);
        }

		private SteelProtocol _selectedProtocol;
		/// <summary>
		/// Read from "isEdit". When it is true, save does not append the comment to the log's
		/// comment list.
		/// </summary>
		private bool _isEditMode;
		/// <summary>
		/// True when an existing log was passed in. Save then does not add the log to the protocol
		/// a second time, and choosing free input keeps the Responsible value already stored.
		/// </summary>
		private bool _isEditSteelLog;
		private ImageSource _logImageSource;

		public ImageSource LogImageSource
        {
			get => _logImageSource;
			set => SetProperty(ref _logImageSource, value);
        }

		public string InfoText { get; set; }
		public List<string> ResponsibleTypeList { get; set; }

		public ICommand CaptureCommand { get; private set; }
		public ICommand TargetDateSelectedCommand { get; private set; }
		public ICommand SaveCommand { get; private set; }
		public ICommand ResponsibleSelectionCommand { get; private set; }

		public AddLogViewModel()
        {
			IsHomeSelected = true;
			InfoText = "Tipp: anstatt ,tippen' nutzen Sie die google Spracheingabe.";
			ResponsibleTypeList = new List<string>
			{
				"Ersteller",
				"Behälterlieferant",
				"Eingabe (> Feld)"
			};

			CaptureCommand = new Command(OnCaptureClicked);
			TargetDateSelectedCommand = new Command(OnDateSelected);
			SaveCommand = new Command(OnSaveClicked);
			ResponsibleSelectionCommand = new Command(OnResponsibleSelectionChanged);
        }

		public override void NavigatedTo(object parameter = null)
        {
			base.NavigatedTo(parameter);

            if (parameter != null)
            {
				var mappedParameter = (Dictionary<string, object>)parameter;

				// Every key is read with the indexer, so the caller must supply all four keys even
				// when a value is null. A missing key throws KeyNotFoundException.
				_selectedProtocol = (SteelProtocol)mappedParameter["protocol"];

				if (mappedParameter["log"] != null) 
				{
					_isEditSteelLog = true;
					SteelLog = (SteelLog)mappedParameter["log"];
					// The stored string is parsed with the same App.DateFormat that OnDateSelected
					// writes, so a saved date reads back as the same day. A string in any other
					// format throws FormatException.
					TargetDate = DateTime.ParseExact(SteelLog.TargetDate, App.DateFormat, null);
                }

				_isEditMode = (bool)mappedParameter["isEdit"];

                if (mappedParameter["comment"] != null)
                {
					SelectedComment = (Comment)mappedParameter["comment"];
                }

				// Copies the protocol title onto the log and writes the target date (today for a
				// new log, the stored one for an edited log), so both are set even if the user
				// never touches them.
				SteelLog.Title = _selectedProtocol.Title;
				// Writes the target date onto the log.
				OnDateSelected();
				LoadImage();
            }
        }

        private void LoadImage()
        {
            // Only a comment marked as captured carries Base64 image data. Any other comment
            // leaves the preview unset.
            if (SelectedComment.IsCaptured)
            {
				var imageBytes = Convert.FromBase64String(SelectedComment.ImageBase64String);
				// The bytes are decoded once, and each call of the factory wraps them in a new
				// MemoryStream, so the image can be read more than once.
				LogImageSource = ImageSource.FromStream(() => new MemoryStream(imageBytes));
			}
        }

		private void OnResponsibleSelectionChanged()
        {
            // The cases match the three strings in ResponsibleTypeList exactly, and any other
            // value leaves Responsible and IsOther unchanged. For example, choosing the second
            // entry copies the protocol's ContainerBuilder into Responsible.
            switch(SteelLog.ResponsibleType)
            {
				case "Ersteller":
					SteelLog.IsOther = false;
					SteelLog.Responsible = App.CurrentUser.Name;
					break;
				case "Behälterlieferant":
					SteelLog.IsOther = false;
					SteelLog.Responsible = _selectedProtocol.ContainerBuilder;
					break;
				case "Eingabe (> Feld)":
					SteelLog.IsOther = true;
                    if (!_isEditSteelLog)
                    {
						SteelLog.Responsible = null;
					}
					break;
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

                // IsBusy covers only the media call. The catch block also clears it, so a failed
                // capture does not leave the busy state on.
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

				// A cancelled capture returns null and keeps any earlier image, as its preview does.
                if (imageData != null)
				{
					SelectedComment.IsCaptured = true;
					SelectedComment.ImageBase64String = Convert.ToBase64String(imageData);
					LogImageSource = ImageSource.FromStream(() => new MemoryStream(imageData));
				}
			}
			catch(Exception ex)
            {
				System.Console.WriteLine(ex.Message);
				IsBusy = false;
				await DisplayAlert("Error", ex.Message, "Ok");
            }
			
		}

		private void OnDateSelected()
        {
			// The log stores its date as text in App.DateFormat, not as a DateTime.
			SteelLog.TargetDate = TargetDate.ToString(App.DateFormat);
        }

		private void OnSaveClicked()
        {
            if (SteelLog.CommentsList == null)
            {
				SteelLog.CommentsList = new System.Collections.ObjectModel.ObservableCollection<Comment>();
            }

            // Only a comment from a non-edit navigation is appended to the log's comments, so an
            // existing comment does not get a second entry.
            if (!_isEditMode)
            {
				SteelLog.CommentsList.Add(SelectedComment);
            }

            if (_selectedProtocol.ProtocolLogs == null)
            {
				_selectedProtocol.ProtocolLogs = new System.Collections.ObjectModel.ObservableCollection<SteelLog>();
            }

            if (!_isEditSteelLog)
            {
				_selectedProtocol.ProtocolLogs.Add(SteelLog);
            }

			// The protocol goes back as the pop parameter with refresh set, and nothing is written
			// to the database here.
			App.NavigationManager.PopAsync(true, _selectedProtocol);
		}
	}
}
