/*
 * Checks the websites page, the map page with and without a location or network, and the item
 * popup. The popup test builds its page by hand on the phone and drives it with the same actions
 * the other tests use.
 */
using LookupsMobileAppV2.Models;
using LookupsMobileAppV2.Views.AlertViews;

namespace LookupsMobileAppV2.Tests;

public class OtherPageTests
{
    [Fact]
    public void TheNorviraPageShowsTheWebsitesPage()
    {
        Assert.Contains("WebView#norviraMarketingPage: https://www.lookups.example/_borders17/assets/includes/lookups-app-websites",
            PhoneRun.Run("tap Norviradata API", "screen"));
    }

    [Fact]
    public void TheMapPageLooksUpTheCurrentLocationAndSetsItsCountry()
    {
        // The fixed location starts a lookup around 53.80,-1.55. The two backs return to the start
        // page, where settings shows the country picker set from that location.
        string output = PhoneRun.RunWith(new() { ["LOOKUPS_LOCATION"] = "53.80,-1.55" }, "tap <icon:f5a0>", "screen", "tap Help", "answer Ok",
            "tap Lookup Here", "screen", "back", "back", "tap settings", "screen");

        // The location label shows five decimals, while the results header below uses the shortest
        // form, 53.8.
        Assert.Contains("Label#locationLabel: Your location: 53.80000, -1.55000\nButton: Lookup Here", output);
        Assert.Contains("[alert] Map Lookup Page Help | This page allows you to perform a Lookup on nearby addresses", output);
        Assert.Contains("Label: Results near: 53.8, -1.55", output);
        Assert.Contains("Label: Email Lookup", output);
        Assert.Contains("Picker#countryPicker: United Kingdom", output);
    }

    [Fact]
    public void TheMapPageSaysWhenThereIsNoLocationOrNoNetwork()
    {
        // With no LOOKUPS_LOCATION, which OnPhone clears, the map page has no location. The
        // offline run has a location but no network.
        string none = PhoneRun.Run("tap <icon:f5a0>", "tap resetButton", "screen");
        string offline = PhoneRun.RunWith(new() { ["LOOKUPS_LOCATION"] = "53.80,-1.55", ["LOOKUPS_OFFLINE"] = "1" }, "tap <icon:f5a0>", "screen");

        Assert.Contains("Label#locationLabel: Your current location is not available.\nButton#resetButton", none);
        Assert.Contains("Label: Please connect to the Internet to use the Map.\nButton#resetButton", offline);
    }

    [Fact]
    public void ThePopupShowsItsItemWithWebAndMapActions()
    {
        string output = PhoneRun.OnPhone([], phone =>
        {
            // MapInfo is label:latitude:longitude, so the map request prints 39.7817,-89.6501 and
            // then the item's Data.
            var item = new Item { Name = "Address", Data = "12 Elm St", URI = "https://lookups.example/v2/address?id=4", MapInfo = "Home:39.7817:-89.6501", CanLinkToMap = true };
            // The popup page is pushed onto a plain ContentPage on the phone's current navigation,
            // then driven with the usual actions.
            phone.Window.Page.Navigation.PushAsync(new ContentPage { Content = new CustomPopupPage { BindingContext = item } });
            foreach (string action in new[] { "screen", "tap Lookup Item in Webpage", "tap Show Map At URI" })
                phone.Do(action);
        });

        Assert.Contains("Entry: \"Address\" (placeholder: Name)\nEntry: \"12 Elm St\" (placeholder: Data)", output);
        Assert.Matches(@"\[open\] https://lookups\.example/v2/address\?id=4&auth2=[A-Za-z0-9_-]+\n\[map\] 39\.7817,-89\.6501 12 Elm St", output);
    }
}
