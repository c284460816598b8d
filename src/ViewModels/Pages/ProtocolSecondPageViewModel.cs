using System.Diagnostics.CodeAnalysis;
using RackLog.Models;
using RackLog.Models.Common.MessageCatalog;
using RackLog.Models.Common.Navigation;
using RackLog.Navigation;
using RackLog.Navigation.Action;
using RackLog.Services.Messagedialog;
using RackLog.Services.ServiceContainerManager;
using RackLog.Services.Toast;
using RackLog.Utility.Extensions;
using RackLog.Utility.Helpers;
using RackLog.ViewModels.Common;
using RackLog.Views.Pages;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace RackLog.ViewModels.Pages;

/// <summary>
/// The suppression covers the whole class, so missing XML documentation on members added later
/// raises no SA1600 warning either.
/// </summary>
[SuppressMessage(
    "StyleCop.CSharp.DocumentationRules",
    "SA1600:ElementsMustBeDocumented",
    Justification = "Nothing to document.")]
public class ProtocolSecondPageViewModel : BaseViewModel
{

    /// <summary>
    /// Hook called when the page appears; keep the base call so shared BaseViewModel appearing
    /// logic still runs.
    /// </summary>
    public override void DoOnAppearing()
    {
        base.DoOnAppearing();
    }
}
