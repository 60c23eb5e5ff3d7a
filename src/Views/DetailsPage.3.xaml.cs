using LookupsMobileAppV2.Extensions;
using LookupsMobileAppV2.Interfaces;
using LookupsMobileAppV2.Models;
using LookupsMobileAppV2.ViewModels;

namespace LookupsMobileAppV2.Views;

public partial class DetailsPage : ContentPage, ISearchBarEntry
{
	public DetailsPage(DetailsViewModel vm)
	{
		try {
			System.Diagnostics.Debug.WriteLine("[DIAG] BEFORE InitializeComponent");
			InitializeComponent();
			System.Diagnostics.Debug.WriteLine("[DIAG] AFTER InitializeComponent");
		} catch (Exception xex) {
			System.Diagnostics.Debug.WriteLine($"[DIAG] DetailsPage XAML error: {xex}");
		}
		BindingContext = vm;
	}
}
