/*
 * Backs a MAUI lookups page whose binding context is the injected view model. Each time it
 * appears, it reloads examples and search history, and it runs the settings update on the first
 * appearance only. The search bar handlers switch the unfocus icon, history frame and clear button
 * on and off.
 */
using LookupsMobileAppV2.Interfaces;
using LookupsMobileAppV2.ViewModels;

namespace LookupsMobileAppV2.Views;

public partial class LookupsPage : ContentPage, ISearchBarEntry
{
	private readonly LookupsViewModel lookupsViewModel;
	public LookupsPage(LookupsViewModel vm)
	{
		InitializeComponent();
		BindingContext = vm;
		// The view model is also kept in a field so the event handlers can read its history and
		// flags.
		lookupsViewModel = vm;
	}

	protected override async void OnAppearing()
	{
		lookupsViewModel.InitLookupExamples();
		lookupsViewModel.RefreshSearchHistory();

		if (lookupsViewModel.firstAccess)
		{
			// The flag is cleared before the await, so an appearance during the update starts no
			// second one.
			lookupsViewModel.firstAccess = false;

			await lookupsViewModel.UpdateAppSettings();
		}

		base.OnAppearing();
	}

	public void SearchBar_SearchButtonPressed(object sender, EventArgs e)
	{
		searchBar.Unfocus();

		searchBar.IsEnabled = false;
		searchBar.IsEnabled = true;
	}

	public void SearchBar_Focused(object sender, FocusEventArgs e)
	{
		unfocusIcon.IsVisible = true;
		// With an empty history the frame stays hidden.
		if (lookupsViewModel.SearchHistory.Count > 0)
			SearchHistoryFrame.IsVisible = true;
	}

	public void SearchBar_Completed(object sender, EventArgs e)
	{
		searchBar.IsEnabled = false;
		searchBar.IsEnabled = true;
	}


	public void SearchBar_Unfocused(object sender, FocusEventArgs e)
	{
		unfocusIcon.IsVisible = false;
		SearchHistoryFrame.IsVisible = false;

		searchBar.IsEnabled = false;
		searchBar.IsEnabled = true;
	}

	private void SearchEntry_Tapped(object sender, TappedEventArgs e)
	{
		searchBar.Focus();
	}

	// Clearing the selection once the example's lookup has started lets the same example be chosen again.
	private void Examples_SelectionChanged(object sender, SelectionChangedEventArgs e)
	{
		if (sender is CollectionView collectionView)
			collectionView.SelectedItem = null;
	}

	private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
	{
		// The clear button is hidden only when the text equals the empty string.
		clearBtn.IsVisible = searchBar.Text != string.Empty;
	}
}
