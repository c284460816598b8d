/*
 * Exposes a fixed web address for binding, set once in the constructor; navigation adds nothing
 * beyond the base class.
 */
namespace RackLog.ViewModels
{
    public class RackLogWebViewModel : BaseViewModel
    {
        public string RackLogWebLink { get; set; }
        public RackLogWebViewModel()
        {
            RackLogWebLink = "https://tracking-portal.example/";
        }

        public override void NavigatedTo(object parameter = null)
        {
            base.NavigatedTo(parameter);
        }
    }
}
