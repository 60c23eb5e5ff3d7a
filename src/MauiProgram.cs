/*
 * Builds the app's dependency container. There is one WebService, and one search page with its
 * view model, for the app's whole life. Every other page and view model registered here is created
 * anew each time it is resolved.
 */
using LookupsMobileAppV2.Services;
using LookupsMobileAppV2.ViewModels;
using LookupsMobileAppV2.Views;

namespace LookupsMobileAppV2;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder.UseMauiApp<App>();

        builder.Services.AddSingleton<WebService>();

        // The search page and its view model are singletons, so the search text and history
        // survive leaving the page and coming back.
        builder.Services.AddSingleton<LookupsViewModel>();
        builder.Services.AddSingleton<LookupsPage>();

        builder.Services.AddTransient<ResultsViewModel>();
        // ResultsPage has several one-argument constructors; the app's is the view model's
        builder.Services.AddTransient(services => new ResultsPage(services.GetRequiredService<ResultsViewModel>()));

        builder.Services.AddTransient<SettingsViewModel>();
        builder.Services.AddTransient<SettingsPage>();

        builder.Services.AddTransient<FeedbackViewModel>();
        builder.Services.AddTransient<FeedbackPage>();

        builder.Services.AddTransient<NorviraPage>();

        builder.Services.AddTransient<MapViewModel>();
        builder.Services.AddTransient<MapPage>();

        return builder.Build();
    }
}
