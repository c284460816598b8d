/*
 * Marks the help tab as selected; on navigation it does nothing beyond the base hook.
 */
namespace RackLog.ViewModels
{
	public class HelpViewModel : BaseViewModel
	{
		public HelpViewModel()
		{
			IsHelpSelected = true;
		}

        public override void NavigatedTo(object parameter = null)
        {
            base.NavigatedTo(parameter);
        }
    }
}
