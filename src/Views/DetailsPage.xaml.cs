/*
 * Drives the details page's search entry. Focusing the entry swaps its icon to a back arrow and
 * shows the search history panel when history exists. Unfocusing restores the search icon and
 * hides the panel. The clear button's visibility follows whether the entry holds text. On iOS, the
 * view model's row span shrinks from 2 to 1 while the history is shown.
 */
using LookupsMobileAppV2.Extensions;
using LookupsMobileAppV2.Interfaces;
using LookupsMobileAppV2.Models;
using LookupsMobileAppV2.ViewModels;

namespace LookupsMobileAppV2.Views;

public partial class DetailsPage : ContentPage, ISearchBarEntry
{
    private DetailsViewModel? detailsViewModel;

    // The page's search entry
    private Entry LookupItemEntry => searchBar;

    public DetailsPage(DetailsViewModel vm)
	{
		InitializeComponent();
        searchHistoryList.ItemTemplate = LoadDataTemplate(this, null);
        BindingContext = vm;
        detailsViewModel = vm;
        clearBtn.IsVisible = searchBar.Text != string.Empty;
    }

    public void SearchBar_SearchButtonPressed(object sender, EventArgs e)
    {
        searchBar.Unfocus();
    }

    public void SearchBar_Unfocused(object sender, FocusEventArgs e)
    {
        // If the resource key is missing, the current glyph is kept instead of being cleared.
        searchBarIcon.Text = Application.Current!.Resources.TryGetValue("search-icon", out object resource) ? (string)resource : searchBarIcon.Text;
        
        if (DeviceInfo.Platform == DevicePlatform.iOS)
            detailsViewModel!.SearchFrameRowSpan = 2;

        SearchHistoryFrame.IsVisible = false;
        searchBar.IsEnabled = false;
        searchBar.IsEnabled = true;
    }

    public void SearchBar_Focused(object sender, FocusEventArgs e)
    {
        searchBarIcon.Text = Application.Current!.Resources.TryGetValue("arrow-left", out object resource) ? (string)resource : searchBarIcon.Text;

        // With an empty history the panel stays hidden, and SearchHistory must not be null here.
        if (detailsViewModel!.SearchHistory!.Count > 0)
        {
            if (DeviceInfo.Platform == DevicePlatform.iOS)
                detailsViewModel!.SearchFrameRowSpan = 1;

            SearchHistoryFrame.IsVisible = true;
        }
    }

    private void SearchBar_Completed(object sender, EventArgs e)
    {
        searchBar.IsEnabled = false;
        searchBar.IsEnabled = true;
    }

    private void SearchEntry_Tapped(object sender, TappedEventArgs e)
    {
        // Focusing the entry raises SearchBar_Focused, which then handles the icon and the history
        // panel.
        searchBar.Focus();
    }

    private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
    {
        clearBtn.IsVisible = searchBar.Text != string.Empty;
    }
}
