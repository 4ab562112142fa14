/*
 * Lets XAML tie a command to any event of a view by its name. OnAttachedTo finds the event by
 * reflection, wraps the private OnEvent in a delegate of that event's handler type and subscribes
 * it. OnDetachingFrom unsubscribes the same delegate. OnEvent converts the args when a Converter
 * is set, and it runs Command only if CanExecute allows it.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Input;
using Microsoft.Maui.Controls;

namespace ZalreTia.Forms.Behaviours
{
    /// <summary>
    /// Runs Command when the named event of the attached view fires. The event args, passed
    /// through Converter when one is set, are the command parameter.
    /// </summary>
    public class EventToCommandBehavior : BehaviorBase<View>
    {
        public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));
        public static readonly BindableProperty ConverterProperty = BindableProperty.Create(nameof(Converter), typeof(IValueConverter), typeof(EventToCommandBehavior));

        /// <summary>
        /// Kept so that detaching removes exactly the delegate that was added.
        /// </summary>
        private Delegate _eventHandler;
        private EventInfo _eventInfo;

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

        public IValueConverter Converter
        {
            get => (IValueConverter)GetValue(ConverterProperty);
            set => SetValue(ConverterProperty, value);
        }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            // EventName must be set before the behavior is attached. A name that the view's type
            // does not expose throws here.
            _eventInfo = bindable.GetType().GetRuntimeEvent(EventName) ?? throw new ArgumentException($"No event {EventName} on {bindable.GetType().Name}");
            var method = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent));
            // OnEvent takes (object, object), so it binds to handler types whose sender and args
            // are reference types, such as EventHandler<TextChangedEventArgs>.
            _eventHandler = method.CreateDelegate(_eventInfo.EventHandlerType, this);
            _eventInfo.AddEventHandler(bindable, _eventHandler);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            _eventInfo?.RemoveEventHandler(bindable, _eventHandler);
            _eventHandler = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnEvent(object sender, object eventArgs)
        {
            // The converter gets typeof(object) as its target type and no converter parameter.
            var parameter = Converter == null ? eventArgs : Converter.Convert(eventArgs, typeof(object), null, CultureInfo.CurrentCulture);
            if (Command != null && Command.CanExecute(parameter))
            {
                Command.Execute(parameter);
            }
        }
    }
}
