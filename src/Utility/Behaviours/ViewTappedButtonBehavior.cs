/*
 * Makes any view act as a button. Attaching adds one TapGestureRecognizer to the view, and
 * detaching removes it and its handler again. Each tap first awaits the animation chosen by
 * AnimationType on the attached view. Only after that animation ends does it check CanExecute and
 * run Command with CommandParameter.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace RackLog.Utility.Behaviours
{
    /// <summary>
    /// Makes any view act as a button: a tap plays the chosen animation, then runs Command with
    /// CommandParameter.
    /// </summary>
    public class ViewTappedButtonBehavior : BindableBehavior<View>
    {
        /// <summary>
        /// Fade is used when no animation type is set.
        /// </summary>
        public static readonly BindableProperty AnimationTypeProperty =
            BindableProperty.Create(nameof(AnimationType), typeof(AnimationType), typeof(ViewTappedButtonBehavior), AnimationType.Fade);

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(ViewTappedButtonBehavior));

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(ViewTappedButtonBehavior));

        public AnimationType AnimationType
        {
            get => (AnimationType)GetValue(AnimationTypeProperty);
            set => SetValue(AnimationTypeProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        /// <summary>
        /// One recognizer per behavior instance: the same object is added on attach and removed on
        /// detach.
        /// </summary>
        readonly TapGestureRecognizer _tapGesture = new TapGestureRecognizer();

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            _tapGesture.Tapped += OnTapped;
            bindable.GestureRecognizers.Add(_tapGesture);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            bindable.GestureRecognizers.Remove(_tapGesture);
            _tapGesture.Tapped -= OnTapped;
            base.OnDetachingFrom(bindable);
        }

        /// <summary>
        /// This is async void because it handles an event, and awaiting the animation delays the
        /// command until the visual feedback is done.
        /// </summary>
        async void OnTapped(object sender, EventArgs e)
        {
            await Animate(AssociatedObject);

            // CanExecute is checked after the animation, so it sees the command state at the end
            // of the tap rather than at its start.
            if (Command != null && Command.CanExecute(CommandParameter))
                Command.Execute(CommandParameter);
        }

        async Task Animate(View view)
        {
            // Every case returns the view to its resting state. A value that no case matches skips
            // the animation, and the command still runs.
            switch (AnimationType)
            {
                case AnimationType.Fade:
                    // Opacity dips to 0.3 and comes back, 200 ms in total.
                    await view.FadeTo(0.3, 100);
                    await view.FadeTo(1, 100);
                    break;
                case AnimationType.FlipHorizontal:
                    // The view turns half way around the Y axis and back, 300 ms in total;
                    // FlipVertical does the same around the X axis.
                    await view.RotateYTo(180, 150);
                    await view.RotateYTo(0, 150);
                    break;
                case AnimationType.FlipVertical:
                    await view.RotateXTo(180, 150);
                    await view.RotateXTo(0, 150);
                    break;
                case AnimationType.Rotate:
                    await view.RotateTo(360, 200);
                    // After RotateTo(360) the view looks as it did at the start, but Rotation is
                    // still 360. Resetting it to 0 lets the next tap spin a full turn instead of
                    // animating from 360 to 360.
                    view.Rotation = 0;
                    break;
                case AnimationType.Scale:
                    await view.ScaleTo(0.8, 100);
                    await view.ScaleTo(1, 100);
                    break;
                case AnimationType.Shake:
                    // The view shakes 10 left, 10 right, then back to 0, 150 ms in total.
                    await view.TranslateTo(-10, 0, 50);
                    await view.TranslateTo(10, 0, 50);
                    await view.TranslateTo(0, 0, 50);
                    break;
            }
        }
    }
}
