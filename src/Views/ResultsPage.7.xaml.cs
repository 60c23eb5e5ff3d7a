using LookupsMobileAppV2.Interfaces;
using LookupsMobileAppV2.Models;
using LookupsMobileAppV2.Services;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Maps;
namespace LookupsMobileAppV2.Views;
public partial class ResultsPage : ContentPage, ISearchBarEntry
{
    /// <summary>
    /// Loads the XAML layout; named controls stay null until this runs.
    /// </summary>
    public ResultsPage() => InitializeComponent();
}
