/*
 * These tests drive the settings page through PhoneRun scripts: the country picker, the lookups
 * history panel, the version check and the outbound links. Each test then asserts on the logged
 * screens and on the "[open]" lines.
 */
namespace LookupsMobileAppV2.Tests;

public class SettingsPageTests
{
    [Fact]
    public void ThePickedCountryIsRememberedAndNarrowsLookups()
    {
        // Picking the first country makes the 62704 search find nothing. After going back to
        // settings, the picker still shows that country as the selected one.
        string output = PhoneRun.Run("tap settings", "pick countryPicker 0", "back", "type searchBar 62704", "screen", "back", "back", "tap settings", "screen");

        Assert.Contains("Label#errorMessage: No results found for '62704'.", output);
        Assert.Contains("Picker#countryPicker: Canada [Canada, United Kingdom, United States]", output);
    }

    [Fact]
    public void TheLookupsHistoryShowsHidesRunsAndClears()
    {
        string output = PhoneRun.Run("type searchBar 62704", "back", "tap settings", "screen", "tap <icon:f0d7>", "screen", "tap 62704", "screen");

        // Everything after the second settings dump falls into screens[2], including the results
        // page that the history row opens.
        string[] screens = output.Split("== Lookups Settings ==");
        // The history panel starts collapsed, so the first dump lists no entries.
        Assert.DoesNotContain("- Label: 62704", screens[1]);
        Assert.Contains("Label: <icon:f0da>\nCollectionView#searchHistory: 1 items\n  - Label: 62704\nLabel: <icon:f2ed> Clear Lookups History", screens[2]);
        Assert.Contains("== Lookups Results ==", screens[2]);

        // A fresh run clears the history. The list becomes empty and the clear link itself is no
        // longer shown.
        output = PhoneRun.Run("type searchBar 62704", "back", "tap settings", "tap <icon:f0d7>", "tap Clear Lookups History", "screen");

        Assert.Contains("CollectionView#searchHistory: 0 items", output);
        Assert.DoesNotContain("Clear Lookups History", output);
    }

    [Fact]
    public void TheAppVersionShowsAndTheStoreIsOfferedWhenANewerOneIs()
    {
        // Overriding the version with an older one raises a prompt at launch, which "Later"
        // dismisses. The settings page then offers the store link, and tapping it is the last
        // thing logged.
        string output = PhoneRun.RunWith(new() { ["LOOKUPS_APP_VERSION"] = "2.1.0" }, "answer Later", "tap settings", "screen", "tap Tap here to check latest version");

        Assert.Contains("Label: App version: 2.1.0\nLabel: Tap here to check latest version", output);
        Assert.EndsWith("[open] https://play.google.com/store/apps/details?id=com.norvira.lookups\n", output);

        // With the app's own version, no check link is offered, and the next label follows the
        // version directly.
        Assert.Contains("Label: App version: 2.1.3\nLabel: Help us improve", PhoneRun.Run("tap settings", "screen"));
    }

    [Fact]
    public void TheLinksOpenTheirPages()
    {
        // The four links log in the order they are tapped. The websites entry then opens its own
        // page, and back returns to settings for the last link.
        string output = PhoneRun.Run("tap settings", "tap About Norvira", "tap Contact Norvira", "tap Privacy Policy", "tap Terms of Use",
            "tap Norvira Websites", "screen", "back", "tap Help us improve", "screen");

        Assert.Contains("[open] https://www.norvira.example/company/about\n[open] https://norvira.example/company/contact\n"
            + "[open] https://norvira.example/privacy-policy\n[open] https://norvira.example/terms\n== Norvira Websites ==", output);
        Assert.Contains("== Help us improve ==", output);
    }
}
