using LookupsMobileAppV2.Interfaces;
using LookupsMobileAppV2.Models;
using LookupsMobileAppV2.ViewModels;

namespace LookupsMobileAppV2.Views;

public partial class DetailsPage : ContentPage, ISearchBarEntry
{
    // state
    private Item Item => BindingContext as Item;

    /// <summary>
    /// Method that occurs when the value in the search bar item is changed.
    /// </summary>
    private void SearchBarEntry_TextChanged(object? sender, TextChangedEventArgs e)
    {
        // set state value
        Item?.Data = e.NewTextValue;
    }
}
