using LookupsMobileAppV2.Extensions;
using LookupsMobileAppV2.Interfaces;
using LookupsMobileAppV2.Models;
using LookupsMobileAppV2.ViewModels;

namespace LookupsMobileAppV2.Views;

public partial class DetailsPage : ContentPage, ISearchBarEntry
{
}
