/*
 * These tests drive the app's results page through PhoneRun, which plays scripted steps such as
 * typing into the search bar, tapping by text or name, picking list rows, answering alerts and
 * going back, and returns the text it logged. A "screen" step dumps the current page as labelled
 * lines, so tests split the output on the page heading to check each snapshot. Other lines in the
 * output, such as "[share]", "[open]", "[alert]" and "[clipboard]", record what a step handed to
 * the platform.
 */
using LookupsMobileAppV2.Models;
using LookupsMobileAppV2.Views;

namespace LookupsMobileAppV2.Tests;

public class ResultsPageTests
{
    [Fact]
    public void ATextLookupShowsACardPerCategoryAndAFailedOneTheServicesMessage()
    {
        // A name search is dumped first; then a second search for a term that matches nothing must
        // leave the page with only the error label.
        string output = PhoneRun.Run("type searchBar Dana Whitfield", "screen", "back", "type searchBar zzzqqq", "screen");

        Assert.Contains("Label: Phone Lookup\nLabel#ShowHideLabel: <icon:f0d7>\nLabel: (555) 201-3344\nLabel: Name\nLabel: Dana Whitfield", output);
        Assert.Contains("Label: View Phone Details <icon:f0da>\nImage: phone_lookups_icon.png\nLabel: Powered By\nLabel: Norvira Phone Lookups", output);
        Assert.Contains("Label: Resident Lookup", output);
        Assert.DoesNotContain("Example Wireless", output);
        Assert.Contains("Label#errorMessage: No results found for 'zzzqqq'.", output);
    }

    [Fact]
    public void ALocationLookupShowsTheNearbyRecordsWithoutTheSearchBar()
    {
        // The location comes from LOOKUPS_LOCATION for this run, and even inside InGerman the
        // coordinates are expected with dots and a comma between them.
        string output = PhoneRun.InGerman(() => PhoneRun.RunWith(new() { ["LOOKUPS_LOCATION"] = "39.78,-89.65" }, "tap <icon:f5a0>", "tap Lookup Here", "screen"));

        // Slicing from the results heading drops the earlier screens, so StartsWith can check that
        // the share button and the first card follow the location label directly, with no search
        // bar line between them.
        string results = output[output.IndexOf("== Lookups Results ==")..];
        Assert.StartsWith("== Lookups Results ==\nLabel: Results near: 39.78, -89.65\nButton: Share Results\nLabel: Phone Lookup", results);
        Assert.Contains("Marcus Lee", results);
    }

    [Fact]
    public void ACardsItemsHideAndShow()
    {
        string output = PhoneRun.Run("type searchBar 62704", "tap ShowHideLabel", "screen", "tap ShowHideLabel", "screen");

        // screens[0] is the text before the first dump, so screens[1] is after one tap and
        // screens[2] is after the second.
        string[] screens = output.Split("== Lookups Results ==");
        // After one tap the glyph changes and the details link follows it directly, so the card's
        // items are hidden.
        Assert.Contains("Label#ShowHideLabel: <icon:f0da>\nLabel: View Phone Details", screens[1]);
        Assert.Contains("Label#ShowHideLabel: <icon:f0d7>\nLabel: (555) 201-3344", screens[2]);
    }

    [Fact]
    public void SharingSendsTheCardsItemsAsText()
    {
        string output = PhoneRun.Run("type searchBar Dana Whitfield", "tap Share Results");

        // Each card is shared under its category wrapped in asterisks, then its items, then a
        // blank line.
        Assert.Contains("[share] Norvira Lookups: Shared by Norvira Lookups (https://www.norvira.com/v2/lookups)\n\n"
            + "* Phone *\n(555) 201-3344\nName: Dana Whitfield\nAddress: 12 Elm St, Springfield, IL 62704\n\n"
            + "* Resident *\nDana Whitfield\nPhone: (555) 201-3344\n\n", output);
        Assert.Contains("Provided by Norvira (https://www.norvira.com)", output);
        // The word appears nowhere in the output, so the shared text leaves out any item with that
        // label.
        Assert.DoesNotContain("Carrier", output);
    }

    [Fact]
    public void TheProductLinkOpensItsWebPage()
    {
        Assert.Contains("[open] https://norvira.example/products/phone", PhoneRun.Run("type searchBar 62704", "tap Norvira Phone Lookups"));
    }

