/*
 * Loads the page's XAML, initializes the location service instance, then binds a new settings view
 * model.
 */
using LookupsMobileAppV2.Services;
using LookupsMobileAppV2.ViewModels;

namespace LookupsMobileAppV2.Views;

public partial class SettingsPage : ContentPage
{
	public SettingsPage()
	{
		InitializeComponent();
		
		LocationService.Instance.Initialize();
		
		BindingContext = new SettingsViewModel();
	}
}
