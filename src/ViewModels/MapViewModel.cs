/*
 * Holds the map page's bindable state: screen size, the device location and the error flags the
 * view reads. GetCurrentLocation fetches a medium-accuracy position with a ten-second timeout,
 * using a cancellation source that CancelRequest can trigger while the fetch runs. Its finally
 * block clears the busy flags and sets DoesCurrLocationExist whatever the outcome.
 * GetCountryFromLatLng and LookupLatLng both read Loc, so they depend on an earlier fetch having
 * set it.
 */
using System.Diagnostics.CodeAnalysis;
using LookupsMobileAppV2.Services;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Location = Microsoft.Maui.Devices.Sensors.Location;


namespace LookupsMobileAppV2.ViewModels;

public partial class MapViewModel : BaseViewModel
{
    // for location tracking
    private CancellationTokenSource _cancelTokenSource;
    private bool _isCheckingLocation;

    [ObservableProperty] public int height;
    [ObservableProperty] public int width;
    [ObservableProperty] public Location loc;
    [ObservableProperty] public bool doesCurrLocationExist;
    [ObservableProperty] public bool isMapError;
    [ObservableProperty] public string mapErrorText;
    [ObservableProperty] public bool displayMap;

    public bool firstAccess;


    // constructor
    public MapViewModel()
    {
        firstAccess = true;

        DisplayInfo displayInfo = DeviceDisplay.Current.MainDisplayInfo;
        // Setting the backing fields directly raises no change notifications, which is fine before
        // any binding exists. Width is fixed at 400, while height is the main display's height.
        width = 400;
        height = (int)displayInfo.Height;
    }

    /// <summary>
    /// Wraps IsWindows in a one-element list, rebuilt on each read.
    /// </summary>
    public List<bool> SingleBoolList => [IsWindows];

    // for getting the user's current location
    public async Task GetCurrentLocation()
    {
        try
        {
            IsBusy = true;
            _isCheckingLocation = true;

            // With no network the code throws on purpose, so the catch block turns the message
            // into MapErrorText.
            if (Connectivity.Current.NetworkAccess != NetworkAccess.None)
            {
                GeolocationRequest request = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(10));
                _cancelTokenSource = new CancellationTokenSource();

                // This can return null without throwing. Loc is then null and
                // DoesCurrLocationExist ends false, yet DisplayMap is still set and IsMapError is
                // not.
                Location? location = await Geolocation.Default.GetLocationAsync(request, _cancelTokenSource.Token);

                if (location != null)
                {
                    Console.WriteLine($"Latitude: {location.Latitude}, Longitude: {location.Longitude}, Altitude: {location.Altitude}");
                }

                Loc = location;
                DisplayMap = true;
            }
            else
            {
                throw new Exception("Please connect to the Internet to use the Map.");
            }
        }
        catch (Exception ex)
        {
            // Any failure lands here, including the cancellation that CancelRequest triggers.
            IsMapError = true;
            Loc = null;
            MapErrorText = ex.Message;
        }
        finally
        {
            DoesCurrLocationExist = Loc != null;
            _isCheckingLocation = false;
            // Cleared after the first attempt, whether or not it succeeded.
            firstAccess = false;
            IsBusy = false;
        }
    }

    public void CancelRequest()
    {
        // Only acts while a fetch is running, and never calls Cancel twice on the same source.
        if (_isCheckingLocation && _cancelTokenSource is not null)
        {
            if (!_cancelTokenSource.IsCancellationRequested)
            {
                _cancelTokenSource.Cancel();
            }
        }
    }

    // gets the country, which is used when clicking on locations on the map
    private readonly GeocodingService geocodingService = new GeocodingService();

    public async void GetCountryFromLatLng()
    {
        // A null country is stored as an empty string.
        string country = await geocodingService.GetCountryFromCoordinates(Loc.Latitude, Loc.Longitude) ?? "";

        Preferences.Set("country", country);
    }

    // functions called from buttons on the view, which lead to other pages for lookups
    [RelayCommand]
    public async Task LookupLatLng()
    {
        if (Loc != null)
        {
            // Invariant formatting keeps the decimal point as a dot in any culture, so 51.5 never
            // becomes "51,5". Val is left empty.
            await Shell.Current.GoToAsync(FormattableString.Invariant($"ResultsPage?Val=&Lat={Loc.Latitude}&Lng={Loc.Longitude}"), true);
        }
    }

    // for showing the usage alert
    [RelayCommand]
    public static async Task HelpAlert()
    {
        string message = "This page allows you to perform a Lookup on nearby addresses based on your current location. ";

        message += "For example, if you are currently located in a residental area, you can perform a lookup on " +
                   "the houses in your neighborhood. The map is zoomed in so that the top-down outlines of nearby " +
                   "buildings are visible.\n\n";

        message += "Tap on a nearby location, then tap Lookup Here to perform a Lookup on it. You can reset to your " +
                   "current location and original zoom level by tapping the adjacent arrow button.";

        await Shell.Current.DisplayAlert("Map Lookup Page Help", message, "Ok");
    }
}
