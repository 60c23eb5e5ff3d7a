/*
 * Shows the device location as text through a MapViewModel. On first appearance (when firstAccess
 * is set) and on each Reset tap, the page clears IsMapError and awaits GetCurrentLocation. It then
 * writes the coordinates or a fallback message into locationLabel. Leaving the page calls
 * CancelRequest.
 */
using System.Globalization;
using LookupsMobileAppV2.ViewModels;

namespace LookupsMobileAppV2.Views;

/// <summary>
/// The map lookup page. No map control is served here, so it shows the current location as text.
/// </summary>
public partial class MapPage : ContentPage
{
    private readonly MapViewModel viewModel;

    public MapPage(MapViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
        viewModel = vm;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();

        if (viewModel.firstAccess)
        {
            await ShowCurrentLocation();
        }
    }

    protected override void OnDisappearing()
    {
        viewModel.CancelRequest();
        base.OnDisappearing();
    }

    private async void ResetButton_Clicked(object sender, EventArgs e)
    {
        await ShowCurrentLocation();
    }

    private async Task ShowCurrentLocation()
    {
        viewModel.IsMapError = false;
        await viewModel.GetCurrentLocation();

        if (viewModel.Loc is not null)
        {
            // The invariant culture keeps a dot as the decimal separator. F5 pads to five places,
            // so a latitude of 51.5 prints as "51.50000".
            locationLabel.Text = string.Create(CultureInfo.InvariantCulture, $"Your location: {viewModel.Loc.Latitude:F5}, {viewModel.Loc.Longitude:F5}");
            viewModel.GetCountryFromLatLng();
        }
        else
        {
            // If GetCurrentLocation set IsMapError, the label is left empty. Only a null location
            // without an error shows the fallback text.
            locationLabel.Text = viewModel.IsMapError ? "" : "Your current location is not available.";
        }
    }
}
