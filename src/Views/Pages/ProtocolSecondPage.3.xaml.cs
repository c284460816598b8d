using FFImageLoading;
using FFImageLoading.Forms;
using RackLog.Models;
using RackLog.Utility.Helpers;
using RackLog.ViewModels.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;
using RackLog.Services.Toast;
using Xamarin.Forms.Internals;
using Service = RackLog.Services.ServiceContainerManager.ServiceContainerManager;

namespace RackLog.Views.Pages;

public partial class ProtocolSecondPage : BaseContentPage
{
	/// <summary>
	/// Code-behind only loads the XAML; the heading, sub-point list and add command are bound
	/// through the page's BindingContext, not set here.
	/// </summary>
	public ProtocolSecondPage()
	{
		InitializeComponent();
	}
}
