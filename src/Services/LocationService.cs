namespace LookupsMobileAppV2.Services
{
    /// <summary>
    /// Asks once for permission to use the phone's location, so that location-based lookups can
    /// find the user.
    /// </summary>
    public class LocationService
    {
        public static LocationService Instance { get; } = new LocationService();

        public PermissionStatus Status { get; private set; } = PermissionStatus.Unknown;

        public async void Initialize()
        {
            try
            {
                Status = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
            }
            catch (Exception)
            {
                Status = PermissionStatus.Unknown;
            }
        }
    }
}
