// Stand-in for CommunityToolkit.Maui's EventToCommandBehavior (package CommunityToolkit.Maui), written for this build.
using System.Reflection;
using System.Windows.Input;

namespace CommunityToolkit.Maui.Behaviors;

/// <summary>
/// Runs <see cref="Command"/> when the attached element raises the event named by <see cref="EventName"/>.
/// The parameter is <see cref="CommandParameter"/> when set, otherwise the event's arguments.
/// The behavior takes the element's BindingContext, so Command can be bound to the page's view model.
/// </summary>
public class EventToCommandBehavior : Behavior<VisualElement>
{
    public static readonly BindableProperty EventNameProperty = BindableProperty.Create(
        nameof(EventName), typeof(string), typeof(EventToCommandBehavior),
        propertyChanged: (b, o, n) => ((EventToCommandBehavior)b).Rehook());

    public static readonly BindableProperty CommandProperty = BindableProperty.Create(
        nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

    public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(
        nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));

    private static readonly MethodInfo RaisedMethod =
        typeof(EventToCommandBehavior).GetMethod(nameof(OnEventRaised), BindingFlags.Instance | BindingFlags.NonPublic);

    private VisualElement _element;
    private EventInfo _event;
    private Delegate _handler;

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

    public object CommandParameter
    {
        get => GetValue(CommandParameterProperty);
        set => SetValue(CommandParameterProperty, value);
    }

    protected override void OnAttachedTo(VisualElement bindable)
    {
        base.OnAttachedTo(bindable);
        _element = bindable;
        BindingContext = bindable.BindingContext;
        bindable.BindingContextChanged += OnElementBindingContextChanged;
        Hook();
    }

    protected override void OnDetachingFrom(VisualElement bindable)
    {
        Unhook();
        bindable.BindingContextChanged -= OnElementBindingContextChanged;
        _element = null;
        base.OnDetachingFrom(bindable);
    }

    private void OnElementBindingContextChanged(object sender, EventArgs e) => BindingContext = _element?.BindingContext;

    private void Rehook()
    {
        Unhook();
        Hook();
    }

    private void Hook()
    {
        if (_element == null || string.IsNullOrWhiteSpace(EventName))
            return;

        _event = _element.GetType().GetRuntimeEvent(EventName)
            ?? throw new ArgumentException($"{nameof(EventToCommandBehavior)}: {_element.GetType().Name} has no event '{EventName}'.");
        // (object, object) binds to any event delegate whose arguments are reference types.
        _handler = RaisedMethod.CreateDelegate(_event.EventHandlerType, this);
        _event.AddEventHandler(_element, _handler);
    }

    private void Unhook()
    {
        if (_event != null && _handler != null && _element != null)
            _event.RemoveEventHandler(_element, _handler);
        _event = null;
        _handler = null;
    }

    private void OnEventRaised(object sender, object eventArgs)
    {
        var command = Command;
        if (command == null)
            return;

        // This stub has no EventArgsConverter property, so when CommandParameter is null the raw
        // event arguments go straight to the command; the toolkit's behavior can first convert
        // them through its EventArgsConverter.
        var parameter = CommandParameter ?? eventArgs;
        if (command.CanExecute(parameter))
            command.Execute(parameter);
    }
}
