// Stand-in for MAUI's Android platform layer, written for this build: the handlers that tie the window
// and the pages to the "platform" (nothing is drawn), and the services that show their dialogs.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Handlers;

namespace ZalreTia.Host;

/// <summary>The handler of the application and the window: connects them to a MauiContext.</summary>
sealed class HostElementHandler() : ElementHandler<IElement, object>(new PropertyMapper<IElement, HostElementHandler>())
{
    protected override object CreatePlatformElement() => new();
}

/// <summary>The handler of a page; a NavigationPage's navigation requests end at once.</summary>
sealed class HostPageHandler() : ViewHandler<IView, object>(new PropertyMapper<IView, HostPageHandler>(), Commands)
{
    static readonly CommandMapper<IView, HostPageHandler> Commands = new()
    {
        ["RequestNavigation"] = (handler, view, arg) => ((IStackNavigation)view).NavigationFinished(((NavigationRequest)arg).NavigationStack),
    };

    protected override object CreatePlatformView() => new();

    /// <summary>Gives <paramref name="element"/> a handler of this kind with <paramref name="context"/>.</summary>
    public static void Attach(IElement element, IMauiContext context, Func<IElementHandler> create)
    {
        if (element.Handler != null)
            return;
        var handler = create();
        handler.SetMauiContext(context);
        handler.SetVirtualView(element);
    }
}

/// <summary>
/// The services of the window's MauiContext: the app's own, plus the platform's alert and action sheet,
/// which MAUI asks for by key.
/// </summary>
sealed class WindowServices(IServiceProvider app, Phone phone) : IServiceProvider, IKeyedServiceProvider
{
    public object GetService(Type serviceType) => app.GetService(serviceType);

    public object GetKeyedService(Type serviceType, object serviceKey) => serviceKey switch
    {
        "Microsoft.Maui.Controls.DisplayAlert" => (Func<Page, AlertArguments, Task<bool>>)phone.ShowAlert,
        "Microsoft.Maui.Controls.DisplayActionSheet" => (Func<Page, ActionSheetArguments, Task<string>>)phone.ShowActionSheet,
        _ => (app as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey),
    };

    public object GetRequiredKeyedService(Type serviceType, object serviceKey) =>
        GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException($"No service {serviceType} under {serviceKey}.");
}

/// <summary>Device.GetNamedSize: Android's sizes (sp) of the named font sizes.</summary>
sealed class FontNamedSizes : IFontNamedSizeService
{
    public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
    {
        NamedSize.Micro => 10,
        NamedSize.Small => 14,
        NamedSize.Medium => 17,
        NamedSize.Large => 22,
        NamedSize.Body => 16,
        NamedSize.Caption => 12,
        NamedSize.Header => 96,
        NamedSize.Subtitle => 16,
        NamedSize.Title => 24,
        _ => 14,
    };
}
