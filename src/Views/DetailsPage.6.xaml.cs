using LookupsMobileAppV2.Interfaces;
using LookupsMobileAppV2.Models;
using LookupsMobileAppV2.Resources.Languages;
using LookupsMobileAppV2.ViewModels;

namespace LookupsMobileAppV2.Views;

public partial class DetailsPage : ContentPage, ISearchBarEntry
{
    // state
    private Item Item => (Item)BindingContext;

    /// <summary>
    /// BindingContext must be an Item before the search bar text changes, or the handler throws.
    /// </summary>
    public DetailsPage()
    {
        // Builds the XAML controls and wires the search bar's TextChanged handler.
        InitializeComponent();
    }

    /// <summary>
    /// Method that occurs when the value in the search bar item is changed.
    /// </summary>
    private void HndlrFrSrchBrdEntry_TextChanged(object? sender, TextChangedEventArgs e)
    {
        // set state value
        Item!.Data = e.NewTextValue;
    }
}
