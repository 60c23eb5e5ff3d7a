/*
 * Adapts the page's binding context for search-bar code: the query command and query come from a
 * LookupsViewModel, while the entry text reads and writes a SearchEntry context.
 */
using CommunityToolkit.Mvvm.Input;
using LookupsMobileAppV2.Interfaces;
using LookupsMobileAppV2.ViewModels;
using LookupsMobileAppV2.Models;

namespace LookupsMobileAppV2.Views;

public partial class DetailsPage : ContentPage, ISearchBarEntry
{
    #region Fields

    #endregion //Fields

    #region Properties

    /// <summary>
    /// Yields null unless the binding context is a LookupsViewModel.
    /// </summary>
    public IAsyncRelayCommand<string> QueryCommand => BindingContext is LookupsViewModel viewModel
        ? viewModel.NavigateToResultsCommand
        : null as IAsyncRelayCommand<string>;

    public object Query => BindingContext as LookupsViewModel;
    public string Entry
    {
        // Falls back to an empty string when the context isn't a SearchEntry or its Entry is null.
        get => (BindingContext as SearchEntry)?.Entry ?? string.Empty;
        set
        {
            // Otherwise the assigned value is discarded.
            if (BindingContext is SearchEntry searchEntry)
                searchEntry.Entry = value;
        }
    }

    #endregion //Properties
}
