/*
 * Builds the details screen for one lookup record, with its share, web and map actions. The
 * record-taking constructor stores the record and search text, and decides from the record whether
 * the web-link button and the results description show. It then walks each item to choose its text
 * colour and to flag whether its MapInfo holds parseable coordinates. ShareDetails and
 * GoToWebPageOfLookup read RecordInfo, so they rely on that constructor having run. OpenMapApp
 * reparses the tapped item's own MapInfo instead of using the stored fields.
 */
using LookupsMobileAppV2.Models;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Globalization;
using LookupsMobileAppV2.Encryption;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using System.Linq;

namespace LookupsMobileAppV2.ViewModels
{
    public partial class DetailsViewModel : LookupsViewModel
    {
        // Record retrieved from search
        [ObservableProperty]
        private LookupsRecord recordInfo;

        // Results returned from search
        [ObservableProperty]
        private Item[] recordItems;

        // Check if there is a result that requires a web link
        [ObservableProperty]
        private bool lookupItemInWebpageVisible;

        // Determine if results description is visible
        [ObservableProperty]
        private bool viewResultsDescription;

        /// <summary>
        /// Both fields start at double.MinValue, which is outside the valid ranges; the constructor
        /// leaves the last item's coordinates in them.
        /// </summary>
        private readonly double latitude;

        private readonly double longitude;
        /// <summary>
        /// Sets only the coordinate fields; RecordInfo and RecordItems stay unset.
        /// </summary>
        public DetailsViewModel()
        {
            latitude = double.MinValue;

            longitude = double.MinValue;
        }

        public DetailsViewModel(LookupsRecord rec, string searchText)
        {
            SearchText = searchText;

            latitude = double.MinValue;

            longitude = double.MinValue;

            RecordInfo = rec;

            LookupItemInWebpageVisible = RecordInfo is not null && !string.IsNullOrEmpty(RecordInfo.URI);

            ViewResultsDescription = !string.IsNullOrEmpty(RecordInfo.Results) && !RecordInfo.Results.Contains("01");

            foreach (Item item in RecordInfo.Items)
            {
                // Colours are read by key from the first merged resource dictionary and cast, so
                // those keys must hold Color values.
                Color dataColor = (Color)Application.Current.Resources.MergedDictionaries.First()["DetailsText"];

                Color linkColor = (Color)Application.Current.Resources.MergedDictionaries.First()["LookupsPrimary"];

                // In the dark theme both colours are replaced, giving white data text and LinkDark
                // links.
                if (Application.Current.RequestedTheme == AppTheme.Dark)
                {
                    dataColor = (Color)Application.Current.Resources.MergedDictionaries.First()["White"];

                    linkColor = (Color)Application.Current.Resources.MergedDictionaries.First()["LinkDark"];
                }

                // Items that carry a URI get the link colour, all others the data colour.
                item.ItemColor = string.IsNullOrEmpty(item.URI) ? dataColor : linkColor;

                // Check if each record item has both latitude and longitude coordinates and set variables
                // used on map page.
                if (!string.IsNullOrEmpty(item.MapInfo))
                {
                    string mapInfo = item.MapInfo;

                    try
                    {
                        // MapInfo is split on colons with the latitude second and the longitude
                        // third, so "a:51.5:-0.12" gives 51.5 and -0.12. Fewer than three fields
                        // throws, and the catch turns that into no map link.
                        string[] mapVals = mapInfo.Split(':');

                        // This writes into the shared fields. TryParse sets a field to 0 when it
                        // fails.
                        item.CanLinkToMap = double.TryParse(mapVals[1], out latitude) && double.TryParse(mapVals[2], out longitude);
                    }
                    catch (Exception)
                    {
                        item.CanLinkToMap = false;
                    }
                }
            }

            // Assigned after the loop, so the items already carry their colours and map flags when
            // the change is raised.
            RecordItems = RecordInfo.Items;
        }

