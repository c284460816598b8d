/*
 * Edits the accepted-component list of a SteelProtocol received on navigation, then hands the same
 * protocol back to the previous page. NavigatedTo must run first, because the add, delete and save
 * commands all work on SelectedProtocol. The first add creates the collection, and save shows a
 * confirmation before popping with the protocol as the parameter.
 */
using RackLog.Models;
using RackLog.Views.Pages;
using System.Windows.Input;
using Xamarin.Forms;

namespace RackLog.ViewModels
{
	public class AcceptedComponentViewModel : BaseViewModel
	{
		private SteelProtocol _selectedProtocol;
		public SteelProtocol SelectedProtocol
        {
			get => _selectedProtocol;
            set => SetProperty(ref _selectedProtocol, value);
        }

        public ICommand AddInputCommand { get; private set; }
        public ICommand DeleteInputCommand { get; private set; }
        public ICommand SaveCommand { get; private set; }

        public AcceptedComponentViewModel()
		{
            IsHomeSelected = true;

            AddInputCommand = new Command(OnAddInputClicked);
            DeleteInputCommand = new Command<AdditionalInput>(OnDeleteInputClicked);
            SaveCommand = new Command(OnSaveClicked);
        }

        public override void NavigatedTo(object parameter = null)
        {
            base.NavigatedTo(parameter);

            if(parameter != null)
            {
                SelectedProtocol = (SteelProtocol)parameter;
            }
        }

        private void OnAddInputClicked()
        {
            // A protocol that has never had accepted components has a null collection, so the
            // first add creates it. Later adds append blank AdditionalInput rows for the view to
            // fill in.
            if(SelectedProtocol.AcceptedComponents == null)
            {
                SelectedProtocol.AcceptedComponents = new System.Collections.ObjectModel.ObservableCollection<AdditionalInput>();
            }

            SelectedProtocol.AcceptedComponents.Add(new AdditionalInput());
        }

        private void OnDeleteInputClicked(AdditionalInput input)
        {
            SelectedProtocol.AcceptedComponents.Remove(input);
        }

        private async void OnSaveClicked()
        {
            await DisplayAlert("", "Successfully saved", "Ok");

            // The edited protocol goes back as the pop parameter and is not written to the
            // database here.
            await App.NavigationManager.PopAsync(true, SelectedProtocol);
        }
    }
}
