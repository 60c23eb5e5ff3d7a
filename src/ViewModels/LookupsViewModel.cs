/*
 * Drives the search page. It holds the search bar's text, the recent searches read from the
 * phone's preferences and the example lookups, and it turns a query into a Shell navigation to the
 * results page. The search button, an example card and a settings history entry all reach the
 * results through NavigateToResults, which saves the query to history before navigating. Other
 * commands open the settings, Norvira and map pages by route name. SettingsViewModel derives from
 * this class and shares its protected web service and history store.
 */
using System.Collections.ObjectModel;
using System.Web;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LookupsMobileAppV2.Models;
using LookupsMobileAppV2.Services;

namespace LookupsMobileAppV2.ViewModels
{
    public partial class LookupsViewModel : BaseViewModel
    {
        protected readonly WebService webService;

        protected readonly SearchHistoryService searchHistoryService = new SearchHistoryService();

        protected DisplayOrientation currentOrientation;

        public bool firstAccess = true;

        // Text in the search bar
        [ObservableProperty]
        private string searchText;

        // Recent searches, newest first
        [ObservableProperty]
        private ObservableCollection<SearchEntry> searchHistory = new();

        [ObservableProperty]
        private bool searchHistoryExists;

        [ObservableProperty]
        private int searchFrameRowSpan = 1;

        [ObservableProperty]
        private ObservableCollection<LookupExample> lookupExamples = new();

        // The map page needs a map app, which Windows does not offer
        [ObservableProperty]
        private bool showMapIcon = DeviceInfo.Platform != DevicePlatform.WinUI;

        /// <summary>
        /// This constructor builds its own WebService instead of taking the container's. Both
        /// instances send through the same static HttpClient.
        /// </summary>
        public LookupsViewModel() : this(new WebService()) { }

        public LookupsViewModel(WebService ws)
        {
            webService = ws;
            // History is loaded at construction, so the search bars can list it before any search
            // runs.
            RefreshSearchHistory();
        }

        /// <summary>
        /// Fills the examples shown on the first page, once.
        /// </summary>
        public void InitLookupExamples()
        {
            // The view model is a singleton that keeps this list, so without the check a second
            // call would add the eight examples again.
            if (LookupExamples.Count > 0)
                return;

            LookupExamples.Add(new LookupExample { LookupType = "Phone", LookupDescription = "Who is calling? Find the name and address behind a number.", Example = "(555) 201-3344", IconSourceLight = "phone_lookups_icon.png" });
            LookupExamples.Add(new LookupExample { LookupType = "Name", LookupDescription = "Find a person's phone, address and email.", Example = "Dana Whitfield", IconSourceLight = "name_lookups_icon.png" });
            LookupExamples.Add(new LookupExample { LookupType = "Address", LookupDescription = "Who lives at an address, and the property's details.", Example = "12 Elm St", IconSourceLight = "address_lookups_icon.png" });
            LookupExamples.Add(new LookupExample { LookupType = "Business", LookupDescription = "A company's phone, address and website.", Example = "Bluefin Analytics", IconSourceLight = "business_lookups_icon.png" });
            LookupExamples.Add(new LookupExample { LookupType = "Email", LookupDescription = "The person or business behind an email address.", Example = "dana.whitfield@example.com", IconSourceLight = "email_lookups_icon.png" });
            LookupExamples.Add(new LookupExample { LookupType = "IP Address", LookupDescription = "Where an IP address is and who owns it.", Example = "192.0.2.45", IconSourceLight = "ip_address_lookups_icon.png" });
            LookupExamples.Add(new LookupExample { LookupType = "Website", LookupDescription = "The owner of a website.", Example = "maplecraft.example", IconSourceLight = "website_lookups_icon.png" });
            LookupExamples.Add(new LookupExample { LookupType = "ZIP Code", LookupDescription = "The place a ZIP code covers.", Example = "62704", IconSourceLight = "zipcode_lookups_icon.png" });
        }

        /// <summary>
        /// Reloads the recent searches from the phone.
        /// </summary>
        public void RefreshSearchHistory()
        {
            // The collection is refilled in place, so bindings to the existing instance see the
            // change through its own notifications. SearchHistoryExists is then recomputed from
            // the new count.
            SearchHistory.Clear();

            foreach (SearchEntry entry in searchHistoryService.GetEntries())
            {
                SearchHistory.Add(entry);
            }

            SearchHistoryExists = SearchHistory.Count > 0;
        }

        /// <summary>
        /// Saves the store's app version for the version check, then tells the user when the app is out of date.
        /// </summary>
        public async Task UpdateAppSettings()
        {
            // GetStoreVersion yields null when the service can't be reached, so the previously
            // saved version is kept rather than cleared.
            string storeVersion = await webService.GetStoreVersion();

            if (!string.IsNullOrEmpty(storeVersion))
            {
                Preferences.Set("StoreVersion", storeVersion);
            }

            // The check runs even when no version was fetched, and it then compares against
            // whatever was saved before.
            await RetrieveVersionStatus();
        }

        /// <summary>
        /// Remembers the query and opens the results page for it; an empty query runs nothing.
        /// </summary>
        [RelayCommand]
        public async Task NavigateToResults(string query)
        {
            // Whitespace-only text counts as empty, so nothing is saved and no navigation happens.
            if (string.IsNullOrWhiteSpace(query))
                return;

            query = query.Trim();
            // The query is trimmed before saving, so " 62704 " and "62704" are one history entry.
            // AddEntry also ignores case, moving an older match to the front.
            searchHistoryService.AddEntry(query);
            RefreshSearchHistory();

            // Shell unescapes the query once and ResultsViewModel URL-decodes Val again, so it is encoded twice.
            await Shell.Current.GoToAsync($"ResultsPage?Val={Uri.EscapeDataString(HttpUtility.UrlEncode(query))}&Lat=&Lng=");
        }

        [RelayCommand]
        public async Task SearchButtonPressed()
        {
            // This takes the same path as a tapped example, so the search bar's text is trimmed
            // and remembered too.
            await NavigateToResults(SearchText);
        }

        [RelayCommand]
        public void ClearSearchText()
        {
            SearchText = string.Empty;
        }

        [RelayCommand]
        public async Task GoToLookups(LookupExample example)
        {
            // A null example does nothing.
            if (example is not null)
            {
                await NavigateToResults(example.Example);
            }
        }

        /// <summary>
        /// These commands are static because they need no view model state, only the routes
        /// registered in AppShell.
        /// </summary>
        [RelayCommand]
        public static async Task OpenSettings()
        {
            await Shell.Current.GoToAsync("SettingsPage");
        }

        [RelayCommand]
        public static async Task GoToNorviraPage()
        {
            await Shell.Current.GoToAsync("NorviraPage");
        }

        [RelayCommand]
        public static async Task GoToMapPage()
        {
            await Shell.Current.GoToAsync("MapPage");
        }
    }
}
