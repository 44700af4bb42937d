/*
 * Bridges a view event to a command. On attach, the event is found by name on the view's runtime
 * type, and a handler of that event's delegate type is built around OnEvent and subscribed;
 * detaching unsubscribes it. Each firing passes the event arguments to Command.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace brataVik.Behaviors
{
    /// <summary>
    /// Runs Command when the named event of the attached view fires, passing the event's
    /// arguments as the command parameter.
    /// </summary>
    public class EventToCommandBehavior : BindableBehavior<View>
    {
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior), null);

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior), null);

        /// <summary>
        /// Kept from OnAttachedTo so OnDetachingFrom removes the same delegate from the same event.
        /// </summary>
        private EventInfo _eventInfo;
        private Delegate _eventHandler;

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

        protected override void OnAttachedTo(View element)
        {
            base.OnAttachedTo(element);

            // Looking up the concrete type finds events of subclasses, such as Entry.TextChanged,
            // although the behavior targets View; an unknown name fails at attach time.
            _eventInfo = element.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"{nameof(EventToCommandBehavior)}: no event '{EventName}' on {element.GetType().Name}");
            // OnEvent takes (object, object), which fits every event handler type.
            _eventHandler = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent)).CreateDelegate(_eventInfo.EventHandlerType, this);
            _eventInfo.AddEventHandler(element, _eventHandler);
        }

        protected override void OnDetachingFrom(View view)
        {
            _eventInfo?.RemoveEventHandler(view, _eventHandler);
            _eventHandler = null;
            base.OnDetachingFrom(view);
        }

        /// <summary>
        /// A null Command, or one whose CanExecute rejects these arguments, ignores the event.
        /// </summary>
        private void OnEvent(object sender, object eventArgs)
        {
            if (Command != null && Command.CanExecute(eventArgs))
            {
                Command.Execute(eventArgs);
            }
        }
    }
}
