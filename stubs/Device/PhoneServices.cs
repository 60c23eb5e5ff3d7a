// Phone stand-in: the device services that MAUI Essentials leave unimplemented on plain net10.0
// (preferences, network, app and device info, display, share, launcher, browser, clipboard, email,
// dialer, maps, location, main thread). What a phone does outside the app prints one line.
using System.Globalization;
using System.Reflection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using LookupsMobileAppV2.Services;

namespace Device;

static class PhoneServices
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    static Task<bool> Say(string line)
    {
        Console.WriteLine(line);
        return Task.FromResult(true);
    }

    static string? Setting(string name) => Environment.GetEnvironmentVariable(name) is { Length: > 0 } value ? value : null;

    /// <summary>Installs every stand-in through the Essentials type's internal SetDefault/SetCurrent.</summary>
    public static void Install(PhoneLoop loop)
    {
        var preferences = new MemoryPreferences();
        Set(typeof(Preferences), "SetDefault", preferences);
        Set(typeof(Connectivity), "SetCurrent", new PhoneConnectivity());
        Set(typeof(AppInfo), "SetCurrent", new PhoneAppInfo());
        Set(typeof(DeviceInfo), "SetCurrent", new PhoneDeviceInfo());
        Set(typeof(DeviceDisplay), "SetCurrent", new PhoneDisplay());
        Set(typeof(Share), "SetDefault", new PhoneShare());
        Set(typeof(Launcher), "SetDefault", new PhoneLauncher());
        Set(typeof(Browser), "SetDefault", new PhoneBrowser());
        Set(typeof(Clipboard), "SetDefault", new PhoneClipboard());
        Set(typeof(Email), "SetDefault", new PhoneEmail());
        Set(typeof(PhoneDialer), "SetDefault", new PhoneDialerStandIn());
        Set(typeof(Map), "SetDefault", new PhoneMap());
        Set(typeof(Geolocation), "SetDefault", new PhoneGeolocation());
        typeof(MainThread).GetMethod("SetCustomImplementation", BindingFlags.NonPublic | BindingFlags.Static)!
            .Invoke(null, [(Func<bool>)(() => !loop.IsDispatchRequired), (Action<Action>)loop.Enqueue]);
        // The service address is a setting of this machine, written where the app reads it.
        preferences.Set(WebService.ApiPreference, Setting("LOOKUPS_API") ?? "http://127.0.0.1:5080/", null);
    }

    static void Set(Type holder, string setter, object implementation) =>
        (holder.GetMethod(setter, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static)
            ?? throw new MissingMethodException(holder.Name, setter)).Invoke(null, [implementation]);

    /// <summary>
    /// Values live in a dictionary for this run only, so unlike Preferences on a phone, nothing set
    /// here survives a restart of the program.
    /// </summary>
    sealed class MemoryPreferences : IPreferences
    {
        readonly Dictionary<(string, string), object?> values = [];
        static (string, string) K(string key, string? share) => (share ?? "", key);
        public bool ContainsKey(string key, string? sharedName) => values.ContainsKey(K(key, sharedName));
        public void Remove(string key, string? sharedName) => values.Remove(K(key, sharedName));
        public void Clear(string? sharedName) { foreach (var k in values.Keys.Where(k => k.Item1 == (sharedName ?? "")).ToList()) values.Remove(k); }
        public void Set<T>(string key, T value, string? sharedName) => values[K(key, sharedName)] = value;
        public T Get<T>(string key, T defaultValue, string? sharedName)
        {
            if (!values.TryGetValue(K(key, sharedName), out var v) || v is null) return defaultValue;
            if (v is T t) return t;
            try { return (T)Convert.ChangeType(v, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T), Inv); }
            catch (Exception) { return defaultValue; }
        }
    }

    sealed class PhoneConnectivity : IConnectivity
    {
        /// <summary>
        /// LOOKUPS_OFFLINE is read on every access, so it can change mid-run. ConnectivityChanged
        /// is still never raised, since its add and remove do nothing, whereas the platform service
        /// notifies subscribers when the network changes.
        /// </summary>
        static bool Offline => Setting("LOOKUPS_OFFLINE") == "1";
        public IEnumerable<ConnectionProfile> ConnectionProfiles => Offline ? [] : [ConnectionProfile.WiFi];
        public NetworkAccess NetworkAccess => Offline ? NetworkAccess.None : NetworkAccess.Internet;
        public event EventHandler<ConnectivityChangedEventArgs>? ConnectivityChanged { add { } remove { } }
    }

    sealed class PhoneAppInfo : IAppInfo
    {
        public string PackageName => "com.norvira.lookups";
        public string Name => "Lookups";
        public string VersionString => Setting("LOOKUPS_APP_VERSION") ?? "1.0.0";
        public Version Version => Version.TryParse(VersionString, out var v) ? v : new Version(1, 0, 0);
        public string BuildString => "1";
        public AppTheme RequestedTheme => AppTheme.Light;
        public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
        public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
        public void ShowSettingsUI() => Say("[open] app settings");
    }

    sealed class PhoneDeviceInfo : IDeviceInfo
    {
        public string Model => "Stand-in phone";
        public string Manufacturer => "Stand-in";
        public string Name => "Phone";
        public string VersionString => "14";
        public Version Version => new(14, 0);
        public DevicePlatform Platform => DevicePlatform.Android;
        public DeviceIdiom Idiom => DeviceIdiom.Phone;
        public DeviceType DeviceType => DeviceType.Physical;
    }

    sealed class PhoneDisplay : IDeviceDisplay
    {
        public bool KeepScreenOn { get; set; }
        public DisplayInfo MainDisplayInfo => new(1080, 2340, 2.75, DisplayOrientation.Portrait, DisplayRotation.Rotation0, 60);
        public event EventHandler<DisplayInfoChangedEventArgs>? MainDisplayInfoChanged { add { } remove { } }
    }

    sealed class PhoneShare : IShare
    {
        public Task RequestAsync(ShareTextRequest r) => Say($"[share] {r.Title}: {string.Join("\n", new[] { r.Text, r.Uri }.Where(s => !string.IsNullOrEmpty(s)))}");
        public Task RequestAsync(ShareFileRequest r) => Say($"[share] {r.Title}: {r.File?.FullPath}");
        public Task RequestAsync(ShareMultipleFilesRequest r) => Say($"[share] {r.Title}: {string.Join(", ", r.Files?.Select(f => f.FullPath) ?? [])}");
    }

    sealed class PhoneLauncher : ILauncher
    {
        /// <summary>
        /// This answers true for any URI, where the platform service checks whether some installed
        /// app can handle it.
        /// </summary>
        public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);
        public Task<bool> OpenAsync(Uri uri) => Say($"[open] {uri.OriginalString}");
        public Task<bool> OpenAsync(OpenFileRequest request) => Say($"[open] {request.File?.FullPath}");
        public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);
    }

    sealed class PhoneBrowser : IBrowser
    {
        public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options) => Say($"[open] {uri.OriginalString}");
    }

    sealed class PhoneClipboard : IClipboard
    {
        string? text;
        public bool HasText => !string.IsNullOrEmpty(text);
        public Task SetTextAsync(string? value)
        {
            text = value;
            ClipboardContentChanged?.Invoke(this, EventArgs.Empty);
            return Say($"[clipboard] {value}");
        }
        public Task<string?> GetTextAsync() => Task.FromResult(text);
        public event EventHandler<EventArgs>? ClipboardContentChanged;
    }

    sealed class PhoneEmail : IEmail
    {
        public bool IsComposeSupported => true;
        public Task ComposeAsync(EmailMessage? m) => Say($"[email] {string.Join(", ", m?.To ?? [])} | {m?.Subject} | {m?.Body}");
    }

    sealed class PhoneDialerStandIn : IPhoneDialer
    {
        public bool IsSupported => true;
        public void Open(string number) => Say($"[dial] {number}");
    }

    sealed class PhoneMap : IMap
    {
        public Task OpenAsync(double latitude, double longitude, MapLaunchOptions options) => TryOpenAsync(latitude, longitude, options);
        public Task OpenAsync(Placemark placemark, MapLaunchOptions options) => TryOpenAsync(placemark, options);
        public Task<bool> TryOpenAsync(double latitude, double longitude, MapLaunchOptions options) =>
            Say(string.Format(Inv, "[map] {0},{1} {2}", latitude, longitude, options?.Name).TrimEnd());
        public Task<bool> TryOpenAsync(Placemark p, MapLaunchOptions options) =>
            Say($"[map] {string.Join(", ", new[] { p.Thoroughfare, p.Locality, p.AdminArea, p.PostalCode, p.CountryName }.Where(s => !string.IsNullOrEmpty(s)))} {options?.Name}".TrimEnd());
    }

    sealed class PhoneGeolocation : IGeolocation
    {
        /// <summary>
        /// The location comes only from LOOKUPS_LOCATION as "lat,lng" in invariant culture, e.g.
        /// "51.5,-0.12". Without it, or with any other shape, both getters give null and IsEnabled
        /// is false.
        /// </summary>
        static Location? Here()
        {
            var parts = (Setting("LOOKUPS_LOCATION") ?? "").Split(',');
            return parts.Length == 2 && double.TryParse(parts[0], NumberStyles.Float, Inv, out var lat) && double.TryParse(parts[1], NumberStyles.Float, Inv, out var lng)
                ? new Location(lat, lng) { Timestamp = DateTimeOffset.UtcNow } : null;
        }
        public Task<Location?> GetLastKnownLocationAsync() => Task.FromResult(Here());
        public Task<Location?> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken) => Task.FromResult(Here());
        public bool IsListeningForeground => false;
        public bool IsEnabled => Here() != null;
        /// <summary>
        /// Foreground listening never starts here and LocationChanged is never raised, whereas the
        /// platform service keeps sending updates while listening.
        /// </summary>
        public Task<bool> StartListeningForegroundAsync(GeolocationListeningRequest request) => Task.FromResult(false);
        public void StopListeningForeground() { }
        public event EventHandler<GeolocationLocationChangedEventArgs>? LocationChanged { add { } remove { } }
        public event EventHandler<GeolocationListeningFailedEventArgs>? ListeningFailed { add { } remove { } }
    }
}
