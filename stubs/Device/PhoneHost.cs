// Phone stand-in: the platform under the app's Application and Window. A minimal handler gives both a
// MauiContext (so Shell builds route pages through DI), and the window's alert manager shows the app's
// alerts and action sheets as lines and waits for the user's `answer`.
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Handlers;

namespace Device;

/// <summary>The smallest element handler: it only carries the MauiContext.</summary>
sealed class StandInHandler(IMauiContext context) : IWindowHandler
{
    public IElement? VirtualView { get; private set; }
    public IMauiContext? MauiContext { get; private set; } = context;
    public object PlatformView => this;
    IWindow IWindowHandler.VirtualView => (IWindow)VirtualView!;
    public void SetMauiContext(IMauiContext mauiContext) => MauiContext = mauiContext;
    public void SetVirtualView(IElement view) => VirtualView = view;
    public void UpdateValue(string property) { }
    public void Invoke(string command, object? args = null) { }
    public void DisconnectHandler() => VirtualView = null;
}

/// <summary>The app's services, plus the dialog delegates that MAUI's alert manager looks up by key.</summary>
sealed class WindowServices(IServiceProvider app, Alerts alerts) : IServiceProvider, IKeyedServiceProvider
{
    public object? GetService(Type serviceType) => app.GetService(serviceType);

    public object? GetKeyedService(Type serviceType, object? serviceKey) => serviceKey switch
    {
        "Microsoft.Maui.Controls.DisplayAlert" => (Func<Page, AlertArguments, Task<bool>>)alerts.ShowAlert,
        "Microsoft.Maui.Controls.DisplayActionSheet" => (Func<Page, ActionSheetArguments, Task<string>>)alerts.ShowActionSheet,
        _ => (app as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey),
    };

    public object GetRequiredKeyedService(Type serviceType, object? serviceKey) =>
        GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException($"No service {serviceType} keyed {serviceKey}");
}

/// <summary>Dialogs on screen, oldest first; `answer BUTTON` closes the oldest.</summary>
sealed class Alerts
{
    readonly List<(string Line, string[] Buttons, Action<string> Close)> open = [];

    public bool Showing => open.Count > 0;

    public IEnumerable<string> Lines => open.Select(a => a.Line);

    public Task<bool> ShowAlert(Page page, AlertArguments a)
    {
        var done = new TaskCompletionSource<bool>();
        string[] buttons = a.Accept is null ? [a.Cancel] : [a.Accept, a.Cancel];
        Show($"[alert] {a.Title} | {a.Message} | buttons: {string.Join(" / ", buttons)}", buttons,
            b => done.TrySetResult(a.Accept != null && string.Equals(b, a.Accept, StringComparison.OrdinalIgnoreCase)));
        return done.Task;
    }

    public Task<string> ShowActionSheet(Page page, ActionSheetArguments a)
    {
        var done = new TaskCompletionSource<string>();
        string[] buttons = [.. a.Buttons ?? [], .. new[] { a.Destruction, a.Cancel }.OfType<string>()];
        Show($"[sheet] {a.Title} | buttons: {string.Join(" / ", buttons)}", buttons, b => done.TrySetResult(b));
        return done.Task;
    }

    void Show(string line, string[] buttons, Action<string> close)
    {
        open.Add((line, buttons, close));
        Console.WriteLine(line);
    }

    public void Answer(string button)
    {
        if (open.Count == 0) { Console.WriteLine("[phone] no alert is showing"); return; }
        var (_, buttons, close) = open[0];
        var chosen = buttons.FirstOrDefault(b => string.Equals(b, button.Trim(), StringComparison.OrdinalIgnoreCase));
        if (chosen is null) { Console.WriteLine($"[phone] the alert has no button \"{button}\": {string.Join(" / ", buttons)}"); return; }
        open.RemoveAt(0);
        close(chosen);
    }
}

static class PhoneHost
{
    /// <summary>Starts the app as a phone does: its MauiApp, its Application, its window and shell.</summary>
    public static Window Start(PhoneLoop loop, Alerts alerts)
    {
        var mauiApp = LookupsMobileAppV2.MauiProgram.CreateMauiApp();
        var app = (Application)mauiApp.Services.GetRequiredService<IApplication>();
        if (Application.Current != app) Application.Current = app;
        app.Handler = new StandInHandler(new MauiContext(mauiApp.Services));

        // Pages can show alerts once they are "on the platform"; pages come and go, so mark each as it arrives.
        void Arrived(Element e)
        {
            if (e is Page page) page.IsPlatformEnabled = true;
            if (e is VisualElement v) Touch.Track(v);
        }
        app.DescendantAdded += (_, e) => Arrived(e.Element);

        // IApplication.CreateWindow calls App.CreateWindow(null) and adds the window to the application's windows.
        var window = (Window)((IApplication)app).CreateWindow(null!);
        window.Handler = new StandInHandler(new MauiContext(new WindowServices(mauiApp.Services, alerts)));

        var alertManager = typeof(Window).GetProperty("AlertManager", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(window)!;
        alertManager.GetType().GetMethod("Subscribe", Type.EmptyTypes)!.Invoke(alertManager, null);
        ((IWindow)window).Created();
        ((IWindow)window).Activated();
        Screen.CurrentPage(window);
        return window;
    }
}
