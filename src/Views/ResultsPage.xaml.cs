/*
 * Code-behind for the results page, bound to a ResultsViewModel that loads lookup results on each
 * navigation and refreshes search history on each appearance. Focus events on the search bar swap
 * its icon glyph, taken from application resources, and show or hide a search-history frame.
 * Record cards, the results list and the history list templates are built in code at construction,
 * after the XAML is loaded.
 */
using LookupsMobileAppV2.Controls;
using LookupsMobileAppV2.Interfaces;
using LookupsMobileAppV2.ViewModels;
using Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific;
using Microsoft.Maui.Controls.PlatformConfiguration.WindowsSpecific;
using Microsoft.Maui.Graphics.Text;
using Microsoft.Extensions.DependencyInjection;
using Label = Microsoft.Maui.Controls.Label;

namespace LookupsMobileAppV2.Views;

public partial class ResultsPage : ContentPage, ISearchBarEntry
{
    private readonly ResultsViewModel resultsViewModel;
    public ResultsPage(ResultsViewModel resultsViewModel)
	{
		// The view model becomes the binding context before the XAML is loaded.
		BindingContext = resultsViewModel;
		this.resultsViewModel = resultsViewModel;
		InitializeComponent();
		SearchBarIsExpanded = false;
		SelectedRecordTwilioNum = "";
		// Must follow InitializeComponent, because it writes to recordsView and searchHistoryList,
		// which exist only once the XAML is loaded.
		AddItemTemplates();
		// The clear button is visible only while the bar holds text; SearchBar_TextChanged keeps
		// this in sync afterwards.
		clearBtn.IsVisible = searchBar.Text != String.Empty;
	}

    protected override async void OnNavigatedTo(NavigatedToEventArgs args)
    {
		base.OnNavigatedTo(args);
        // Runs on every navigation to the page, so the results are fetched again each time.
        await resultsViewModel.GetLookupsResults();
    }

	protected override void OnAppearing()
	{
		AppShell.StartPageUpdate(Shell.Current.FlowDirection);

		base.OnAppearing();
        resultsViewModel.RefreshSearchHistory();
		searchBar.Unfocus();
    }

	public void SearchBar_Focused(object sender, FocusEventArgs e)
	{
		// Keeps the current glyph when the "arrow-left" resource is missing.
		searchBarIcon.Text = Microsoft.Maui.Controls.Application.Current.Resources.TryGetValue("arrow-left", out var arrowLeft) ? (string)arrowLeft : searchBarIcon.Text;

		// The history frame opens only when there is history; on iOS its row span also widens to
		// 2, and SearchBar_Unfocused restores it to 1.
		if (resultsViewModel.SearchHistory.Count > 0)
		{
			if(DeviceInfo.Platform == DevicePlatform.iOS)
			{
				resultsViewModel.SearchFrameRowSpan = 2;
			}

			SearchHistoryFrame.IsVisible = true;
		}
	}

	public void SearchBar_Unfocused(object sender, FocusEventArgs e)
	{
		searchBarIcon.Text = Microsoft.Maui.Controls.Application.Current.Resources.TryGetValue("search-icon", out var search) ? (string)search : searchBarIcon.Text;

        if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
			resultsViewModel.SearchFrameRowSpan = 1;
        }

		SearchHistoryFrame.IsVisible = false;

		searchBar.IsEnabled = false;
		searchBar.IsEnabled = true;
    }

	public void SearchBar_SearchButtonPressed(object sender, EventArgs e)
	{
		searchBar.Unfocus();
	}

    private void SearchBar_Completed(object sender, EventArgs e)
    {
        searchBar.IsEnabled = false;
        searchBar.IsEnabled = true;
    }

    private void ShowHide_Tapped(object sender, TappedEventArgs e)
    {
		// Built-in glyphs, used only when the matching resource keys are absent.
		var angleDown = "\uf0d7";
		var angleRight = "\uf0da";

		var down = Microsoft.Maui.Controls.Application.Current.Resources.TryGetValue("angle-down", out var downAngle);
		var right = Microsoft.Maui.Controls.Application.Current.Resources.TryGetValue("angle-right", out var rightAngle);

        if (down)
        {
			angleDown = (string)downAngle;
        }

		if (right)
		{
			angleRight = (string)rightAngle;
		}

		// On Windows the label is left unchanged; elsewhere a label showing the down glyph
		// switches to right, and any other text switches to down.
		if (sender is Label sL && !resultsViewModel.IsWindows) 
		{ 
			sL.Text = sL.Text == angleDown ? angleRight : angleDown; 
		}
    }

    private void SearchEntry_Tapped(object sender, TappedEventArgs e)
    {
        searchBar.Focus();
    }

	private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
	{
        clearBtn.IsVisible = searchBar.Text != String.Empty;
	}

	/// <summary>
	/// Builds the record cards: their item templates, the card template and the list that shows them.
	/// </summary>
	private void AddItemTemplates()
	{
		Resources["lookupRecordItemsSelector"] = new LookupRecordItemsSelector
		{
			DataOnlyTemplate = CreateInCardItemTemplate(),
			NameAndDataTemplate = new DataTemplate(new ItemTemplate().LoadDataTemplate)
		};
		Resources["resultsContent"] = CreateLookupsRecordTemplate();
		recordsView.Content = (View)CreateResultsScrollTemplate().CreateContent();
		searchHistoryList.ItemTemplate = CreateSearchEntryTemplate();
	}
}
