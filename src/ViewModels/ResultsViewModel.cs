/*
 * Drives the results screen of a lookup: Shell navigation passes Val, Lat and Lng, which
 * ApplyQueryAttributes decodes and uses to pick between showing the search bar and showing
 * coordinates. GetLookupsResults then sends them with an encrypted timestamp to the web service
 * and, on success, keys the returned records by category in CategoryRecords. That dictionary feeds
 * the flat Records list, the GroupedRecords used for sharing, and the record handed to the details
 * page. The firstAccess flag limits fetching to the first call, so coming back from the details
 * page reuses what is stored.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LookupsMobileAppV2.Models;
using LookupsMobileAppV2.Services;
using LookupsMobileAppV2.Encryption;
using System.Collections.ObjectModel;
using System.Globalization;
using Microsoft.Maui;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Storage;
using LookupsMobileAppV2.Views;
using System.Web;

namespace LookupsMobileAppV2.ViewModels
{
    [QueryProperty(nameof(Val), nameof(Val))]
    [QueryProperty(nameof(Lat), nameof(Lat))]
    [QueryProperty(nameof(Lng), nameof(Lng))]
    public partial class ResultsViewModel : LookupsViewModel, IQueryAttributable
    {
        [ObservableProperty]
        LookupsResponse lookupsResp;

        [ObservableProperty]
        bool responseIsGood;

        [ObservableProperty]
        bool responseIsBad;

        [ObservableProperty]
        string errorMsg;

        [ObservableProperty]
        ObservableCollection<RecordGroup> groupedRecords = new();

        [ObservableProperty]
        ObservableCollection<LookupsRecord> records = new();

        [ObservableProperty]
        bool shareIsVisible;
  
        [ObservableProperty]
        public string val;

        [ObservableProperty]
        public string lat;

        [ObservableProperty]
        public string lng;

        [ObservableProperty]
        public bool searchBarVisible;

        [ObservableProperty]
        public bool latLngVisible;

        [ObservableProperty]
        public bool productFrameVisible;

        // category --> record (used as a source of truth for holding card data, should this view remain in memory throughout the lifecycle of the app)
        [ObservableProperty]
        public Dictionary<string, LookupsRecord> categoryRecords = new Dictionary<string, LookupsRecord>();

        // maps category to product image filename
        readonly Dictionary<string, string> catToImageSource = new Dictionary<string, string>()
        {
            { "Phone", "phone_lookups_icon.png" },
            { "Resident", "name_lookups_icon.png" },
            { "Address", "address_lookups_icon.png" },
            { "Property", "address_lookups_icon.png" },
            { "Company", "business_lookups_icon.png" },
            { "People", "name_lookups_icon.png" },
            { "Email", "email_lookups_icon.png" },
            { "IP", "ip_address_lookups_icon.png" },
            { "Website", "website_lookups_icon.png" },
            { "Address Search", "address_lookups_icon.png" },
            { "ZIPCode", "zipcode_lookups_icon.png" },
            { "Default", "default_icon.png" }
        };

        public ResultsViewModel(WebService ws) : base(ws)
        {
            // Cleared after the first fetch in GetLookupsResults, so later appearances of the page
            // do not call the service again.
            this.firstAccess = true;

            // The starting orientation is stored so OnScreenMetricsChanged reacts only to a real
            // change, not to every display metric update.
            this.currentOrientation = DeviceDisplay.Current.MainDisplayInfo.Orientation;
            DeviceDisplay.MainDisplayInfoChanged += OnScreenMetricsChanged;
        }

        public async void OnScreenMetricsChanged(Object? sender, DisplayInfoChangedEventArgs e)
        {
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                // Only iOS is handled; on other platforms display changes are ignored entirely.
                var currOrientation = e.DisplayInfo.Orientation;

                if (currOrientation != this.currentOrientation)
                {
                    this.currentOrientation = currOrientation;

                    if (this.ResponseIsGood)
                    {
                        // The same collection instance is put back after the pause, so the records
                        // are unchanged and only the list is forced to lay itself out again for
                        // the new orientation.
                        var recordsTemp = this.Records;

                        // kick records out of screen, then reinsert them back in
                        this.Records = null;
                        this.IsBusy = true;
                        // While Records is null the busy indicator shows for 750 ms before the
                        // list is restored.
                        await Task.Delay(750);
                        this.IsBusy = false;
                        this.Records = recordsTemp;
                    }
                }
            }
        }

        public void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            var val = query[nameof(Val)].ToString();
            var lat = query[nameof(Lat)].ToString();
            var lng = query[nameof(Lng)].ToString();

            // Values arrive URL-encoded from the navigation query and are decoded before use, e.g.
            // "New%20York" becomes "New York".
            Val = HttpUtility.UrlDecode(val);
            Lat = HttpUtility.UrlDecode(lat);
            Lng = HttpUtility.UrlDecode(lng);

            // The search bar shows when either coordinate is missing; e.g. Lat "" and Lng "-73.9"
            // gives SearchBarVisible true and LatLngVisible false.
            SearchBarVisible = String.IsNullOrEmpty(Lat) || String.IsNullOrEmpty(Lng);
            LatLngVisible = !SearchBarVisible;
        }

        [RelayCommand]
        public async Task GoToDetailsPage(string category)
        {
            // The category must be a key of CategoryRecords, otherwise the dictionary indexer
            // throws KeyNotFoundException.
            await Shell.Current.Navigation.PushAsync(new DetailsPage(new DetailsViewModel(this.CategoryRecords[category], this.SearchText!)));
        }

        [RelayCommand]
        public async Task ShareLookupsResults()
        {
            if (this.GroupedRecords.Count > 0)
            {
                string shareText = "Shared by Norvira Lookups (https://www.norvira.com/v2/lookups)\r\n\r\n";

                foreach (var lookupsRecordGroup in this.GroupedRecords)
                {
                    // Despite its name, this flag records whether the group's category header has
                    // been written, so the header appears once, above the group's first record.
                    bool isFirstRecord = false;

                    foreach (var lookupsRecord in lookupsRecordGroup)
                    {
                        if (!isFirstRecord)
                        {
                            shareText = $"{shareText}* {lookupsRecord.Category} *\r\n";
                            isFirstRecord = true;
                        }

                        foreach (var item in lookupsRecord.Items)
                        {
                            // Only items marked 'Y' for the card are shared.
                            if (item.InCard == 'Y')
                            {
                                // Seq must parse as an integer or Int32.Parse throws; items with
                                // Seq 0 or below are skipped.
                                var seq = Int32.Parse(item.Seq);

                                if (seq == 1)
                                {
                                    // Seq 1 is written bare and later ones with their name, e.g.
                                    // Seq "1", Data "555-0100" gives "555-0100", while Seq "2",
                                    // Name "City", Data "Austin" gives "City: Austin".
                                    shareText = $"{shareText}{item.Data}\r\n";
                                }
                                else if (seq > 1)
                                {
                                    shareText = $"{shareText}{item.Name}: {item.Data}\r\n";
                                }
                            }
                        }
                    }

                    // A blank line separates each category group in the shared text.
                    shareText = $"{shareText}\r\n";
                }

                shareText = $"{shareText}Provided by Norvira (https://www.norvira.com)";

                await Share.RequestAsync(new ShareTextRequest
                {
                    Title = "Norvira Lookups",
                    Text = shareText,
                });
            }            
        }

        [RelayCommand]
        public static async Task GoToProductWebPage(string prodUrl)
        {
            // An empty or null URL is ignored instead of being passed to the launcher.
            if (!String.IsNullOrEmpty(prodUrl))
            {
                await Launcher.OpenAsync(prodUrl);
            }
        }

        [RelayCommand]
        public static void ToggleCardVisibility(object obj)
        {
            // The parameter must be a LookupsRecord or the cast throws InvalidCastException.
            var cardView = (LookupsRecord)obj;
            cardView.CardIsVisible = !cardView.CardIsVisible;
        }

        [RelayCommand]
        public async Task GetLookupsResults()
        {
            // happens when ResultsPage first appears, as opposed to navigating back from DetailsPage to ResultsPage
            // overkill to prevent unnecessary fetch, but just in case
            if (firstAccess)
            {
                // on default, this.Val should never be a null reference since our API requires it to not be null
                SearchText = this.Val;
                IsBusy = true;

                string countryIso = Preferences.Get("country", ""); // device-level country setting

                // The current UTC time, formatted with a fixed en-US culture so the text is the
                // same whatever the device locale, is encrypted and sent as the auth token.
                string authToken = Cryptography.EncryptString(DateTime.UtcNow
                                                     .ToString(CultureInfo.CreateSpecificCulture("en-US")));

                // Reset before the call so ResponseIsBad, derived from it at the end, reflects
                // this request only.
                this.ResponseIsGood = false;

                this.LookupsResp = await webService.GetLookupInfo(authToken, this.SearchText, this.Lat, this.Lng, countryIso);

                // successful API call
                if (this.LookupsResp.TransmissionResults.Contains("MS10"))
                {
                    this.CategoryRecords = new Dictionary<string, LookupsRecord>();

                    // every record in this.LookupsResp.Records is added to this.CategoryRecords to serve as a single source of truth
                    foreach (var rec in this.LookupsResp.Records)
                    {
                        if (!this.CategoryRecords.ContainsKey(rec.Category))
                        {
                            this.CategoryRecords.Add(rec.Category, rec);
                        }

                        var recProdImgFilename = "";

                        if (this.catToImageSource.ContainsKey(rec.Category))
                        {
                            recProdImgFilename = this.catToImageSource[rec.Category];
                        }
                        else
                        {
                            // Categories missing from the image map fall back to the "Default"
                            // entry.
                            recProdImgFilename = this.catToImageSource["Default"];
                        }

                        rec.ProductImage = recProdImgFilename;
                        this.CategoryRecords[rec.Category] = rec;
                    }

                    ObservableCollection<LookupsRecord> tempRecords = new ObservableCollection<LookupsRecord>();

                    foreach (var k in this.CategoryRecords.Keys)
                    {
                        var cv = this.CategoryRecords[k];
                        tempRecords.Add(cv);
                        // GroupedRecords is appended to and not cleared, which relies on the
                        // firstAccess guard so it is filled only once; each group holds the single
                        // record kept for its category.
                        this.GroupedRecords.Add(new RecordGroup(k, [cv]));
                        // Set inside the loop, so sharing becomes visible only when at least one
                        // category was returned.
                        this.ShareIsVisible = true;
                    }

                    // Records is built aside and assigned once, so the bound list changes in a
                    // single update rather than per item.
                    this.Records = tempRecords;

                    this.ResponseIsGood = true;
                    this.ProductFrameVisible = true;
                }
                // unsuccessful API call
                else
                {
                    // On failure the service's transmission reference is shown as the error
                    // message and no record collections are touched.
                    this.ErrorMsg = this.LookupsResp.TransmissionReference;
                }

                this.ResponseIsBad = !this.ResponseIsGood;
                IsBusy = false;
                firstAccess = false;
            }
        }
    }
}
