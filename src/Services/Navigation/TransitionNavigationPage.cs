/*
 * A NavigationPage subclass that adds a bindable TransitionType property, which defaults to
 * SlideFromLeft with one-way binding. NavigationService sets it back to Default after every push.
 */
using Xamarin.Forms;

namespace RackLog.Services.Navigation
{
    public class TransitionNavigationPage : NavigationPage
    {
        public static readonly BindableProperty TransitionTypeProperty =
            BindableProperty.Create(nameof(TransitionType), typeof(TransitionType), typeof(TransitionNavigationPage),
                TransitionType.SlideFromLeft, BindingMode.OneWay);

        public TransitionType TransitionType
        {
            get { return (TransitionType)GetValue(TransitionTypeProperty);  }
            set { SetValue(TransitionTypeProperty, value);  }
        }

        public TransitionNavigationPage() : base()
        {

        }

        /// <summary>
        /// Uses the given page as the root of the stack.
        /// </summary>
        public TransitionNavigationPage(Page root) : base(root)
        {

        }
    }
}
