/*
 * Builds the app's shell and registers the five secondary pages as routes named after their
 * classes, so string navigation such as GoToAsync("SettingsPage") resolves to the right type.
 * StartPageUpdate copies a flow direction onto whichever page is current.
 */
using LookupsMobileAppV2.Views;

namespace LookupsMobileAppV2;

public partial class AppShell : Shell
{
    public AppShell()
    {
        InitializeComponent();

        Routing.RegisterRoute(nameof(ResultsPage), typeof(ResultsPage));
        Routing.RegisterRoute(nameof(SettingsPage), typeof(SettingsPage));
        Routing.RegisterRoute(nameof(FeedbackPage), typeof(FeedbackPage));
        Routing.RegisterRoute(nameof(NorviraPage), typeof(NorviraPage));
        Routing.RegisterRoute(nameof(MapPage), typeof(MapPage));
    }

    /// <summary>
    /// Gives the page now shown the flow direction of the start page.
    /// </summary>
    public static void StartPageUpdate(FlowDirection flowDirection)
    {
        // With no shell, or no page currently shown, nothing changes.
        if (Current?.CurrentPage is Page page)
        {
            page.FlowDirection = flowDirection;
        }
    }
}