    [Fact]
    public void ACardOpensItsDetails()
    {
        string output = PhoneRun.Run("type searchBar 62704", "tap View ZIPCode Details", "screen");

        Assert.Contains("== Additional Info ==", output);
        Assert.Contains("  - Label: City\n    Label: Springfield, IL", output);
    }

    [Fact]
    public void TheResultsSearchBarSearchesAgainWithItsHistory()
    {
        // Tapping the results search bar lists the earlier search as the only history row, and
        // typing a new query there runs a new lookup.
        string output = PhoneRun.Run("type searchBar 62704", "tap searchBar", "screen", "type searchBar 192.0.2.45", "screen");

        Assert.Contains("CollectionView#searchHistoryList: 1 items\n  - Label: <icon:f1da>\n    Label: 62704", output);
        Assert.Contains("Label: Results for: 192.0.2.45", output);
        Assert.Contains("Label: IP Address Lookup", output);
    }

    [Fact]
    public void TheItemTableShowsAddsToTheCardOnceAndMarksFavourites()
    {
        // The page is pushed straight onto the navigation stack with no search, so its first dump
        // must be only the empty-list label. The static FilteredTable is filled after that dump,
        // and the later steps pick rows from it.
        string output = PhoneRun.OnPhone([], phone =>
        {
            var page = new ResultsPage();
            phone.Window.Page.Navigation.PushAsync(page);
            phone.Do("screen");
            ResultsPage.FilteredTable.Add(new Item { Name = "Lung", Data = "Breathes", Picture = "lung.png" });
            ResultsPage.FilteredTable.Add(new Item { Name = "Heart", Data = "Pumps", Picture = "heart.png" });
            // Picking row 1 opens Heart. The first card tap adds it to the post card, the second
            // raises the already-flagged alert, and the toggle raises the favourites alert.
            foreach (string action in new[] { "pick collectionView 1", "screen", "tap CardButton", "screen", "tap CardButton", "answer Okay", "tap ToggleButton", "answer Okay", "tap Back", "screen" })
                phone.Do(action);
            // The variable is process-wide, so it is cleared again right after the card tap on
            // Lung to keep the later steps online.
            Environment.SetEnvironmentVariable("LOOKUPS_OFFLINE", "1");
            phone.Do("pick collectionView 0");
            phone.Do("tap CardButton");
            phone.Do("answer Okay");
            phone.Do("tap Back");
            Environment.SetEnvironmentVariable("LOOKUPS_OFFLINE", null);
            // Another list replaces the static filtered one; the page's items stay in the unfiltered table.
            ResultsPage.UnfilteredTable = ResultsPage.FilteredTable;
            // The filtered list now holds only the Heart item.
            ResultsPage.FilteredTable = new([ResultsPage.UnfilteredTable[1]]);
            foreach (string action in new[] { "pick collectionView 1", "tap Back", "pick collectionView 0", "tap CardButton", "screen" })
                phone.Do(action);
        });

        string[] screens = output.Split("== Lookups Results ==\n");
        Assert.Equal("Label: No items to show.\n", screens[1]);
        Assert.Contains("Label#AnatomyName: Heart\nLabel#AnatomyInfo: Pumps\nImage#AnatomyImage: heart.png", output);
        Assert.Contains("Label#CardText: This anatomical structure has been added to your virtual post card.", output);
        Assert.Contains("[alert] Please Choose Another Card Option! | This anatomy is already flagged for another type of card.", output);
        Assert.Contains("[alert] Added To Favorites! | The anatomical structure 'Heart' has been added to Favorites.", output);
        Assert.Contains("[alert] The app doesn't have access to the internet! | Check that you have connection to send a card!", output);
        Assert.Contains("CollectionView#collectionView: 2 items", screens[4]);
        Assert.Contains("Label#AnatomyName: Lung\nLabel#AnatomyInfo: Breathes", screens[5]);
        Assert.Contains("Label#CardText: This anatomical structure has been added", screens[5]);
        // After the last steps the filtered table lists Heart, then Lung, even though it was just
        // replaced with a list holding Heart alone.
        Assert.Equal(["Heart", "Lung"], ResultsPage.FilteredTable.Select(item => item.Name));
    }

    [Fact]
    public void ACardsDataCopiesToTheClipboard()
    {
        Assert.Contains("[clipboard] Bluefin Analytics LLC", PhoneRun.Run("type searchBar Bluefin Analytics", "tap Bluefin Analytics LLC"));
    }
}
