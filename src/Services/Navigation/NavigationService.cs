/*
 * Wraps the app's navigation stack (App.Navigation) so that each push, pop or replace also
 * notifies the view models of the pages involved. The arriving page's BaseViewModel gets
 * NavigatedTo with a parameter, and the popped page's gets NavigatedFrom. The page left on top
 * after a pop gets PopTo with refresh and parameter. Replace and pop-to-page build on PushAsync
 * and PopAsync, so they reuse the same notifications.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using RackLog.Utility.Helpers;
using RackLog.ViewModels;
using Xamarin.Forms;

namespace RackLog.Services.Navigation
{
    public class NavigationService : INavigationService
    {
        /// <summary>
        /// Static, so it is shared by every instance; it is true only while PushAsync or
        /// PushAndRemoveCurrentAsync is running.
        /// </summary>
        private static bool _isNavigating;

        /// <summary>
        /// Pop page in navigation stack
        /// </summary>
        public async Task PopAsync(bool refresh = false, object parameter = null)
        {
            var poppedPage = await App.Navigation.PopAsync();
            
            // Notifications run only when the popped page has a binding context. The page now last
            // in NavigationStack, the one revealed, receives PopTo so it can refresh with the
            // parameter.
            if (poppedPage.BindingContext != null)
            {
                (poppedPage.BindingContext as BaseViewModel).NavigatedFrom();                
                // Counted after the pop, so an empty stack skips the PopTo call.
                var count = App.Navigation.Navigation.NavigationStack.Count;
                if(count > 0) {
                    (App.Navigation.Navigation.NavigationStack[count-1].BindingContext as BaseViewModel).PopTo(refresh, parameter);
                }
            }
        }

        /// <summary>
        /// Push a new page on navigation stack
        /// </summary>
        public async Task PushAsync(Page page, object parameter = null)
        {
            _isNavigating = true;
            await App.Navigation.PushAsync(page);

            // NavigatedTo runs only after the push has finished, so the view model starts once its
            // page is shown.
            if (page.BindingContext != null)
            {
                (page.BindingContext as BaseViewModel).NavigatedTo(parameter);
            }
            (App.Navigation as TransitionNavigationPage).TransitionType = TransitionType.Default;
            // The transition type has already been reset to Default above, so a special transition
            // applies only to the next push that sets it.
            _isNavigating = false;
        }

        /// <summary>
        /// Leaves the new page as the only page. For stack [A,B,C] it inserts P before A to get
        /// [P,A,B,C], and PopToRoot then leaves [P]. On an empty stack it pushes instead. Any
        /// exception ends the call without being rethrown.
        /// </summary>
        public async Task ClearNavigationAndInsertPage(Page page, object parameter = null)
        {
            try
            {
               
                if (App.Navigation.Navigation.NavigationStack.Count > 0)
                {
                    App.Navigation.Navigation.InsertPageBefore(page, App.Navigation.Navigation.NavigationStack[0]);
                    await App.Navigation.PopToRootAsync();

                    if (page.BindingContext != null)
                    {
                        (page.BindingContext as BaseViewModel).NavigatedTo(parameter);
                    }
                }
                else
                {
                    await this.PushAsync(page, parameter);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Replace current page on navigation stack by new page
        /// </summary>
        public async Task PushAndRemoveCurrentAsync(Page page, object parameter = null)
        {
            _isNavigating = true;
            // The new page goes under the current top, and PopAsync then removes the old top. For
            // [A,B] this gives [A,P,B] and then [A,P]. The new page receives PopTo(false) from
            // PopAsync before it receives NavigatedTo.
            App.Navigation.Navigation.InsertPageBefore(page, App.Navigation.Navigation.NavigationStack[App.Navigation.Navigation.NavigationStack.Count - 1]);
            await this.PopAsync(false, null);
            
            if (page.BindingContext != null)
            {
                (page.BindingContext as BaseViewModel).NavigatedTo(parameter);
            }
            _isNavigating = false;
        }

        /// <summary>
        /// Pop stack to a specifique page
        /// </summary>
        public async Task PopToPageAsync(Page page, bool refresh = false, object parameter = null)
        {
            try
            {
                // Matches by runtime type rather than by instance and takes the topmost match.
                var pageInStack = App.Navigation.Navigation.NavigationStack.Where(x => x.GetType() == page.GetType()).LastOrDefault();
                if (pageInStack != null)
                {
                    //Remove page between the page indicated and the last page
                    var indexOfPage = App.Navigation.Navigation.NavigationStack.IndexOf(pageInStack);
                    var count = App.Navigation.Navigation.NavigationStack.Count;
                    var pages = App.Navigation.Navigation.NavigationStack;
                    // Removes the pages between the match and the top, working downward. With
                    // [A,B,C,D] and target B (index 1, count 4), only C is removed. The pop that
                    // follows then drops D and notifies B.
                    for (int i = count - 2; i > indexOfPage; i--)
                    {
                        App.Navigation.Navigation.RemovePage(pages[i]);
                    }

                    //Pop to the page indicated, unless it is already on top
                    if (indexOfPage < count - 1)
                    {
                        await this.PopAsync(refresh, parameter);
                    }
                }
                else
                {
                    // If no page of that type is in the stack, the given instance is pushed.
                    await this.PushAsync(page, parameter);
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
            
        }
    }
}
