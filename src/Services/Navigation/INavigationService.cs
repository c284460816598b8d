/*
 * Declares asynchronous Xamarin.Forms page navigation; every call takes an optional parameter
 * object that defaults to null.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace RackLog.Services.Navigation
{
    public interface INavigationService
    {
        Task PushAsync(Page page, object parameter = null);

        /// <summary>
        /// Both pop calls also take a refresh flag, which is false unless the caller sets it.
        /// </summary>
        Task PopAsync(bool refresh = false, object parameter = null);

        Task ClearNavigationAndInsertPage(Page page, object parameter = null);

        Task PushAndRemoveCurrentAsync(Page page, object parameter = null);

        Task PopToPageAsync(Page page, bool refresh = false, object parameter = null);
    }
}
