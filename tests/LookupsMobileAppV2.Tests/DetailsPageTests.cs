/*
 * Checks a company record's details page, reached by searching for "Bluefin Analytics" and tapping
 * "View Company Details". Each test starts a fresh phone through PhoneRun, runs its actions in
 * order and checks what the phone printed: the screen dump, alerts, and the shared text, opened
 * links and map requests.
 */
namespace LookupsMobileAppV2.Tests;

public class DetailsPageTests
{
    /// <summary>
    /// The search presses return because the text does not end in " ~", and the returned output
    /// also holds everything printed during that first search.
    /// </summary>
    private static string OnCompanyDetails(params string[] actions) =>
        PhoneRun.Run(["type searchBar Bluefin Analytics", "tap View Company Details", .. actions]);

    [Fact]
    public void TheRecordsItemsShowWithMapLinksWhereAnItemHasAPlace()
    {
        string output = OnCompanyDetails("screen");

        Assert.Contains("== Additional Info ==", output);
        // The Address item is followed by a "View In Map App" label, but Branch Office runs
        // straight into Phone, so only items with a place get the map link.
        Assert.Contains("  - Label: Address\n    Label: 500 Harbor Blvd, Portland, OR 97201\n    Label: View In Map App\n"
            + "  - Label: Branch Office\n    Label: Suite 9, Riverside Plaza, Portland, OR 97209\n  - Label: Phone", output);
    }

    [Fact]
    public void SharingSendsTheRecordAsText()
    {
        Assert.Contains("[share] Norvira Lookups: Shared by Norvira Lookups (https://www.norvira.com/v2/lookups)\n\n* Company *\n"
            + "Bluefin Analytics LLC\n500 Harbor Blvd, Portland, OR 97201\n", OnCompanyDetails("tap Share"));
    }

    [Fact]
    public void TheRecordAndItemLinksOpenWithTheServicesToken()
    {
        // The pattern ends in \n$, so these two opens must be the last lines printed and in this
        // order; the third tap must add nothing after them.
        string output = OnCompanyDetails("tap View On Web", "tap (555) 330-1200", "tap Bluefin Analytics LLC");

        Assert.Matches(@"\[open\] https://lookups\.example/v2/company\?id=30&auth2=[A-Za-z0-9_-]{40,}\n\[open\] https://lookups\.example/v2/phone\?id=33&auth2=[A-Za-z0-9_-]{40,}\n$", output);
    }

    [Fact]
    public void TheMapAppOpensAtTheTappedItemsPlaceAndABadPlaceSaysSo()
    {
        // The phone's culture is de-DE here, yet the map line must still use decimal points, so
        // the coordinates are not written in the phone's number format.
        Assert.Contains("[map] 45.517,-122.676 500 Harbor Blvd, Portland, OR 97201", PhoneRun.InGerman(() => OnCompanyDetails("tap View In Map App")));

        string output = PhoneRun.Run("type searchBar maplecraft.example", "tap View Website Details", "tap View In Map App");

        Assert.Contains("[alert]  | Unable to open map at this time. | buttons: Ok", output);
        Assert.DoesNotContain("[map]", output);
    }

    [Fact]
    public void TheDetailsSearchBarSearchesAgainWithItsHistory()
    {
        // Tapping an input only focuses it, which brings up the history list; typing then replaces
        // the text and presses return, which starts a new search.
        string output = OnCompanyDetails("tap searchBar", "screen", "type searchBar 62704", "screen");

        // The history has one entry, the helper's own "Bluefin Analytics" search.
        Assert.Contains("CollectionView#searchHistoryList: 1 items\n  - Label: <icon:f1da>\n    Label: Bluefin Analytics", output);
        Assert.Contains("== Lookups Results ==", output);
        Assert.Contains("Label: Results for: 62704", output);
    }
}
