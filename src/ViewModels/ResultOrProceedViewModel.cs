/*
 * Backs a page that edits a SteelProtocol received on navigation. It fills in a default note when
 * none exists, toggles the container-removed yes and no answers as a pair, and hands the protocol
 * back to the previous page on save.
 */
using RackLog.Models;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace RackLog.ViewModels
{
    public class ResultOrProceedViewModel : BaseViewModel
    {
        #region Variables

        SteelProtocol _selectedProtocol;

        #endregion

        #region Properties

        public SteelProtocol SelectedProtocol
        {
            get { return _selectedProtocol; }
            set { SetProperty(ref _selectedProtocol, value); }
        }

        #endregion

        #region Commands

        public ICommand SaveCommand { get; private set; }

        public ICommand ContainerRemovedYesCommand { get; private set; }

        public ICommand ContainerRemovedNoCommand { get; private set; }

        #endregion

        #region constructor

        public ResultOrProceedViewModel()
        {
            IsHomeSelected = true;

            SaveCommand = new Command(OnSaveClicked);

            ContainerRemovedYesCommand = new Command(OnContainerRemovedYesClicked);

            ContainerRemovedNoCommand = new Command(OnContainerRemovedNoClicked);
        }

        #endregion

        #region overriden methods

        public override void NavigatedTo(object parameter = null)
        {
            base.NavigatedTo(parameter);

            if(parameter != null)
            {
                // The parameter has to be a SteelProtocol, because any other non-null type throws
                // InvalidCastException here.
                SelectedProtocol = (SteelProtocol)parameter;

                // A default German notice about submitting corrections within a week is written
                // only when NoteComments is null or empty, so any text the user already entered is
                // kept.
                if (string.IsNullOrEmpty(SelectedProtocol.NoteComments))
                {
                    SelectedProtocol.NoteComments = "Hinweise, Korrekturen  oder Ergänzungen sind innerhalb einer Woche nach Erhalt des Protokolls schriftlich beim Ersteller einzureichen." + Environment.NewLine + "Später eingereichte Informationen können nicht berücksichtigt werden. ";
                }
            }
        }

        #endregion

        #region private methods

        void OnSaveClicked()
        {
            // PopAsync receives true and the protocol, which hands the edited protocol back as the
            // pop parameter.
            App.NavigationManager.PopAsync(true, SelectedProtocol);
        }

        void OnContainerRemovedYesClicked()
        {
            // Yes and No behave as a pair where at most one is true. Pressing one clears the other
            // and flips itself, so pressing it a second time leaves both false.
            SelectedProtocol.IsContainerRemovedNo = false;
            SelectedProtocol.IsContainerRemovedYes = !SelectedProtocol.IsContainerRemovedYes;
        }

        void OnContainerRemovedNoClicked()
        {
            SelectedProtocol.IsContainerRemovedYes = false;
            SelectedProtocol.IsContainerRemovedNo = !SelectedProtocol.IsContainerRemovedNo;
        }

        #endregion
    }
}
