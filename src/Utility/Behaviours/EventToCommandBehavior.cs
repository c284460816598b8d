/*
 * Binds a command to any event of a view, chosen by name. On attach it looks up the event by
 * reflection and builds a delegate of that event's own handler type that points at OnEvent, then
 * subscribes it. On detach it unsubscribes that same delegate. EventName must therefore be set
 * before the behavior is attached.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace RackLog.Utility.Behaviours
{
    /// <summary>
    /// Runs Command whenever the attached view raises the event named by EventName.
    /// </summary>
    public class EventToCommandBehavior : BindableBehavior<View>
    {
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        /// <summary>
        /// Both fields are kept so that OnDetachingFrom removes exactly the delegate that
        /// OnAttachedTo added.
        /// </summary>
        EventInfo _eventInfo;
        Delegate _handler;

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);

            _eventInfo = bindable.GetType().GetRuntimeEvent(EventName);
            // CreateDelegate adapts OnEvent to the event's handler type, so events whose arguments
            // derive from EventArgs can share this one method.
            _handler = GetType().GetTypeInfo().GetDeclaredMethod(nameof(OnEvent))
                .CreateDelegate(_eventInfo.EventHandlerType, this);
            _eventInfo.AddEventHandler(bindable, _handler);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            _eventInfo.RemoveEventHandler(bindable, _handler);
            base.OnDetachingFrom(bindable);
        }

        void OnEvent(object sender, EventArgs e)
        {
            // The command always receives null as its parameter, and the event's sender and
            // arguments are not passed on.
            if (Command != null && Command.CanExecute(null))
                Command.Execute(null);
        }
    }
}
