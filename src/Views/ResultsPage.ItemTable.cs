/*
 * Runs a results screen that lists items and, when one is tapped, switches to a detail grid
 * showing that item's name, data and picture. The constructor builds static collections shared by
 * every instance and binds the list to FilteredTable, whose change handler switches between the
 * list and a no-results panel. A selected item is found by Name, first in FilteredTable and then
 * in UnfilteredTable, and its row is stored in CurrentTableRow. The card button then flags the
 * shown item and appends it to filteredData, relying on the row saved by that earlier selection,
 * and the back button returns to the list.
 */
using System.Collections.ObjectModel;
using Microsoft.Maui.Controls;
using LookupsMobileAppV2.Interfaces;
using LookupsMobileAppV2.Models;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;

namespace LookupsMobileAppV2.Views;

public partial class ResultsPage : ContentPage, ISearchBarEntry
{
    public ObservableCollection<Item> ListItems { get; }

    // Holds currently filtered view of the data for onscreen display
    public static ObservableCollection<Item> Table { get; set; }
    public static ObservableCollection<Item> FilteredTable { get; set; }
    public static ObservableCollection<Item> UnfilteredTable { get; set; }

    // 1-indexed, row of the table we are trying to pull info for
    private int CurrentTableRow { get; set; }
    /// <summary>
    /// Receives each item the card button flags, whichever table the item was found in.
    /// </summary>
    public static ObservableCollection<Item> filteredData { get; set; }
    public static bool InCard { get; set; }

    public ResultsPage()
    {
        Table = new ObservableCollection<Item>();
        FilteredTable = new ObservableCollection<Item>();
        UnfilteredTable = new ObservableCollection<Item>();
        // Starts at -1, meaning no detail row is shown yet.
        CurrentTableRow = -1;
        filteredData = new ObservableCollection<Item>();
        InCard = false;
        // Subscribed before the list is bound so that every later add or remove re-evaluates which
        // panel is visible.
        FilteredTable.CollectionChanged += FilteredTable_CollectionChanged;

        InitializeComponent();

        BindingContext = this;
        collectionView.ItemsSource = ResultsPage.FilteredTable;
        // Called once by hand because the collection starts empty and raises no event, so the
        // no-results panel shows first; passing null is fine because the handler never reads its
        // arguments.
        FilteredTable_CollectionChanged(FilteredTable, null);
    }

