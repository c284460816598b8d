using System;
using RackLog.Constants;
using RackLog.Models;
using RackLog.Resx;
using RackLog.Services;
using RackLog.Services.ProtocolCommentsService;
using RackLog.Services.Protocols;
using RackLog.Utility;
using RackLog.Utility.DependencyUtils;
using RackLog.ViewModels.Pages;
using RackLog.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RackLog.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProtocolSecondPage : BaseContentPage
    {
        /// <summary>
        /// Restarted on every keystroke, so a search runs only after typing pauses for the full
        /// interval.
        /// </summary>
        private readonly IDispatcherTimer _debounceTimer;

        private string _preSearchText = string.Empty;

        public ProtocolSecondPage()
        {
            InitializeComponent();

            _debounceTimer = DependencyContainer.GetService<IDispatcherTimer>();
            _debounceTimer.Interval = new TimeSpan(0, 0, 2);
            _debounceTimer.Tick += OnTimerEnded;
            searchBar.Text = string.Empty;
        }

        private void OnSearchTextChanged(object? sender, EventArgs e)
        {
            // Stop before Start resets the countdown; without it a running timer would fire
            // mid-typing.
            _debounceTimer?.Stop();

            _debounceTimer?.Start();
        }

        private void OnTimerEnded(object? sender, EventArgs e)
        {
            // Searches need at least two characters, and an unchanged term is not reloaded.
            // Clearing or shortening below two characters leaves the last results shown.
            if (searchBar.Text?.Length >= 2 && !_preSearchText.Equals(searchBar.Text))
            {
                (Resources["this"] as ProtocolSecondViewModel)?.LoadCommentsCommand.Execute(searchBar.Text);

                _preSearchText = searchBar.Text;
            }
        }
    }
}
