/*
 * Checks the start page: its example lookups, the search bar and its history, clearing the entry,
 * the other pages it opens, and the update prompt. Each test drives the phone by named or visible
 * text and counts or locates lines in the printed screens.
 */
namespace LookupsMobileAppV2.Tests;

public class LookupsPageTests
{
    [Fact]
    public void ExamplesAreListedAndChoosingOneRunsItsLookup()
    {
        // Each of the two example taps opens results, so "Results for: Bluefin Analytics" is
        // printed twice, once per results screen.
        string output = PhoneRun.Run("screen", "tap Bluefin Analytics", "screen", "back", "tap Bluefin Analytics", "screen");

        Assert.Contains("    Label: Phone\n    Label: Who is calling? Find the name and address behind a number.\n    Label: (555) 201-3344", output);
        Assert.Contains("== Lookups Results ==", output);
        Assert.Equal(2, output.Split("Results for: Bluefin Analytics").Length - 1);
        Assert.Contains("Label: Company Lookup", output);
    }

    [Fact]
    public void SearchOpensResultsForTheQueryAndAnEmptyQueryRunsNothing()
    {
        // The typed "" becomes empty text but return is still pressed. Neither that nor the search
        // icon tap may leave the start page, so only the 62704 search opens results.
        string output = PhoneRun.Run("type searchBar \"\"", "screen", "tap <icon:f002>", "screen", "type searchBar 62704", "screen");

        Assert.Equal(2, output.Split("== LookupsPage ==").Length - 1);
        Assert.Contains("== Lookups Results ==\nLabel#searchBarIcon: <icon:f002>\nEntry#searchBar: \"62704\"", output);
        Assert.Contains("Label: ZIP Code Lookup", output);
    }

    [Fact]
    public void AQueryReachesTheServiceAsTyped()
    {
        // The service treats "+1 555 201 3344" as a phone number: it has 11 digits, 15552013344,
        // which end with a 10-digit phone item's digits. The second query holds &, = and %, which
        // it echoes back unchanged.
        string output = PhoneRun.Run("type searchBar +1 555 201 3344", "screen", "back", "type searchBar a&b=c 100%", "screen");

        Assert.Contains("Label: Results for: +1 555 201 3344\nButton: Share Results\nLabel: Phone Lookup", output);
        Assert.Contains("Label#errorMessage: No results found for 'a&b=c 100%'.", output);
    }

    [Fact]
    public void SearchHistoryShowsOnFocusRunsAgainAndTheEntryClears()
    {
        string output = PhoneRun.Run("type searchBar 62704", "back", "type searchBar 192.0.2.45", "back", "tap searchBar", "screen", "tap 62704", "screen");

        // The newest search is listed first.
        Assert.Contains("Label: Recent Searches\nCollectionView: 2 items\n  - Label: <icon:f1da>\n    Label: 192.0.2.45\n  - Label: <icon:f1da>\n    Label: 62704", output);
        // The text before the first error label is cut at each Share Results button. The piece
        // before the last button must end with the 62704 header, so the history tap reran that
        // search.
        Assert.EndsWith("Label: Results for: 62704", output.Split("\nLabel#errorMessage")[0].Split("\nButton: Share Results")[^2].TrimEnd());

        // The " ~" suffix leaves return unpressed, so "abc" stays in the focused entry. Tapping
        // the clear button moves focus off first, so the later dump shows no [focused].
        output = PhoneRun.Run("type searchBar abc ~", "screen", "tap clearBtn", "screen");

        Assert.Contains("Entry#searchBar: \"abc\" (placeholder: Entry to Search for) [focused]\nButton#clearBtn: x", output);
        Assert.Contains("Entry#searchBar: \"\" (placeholder: Entry to Search for)\nCollectionView", output);
    }

    [Fact]
    public void SettingsNorviraAndMapPagesOpen()
    {
        string output = PhoneRun.Run("tap settings", "screen", "back", "tap Norviradata API", "screen", "back", "tap <icon:f5a0>", "screen");

        Assert.Contains("== Lookups Settings ==", output);
        Assert.Contains("== Norvira Websites ==", output);
        Assert.Contains("== Map Lookup ==", output);
    }

    [Fact]
    public void AnOutOfDateAppOffersTheStoreAndACurrentOneSaysNothing()
    {
        // 2.0.9 replaces the default 2.1.3, so the start-up check offers the update, and answering
        // Update opens the store. The plain run that follows, with the default version, shows no
        // alert.
        string output = PhoneRun.RunWith(new() { ["LOOKUPS_APP_VERSION"] = "2.0.9" }, "answer Update");

        Assert.StartsWith("[alert]  | A new update for this app is available. | buttons: Later / Update\n[open] https://play.google.com/store/apps/details?id=com.norvira.lookups", output);

        Assert.DoesNotContain("[alert]", PhoneRun.Run("screen"));
    }
}
