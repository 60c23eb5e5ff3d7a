/*
 * Builds the page's XAML content, then sets a new NorviraViewModel as its binding context so XAML
 * bindings resolve against it.
 */
using LookupsMobileAppV2.ViewModels;

namespace LookupsMobileAppV2.Views;

public partial class NorviraPage : ContentPage
{
    public bool pageHasLoaded = false;
    private NorviraViewModel viewModel;

    public NorviraPage()
    {
        InitializeComponent();

        // Each page instance gets its own view model.
        viewModel = new NorviraViewModel();
        BindingContext = viewModel;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
    }
}