        /// <summary>
        /// Shares the details of the retrieved payload in SearchPage
        /// </summary>
        [RelayCommand]
        public async Task ShareDetails()
        {
            string text = "Shared by Norvira Lookups (https://www.norvira.com/v2/lookups)\r\n\r\n";

            text += $"* {RecordInfo.Category} *\r\n";

            foreach (Item item in RecordInfo.Items)
            {
                // A Seq that is not a whole number makes int.Parse throw, ending the share before
                // anything is sent.
                int seqNum = int.Parse(item.Seq);

                // Outside People and Company, the Seq 1 item is written as bare data, later items
                // as "Name: Data", and a Seq of 0 or below is left out. People and Company items
                // are always bare data.
                if (RecordInfo.Category != "People" && RecordInfo.Category != "Company")
                {
                    if (seqNum == 1)
                    {
                        text += $"{item.Data}\r\n";
                    }
                    else if (seqNum > 1)
                    {
                        text += $"{item.Name}: {item.Data}\r\n";
                    }
                }
                else
                {
                    text += $"{item.Data}\r\n";
                }
            }

            text += $"Provided by Norvira (https://www.norvira.com)";

            ShareTextRequest request = new ShareTextRequest
            {
                Title = "Norvira Lookups",

                Text = text,
            };

            await Share.RequestAsync(request);
        }

        /// <summary>
        /// Goes to Norvira web page of a retrieved lookup type
        /// </summary>
        [RelayCommand]
        public async Task GoToWebPageOfLookup()
        {
            string baseURI = RecordInfo.URI;
            // The auth2 value is the current UTC time, formatted with en-US rules and encrypted.
            // It begins with &, so it only forms a separate parameter when baseURI already has a
            // query string.
            string authUri = $"&auth2={Cryptography.EncryptString(DateTime.UtcNow.ToString(CultureInfo.CreateSpecificCulture("en-US")))}";

            string fullURI = $"{baseURI}{authUri}";

            // Only a malformed address is caught and reported; any other failure from Launcher
            // leaves the command.
            try
            {
                await Launcher.OpenAsync(fullURI);
            }
            catch (UriFormatException)
            {
                await Shell.Current.DisplayAlert("", "Failed to open URL. It may be misformatted. Try a different link on this page.", "Ok");
            }
        }

        /// <summary>
        /// Goes to Norvira web page of a lookup item
        /// </summary>
        /// <param name="url"></param>
        [RelayCommand]
        public static async Task LookupItemInWebpage(string url)
        {            
            // A null or empty url does nothing; otherwise the same time-based auth2 parameter is
            // appended.
            if (!string.IsNullOrEmpty(url))
            {
                string authUri = $"&auth2={Cryptography.EncryptString(DateTime.UtcNow.ToString(CultureInfo.CreateSpecificCulture("en-US")))}";

                await Launcher.OpenAsync(url + authUri);
            }      
        }

        [RelayCommand]
        public async Task OpenMapApp(object item)
        {
            // The parameter is cast before the try, so a value that is not an Item throws without
            // reaching the alert.
            Item record = (Item)item;

            string mapInfo = record.MapInfo;

            try
            {
                string[] coords = mapInfo.Split(':');

                // The checked coordinates are this item's own; a field that does not parse throws.
                double latitude = double.Parse(coords[1], CultureInfo.InvariantCulture);

                double longitude = double.Parse(coords[2], CultureInfo.InvariantCulture);

                // Out-of-range coordinates are turned into a FormatException, so they get the same
                // alert as unparsable input.
                if (latitude >= -90 && latitude <= 90 && longitude >= -180 && longitude <= 180)
                {
                    Microsoft.Maui.Devices.Sensors.Location location = new Microsoft.Maui.Devices.Sensors.Location(latitude, longitude);

                    // The item's Data becomes the place name that the map app shows.
                    MapLaunchOptions options = new MapLaunchOptions { Name = record.Data };

                    await Map.Default.OpenAsync(location, options);
                }
                else
                {
                    throw new FormatException();
                }                
            }
            catch (Exception)
            {
                await Shell.Current.DisplayAlert("", "Unable to open map at this time.", "Ok");
            }
        }
    }
}
