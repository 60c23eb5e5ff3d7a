using LookupsMobileAppV2.Interfaces;

namespace LookupsMobileAppV2.Views;

public partial class DetailsPage : ContentPage, ISearchBarEntry
{	
}
