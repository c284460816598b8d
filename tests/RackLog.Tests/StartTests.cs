/*
 * Checks that a plain start shows a single HomePage, bound to HomeViewModel, with the Stahl entry
 * visible.
 */
using RackLog.ViewModels;
using RackLog.Views.Pages;
using Xunit;

namespace RackLog.Tests
{
    public class StartTests : AppTest
    {
        [Fact]
        public void AppOpensOnHomePage()
        {
            Start();

            var page = Assert.Single(App.Navigation.Navigation.NavigationStack);
            Assert.IsType<HomePage>(page);
            Assert.IsType<HomeViewModel>(page.BindingContext);
            Assert.Contains("Stahl", Screen);
        }
    }
}
