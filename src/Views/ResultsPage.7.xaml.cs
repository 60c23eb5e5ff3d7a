using LookupsMobileAppV2.Interfaces;
using LookupsMobileAppV2.Models;
using LookupsMobileAppV2.Services;
namespace LookupsMobileAppV2.Views;
public partial class ResultsPage : ContentPage, ISearchBarEntry
{
}
