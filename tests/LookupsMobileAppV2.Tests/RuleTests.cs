/*
 * Unit checks for rules behind the app: version comparison, the encrypted token, search history
 * and how the details view model derives colours and visibility. The history and details checks
 * run inside PhoneRun.OnPhone.
 */
using LookupsMobileAppV2.Encryption;
using LookupsMobileAppV2.Models;
using LookupsMobileAppV2.Services;
using LookupsMobileAppV2.ViewModels;

namespace LookupsMobileAppV2.Tests;

public class RuleTests
{
    [Fact]
    public void VersionsCompareByTheFirstNumericPartThatDiffers()
    {
        // Parts are compared as numbers, not as text: 10 beats 3 and 9 here. A shorter version
        // that matches the other's leading parts is not counted as outdated.
        Assert.True(BaseViewModel.IsVersionOutdated("1.2.10", "1.3.0"));
        Assert.False(BaseViewModel.IsVersionOutdated("1.10.0", "1.9.9"));
        Assert.False(BaseViewModel.IsVersionOutdated("1.2", "1.2.1"));
        Assert.False(BaseViewModel.IsVersionOutdated("1.2.3", "1.2.3"));
        // Mixed non-numeric parts give the two results asserted here, and any change to the
        // parsing must keep both.
        Assert.False(BaseViewModel.IsVersionOutdated("1.2.3", "1.x.4"));
        Assert.True(BaseViewModel.IsVersionOutdated("1.a.3", "1.b.4"));
    }

    [Fact]
    public void TheTokenIsNewEachTimeAndFitsAQueryString()
    {
        // Encrypting the same text twice must give different tokens. The pattern allows no '+',
        // '/' or '=', so the token can go into a URL as it is.
        string first = Cryptography.EncryptString("12/18/2026 1:00:00 PM");
        string second = Cryptography.EncryptString("12/18/2026 1:00:00 PM");

        Assert.NotEqual(first, second);
        Assert.Matches("^[A-Za-z0-9_-]+$", first);
    }

    [Fact]
    public void HistoryKeepsTenSearchesNewestFirstWithoutRepeats()
    {
        PhoneRun.OnPhone([], _ =>
        {
            var history = new SearchHistoryService();
            // An empty history returns an entry with empty text, not null.
            Assert.Equal("", history.GetLatestEntry().Entry);

            // Twelve entries cut down to ten give query 12 through query 3. "QUERY 5" then
            // replaces "query 5", so repeats match without regard to case and the new spelling
            // moves to the front. That leaves ten entries, and query 3 is kept.
            for (int i = 1; i <= 12; i++)
                history.AddEntry($"query {i}");
            history.AddEntry("QUERY 5");

            List<string> entries = history.GetEntries().Select(e => e.Entry).ToList();
            Assert.Equal(["QUERY 5", "query 12", "query 11", "query 10", "query 9", "query 8", "query 7", "query 6", "query 4", "query 3"], entries);

            history.ClearEntries();
            Assert.Empty(history.GetEntries());
        });
    }

    [Fact]
    public void DetailsColourLinksAsLinksAndHideAResultsDescriptionOf01()
    {
        PhoneRun.OnPhone([], _ =>
        {
            // A Results value of "01" hides the description. The item with a URI gets the link
            // colour, and the plain one gets grey.
            var record = new LookupsRecord
            {
                Results = "01",
                Items = [new Item { Seq = "1", Data = "plain" }, new Item { Seq = "2", Data = "link", URI = "https://lookups.example/v2/x?id=1" }],
            };

            var details = new DetailsViewModel(record, "x");

            Assert.Equal(Color.FromArgb("#555555"), details.RecordItems[0].ItemColor);
            Assert.Equal(Color.FromArgb("#7D59A0"), details.RecordItems[1].ItemColor);
            Assert.False(details.ViewResultsDescription);
            Assert.False(details.LookupItemInWebpageVisible);
        });
    }
}