    private void FilteredTable_CollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        // Only the count matters: zero items hides the list and shows the no-results panel.
        if (ResultsPage.FilteredTable.Count < 1)
        {
            collectionView.IsVisible = false;
            noResultsPage.IsVisible = true;
        }
        else
        {
            collectionView.IsVisible = true;
            noResultsPage.IsVisible = false;
        }
    }

    private void CollectionView_SelectionChanged(object? sender, SelectionChangedEventArgs? e)
    {
        if (e == null)
        {
            return;
        }

        var select = e.CurrentSelection;
        if (select == null)
        {
            return;
        }

        // Only the first selected item is used; a selected object that is not an Item, or has a
        // null Name, ends the handler here.
        var label = (select.FirstOrDefault() as Item)?.Name;
        if (label == null)
        {
            return;
        }

        // Items are matched by Name, so with duplicate names the first match wins; i is the row in
        // UnfilteredTable, read when the name is not in FilteredTable.
        var i = UnfilteredTable.IndexOf(UnfilteredTable.FirstOrDefault(x => x.Name == label));

        GridPageSetup(label, i);

        // GridPageSetup has just set the unchecked image, so when connected only already-flagged
        // items switch to the checked image, while offline always shows the cardb image.
        if (NetworkCheck.IsConnected() == true)
        {
            if ((select.FirstOrDefault() as Item)?.InCardBool == true)
            {
                CardButton.ImageSource = $"cardchecked.png";
            }
        }

        else
        {
            CardButton.ImageSource = $"cardb.png";
        }

        // Clearing the selection lets the same item be tapped again and raise SelectionChanged
        // once more.
        if (sender is CollectionView collectionView)
            collectionView.SelectedItem = null;
    }

    private void GridPageSetup(string label, int i)
    {
        // FilteredTable wins whenever it holds the name: an item at index 2 there gives
        // CurrentTableRow 3, whatever its position in UnfilteredTable.
        var filterCheck = FilteredTable.IndexOf(FilteredTable.FirstOrDefault(x => x.Name == label));
        var uri = "";

        if (filterCheck == -1)
        {
            CurrentTableRow = i + 1;
            InCard = UnfilteredTable[i].InCardBool;
            AnatomyName.Text = UnfilteredTable[i].Name;
            AnatomyInfo.Text = UnfilteredTable[i].Data;

            if (UnfilteredTable[i].InCardBool == false)
            {
                // Clears card confirmation text left over from a previously shown item; for
                // flagged items the text is left as it is.
                CardText.Text = "";
            }

            ToggleButton.IsVisible = false;
            uri = UnfilteredTable[i].Picture;
            ToggleButton.IsVisible = true;
        }
        else
        {
            // Both branches record the row; the back button resets it to -1.
            CurrentTableRow = filterCheck + 1;
            InCard = FilteredTable[filterCheck].InCardBool;
            AnatomyName.Text = FilteredTable[filterCheck].Name;
            AnatomyInfo.Text = FilteredTable[filterCheck].Data;
            if (FilteredTable[filterCheck].InCardBool == false)
            {
                CardText.Text = "";
            }
            ToggleButton.IsVisible = false;
            uri = FilteredTable[filterCheck].Picture;
            ToggleButton.IsVisible = true;
        }

        AnatomyImage.Source = uri;
        // Reset to unchecked on every setup; the selection handler may replace it right after this
        // call returns.
        CardButton.ImageSource = $"cardunchecked.png";
        gridPage.IsVisible = true;
        resultsPage.IsVisible = false;
    }

    private async void OnCardButtonClicked(object? sender, EventArgs? e)
    {
        string? label = AnatomyName.Text;

        if (label == null)
        {
            await DisplayAlertAsync(
                "Please Choose Another Card Option!",
                "Try another card type.",
                "Okay",
                FlowDirection.LeftToRight);
            return;
        }

        // InCard holds whether the item shown is already on the card.
        if (InCard == true)
        {
            await DisplayAlertAsync(
                "Please Choose Another Card Option!",
                "This anatomy is already flagged for another type of card.",
                "Okay",
                FlowDirection.LeftToRight);
            return;
        }

        if (NetworkCheck.IsConnected() != true)
        {
            await DisplayAlertAsync(
                "The app doesn't have access to the internet!",
                "Check that you have connection to send a card!",
                "Okay",
                FlowDirection.LeftToRight);
            return;
        }

        // A -1 here means the shown item came from UnfilteredTable, so the 1-based CurrentTableRow
        // is converted back to an index into that table.
        var i = FilteredTable.IndexOf(FilteredTable.FirstOrDefault(x => x.Name == label));

        if (i == -1)
        {
            UnfilteredTable[CurrentTableRow - 1].InCardBool = true;

            // Except uses Item's equality to add every unfiltered item missing from FilteredTable,
            // so the visible list grows back toward the full set and the change handler keeps the
            // list shown.
            foreach (Item ch in UnfilteredTable.Except(FilteredTable))
            {
                FilteredTable.Add(ch);
            }

            filteredData.Add(UnfilteredTable[CurrentTableRow - 1]);
        }

        else
        {
            FilteredTable[i].InCardBool = true;
            filteredData.Add(FilteredTable[i]);
        }

        CardText.Text = "This anatomical structure has been added to your virtual post card. Continue to add more! " +
            "When you are ready to send, go to 'Send Virtual Post Card' and include any extra information you wish to send.";

        CardButton.ImageSource = $"cardchecked.png";
        // Set last so that a second press on the same item reaches the already-flagged alert
        // instead of adding it again.
        InCard = true;
    }

    private async void OnToggleButtonClicked(object? sender, EventArgs? e)
    {
        // Favourites can only be toggled for items found in FilteredTable; an item shown only from
        // UnfilteredTable returns silently with no alert.
        var filterCheck = FilteredTable.IndexOf(FilteredTable.FirstOrDefault(x => x.Name == AnatomyName.Text));
        if (filterCheck < 0)
        {
            return;
        }

        // The flag is flipped before the alert is awaited, so the change holds even if the alert
        // is never dismissed.
        if (FilteredTable[filterCheck].IsFav == true)
        {
            FilteredTable[filterCheck].IsFav = false;

            await DisplayAlertAsync(
                "Removed From Favorites",
                $"The anatomical structure '{FilteredTable[filterCheck].Name}'" +
                " has been removed form your Favorites page.",
                "Okay",
                FlowDirection.LeftToRight);
        }
        else
        {
            FilteredTable[filterCheck].IsFav = true;

            await DisplayAlertAsync(
                "Added To Favorites!",
                $"The anatomical structure '{FilteredTable[filterCheck].Name}'" +
                " has been added to Favorites.",
                "Okay",
                FlowDirection.LeftToRight);
        }
    }

    private void OnBackButtonClicked(object? sender, EventArgs? e)
    {
        // Resetting the row means a card press needs a fresh selection before it can index the
        // tables again.
        CurrentTableRow = -1;
        gridPage.IsVisible = false;
        resultsPage.IsVisible = true;
    }

    /// <summary>
    /// Fulfils the search bar contract by emptying the search box text.
    /// </summary>
    public void clearText()
    {
        search.Text = "";
    }
}
