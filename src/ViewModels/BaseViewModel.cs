/*
 * Holds the page state shared by view models as toolkit-generated observable properties, and
 * decides whether a newer store release exists. RetrieveVersionStatus drives the version check:
 * CheckVersion compares the running version with the one saved under the StoreVersion preference,
 * using IsVersionOutdated. When that reports outdated, SendNewVersionNotice asks the user and, on
 * Update, GoToStore opens the platform's store page. The version members are static, so they share
 * no instance state.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;

namespace LookupsMobileAppV2.ViewModels
{
    public partial class BaseViewModel: ObservableObject
    {
        /// <summary>
        /// Page title
        /// </summary>
        [ObservableProperty]
        private string title;

        /// <summary>
        /// Busy indicator
        /// </summary>
        [ObservableProperty]
        private bool isBusy;

        /// <summary>
        /// Page identifier
        /// </summary>
        [ObservableProperty]
        private string ident;

        /// <summary>
        /// True if device is Windows, false otherwise
        /// </summary>
        [ObservableProperty]
        private bool isWindows = DeviceInfo.Platform == DevicePlatform.WinUI;

        /// <summary>
        /// Current device app version
        /// </summary>
        [ObservableProperty]
        private string appVersion = AppInfo.Version.ToString();

        public BaseViewModel() { }

        /// <summary>
        /// True if the app is outdated, false if up to date
        /// </summary>
        public static bool CheckVersion()
        {
            string currentVersion = AppInfo.Current.VersionString;

            // When nothing is saved under the key, the comparison is against "1.0.0", so any
            // running version of 1.0.0 or higher counts as current.
            string remoteVersion = Preferences.Get("StoreVersion", "1.0.0");

            return IsVersionOutdated(currentVersion, remoteVersion);
        }

        /// <summary>
        /// Send alert about new app version on the app store
        /// </summary>
        [RelayCommand]
        public static async Task SendNewVersionNotice()
        {
            string title = string.Empty;

            string ok = "Later";

            // DisplayAlert returns true for its accept button, which here is "Later", so a false
            // result from the Update button leads to the store.
            if (!await Shell.Current.DisplayAlert(title, "A new update for this app is available.", ok, "Update"))
            {
                await GoToStore();
            }
        }

        /// <summary>
        /// Check version status
        /// </summary>
        [RelayCommand]
        public static async Task RetrieveVersionStatus()
        {
            if (CheckVersion())
            {
                await SendNewVersionNotice();
            }
        }

        /// <summary>
        /// Go to store page for this app
        /// </summary>
        [RelayCommand]
        public static async Task GoToStore()
        {
            string link = string.Empty;

            // Only Android and iOS get an address; on any other platform the empty link is passed
            // on as it is.
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                link = $"https://play.google.com/store/apps/details?id={AppInfo.Current.PackageName}";
            }
            else if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                link = "https://apps.apple.com/us/app/norvira-lookups/idYOUR_APP_STORE_ID?mt=8";
            }

            await Browser.OpenAsync(link, BrowserLaunchMode.External);
        }

        /// <summary>
        /// Compares dot-separated parts position by position and returns at the first numeric
        /// difference, for example "1.2.3" against "1.3.0" ties at 1, then 2 &lt; 3 gives true.
        /// </summary>
        internal static bool IsVersionOutdated(string currentVersion, string remoteVersion)
        {
            string[] currentParts = currentVersion.Split('.');

            string[] remoteParts = remoteVersion.Split('.');

            // Parts beyond the shorter version are never compared, so "1.2" against "1.2.1" ties
            // throughout and returns false.
            for (int i = 0; i < Math.Min(currentParts.Length, remoteParts.Length); i++)
            {
                bool currentIsNumber = int.TryParse(currentParts[i], out int current);

                bool remoteIsNumber = int.TryParse(remoteParts[i], out int remote);

                // Two unparsable parts count as equal and the loop moves on; if only one parses,
                // the result is not outdated, so "1.beta" against "1.2" returns false.
                if (!currentIsNumber || !remoteIsNumber)
                {
                    if (currentIsNumber != remoteIsNumber)
                    {
                        return false;
                    }
                }
                else
                {
                    if (current < remote)
                    {
                        return true;
                    }

                    if (current > remote)
                    {
                        return false;
                    }
                }
            }

            return false;
        }
    }
}
