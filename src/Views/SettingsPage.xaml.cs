/*
 * Code-behind for a settings page that reloads country records and search history from its view
 * model each time the page appears, passes picker selection changes to the view model, and flips
 * an expander label's glyph when tapped.
 */
using System.Runtime.CompilerServices;
using LookupsMobileAppV2.ViewModels;

namespace LookupsMobileAppV2.Views;

public partial class SettingsPage : ContentPage
{
    SettingsViewModel viewModel;

    // Built by InitializeComponent
    Picker countryPicker;
    CollectionView searchHistory;

    public SettingsPage(SettingsViewModel vm)
    {
        BindingContext = vm;
        viewModel = vm;
        InitializeComponent();
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();

        // Records are awaited first, so SetCountryRecord and RefreshSearchHistory run only after
        // loading finishes.
        await viewModel.GetCountryRecords();
        viewModel.SetCountryRecord();
        viewModel.RefreshSearchHistory();
    }

    void Picker_SelectedIndexChanged(object sender, EventArgs e)
    {
        viewModel.SetCountry();
    }

    void ShowHide_Tapped(object sender, TappedEventArgs e)
    {
        string down = "\uF0D7";
        string right = "\uF0DA";

        // App resources override the built-in fallback glyphs; a missing key keeps the fallback.
        if (Application.Current.Resources.TryGetValue("angle-down", out var d))
        {
            down = (string)d;
        }

        if (Application.Current.Resources.TryGetValue("angle-right", out var r))
        {
            right = (string)r;
        }

        // On Windows the label text is left unchanged.
        if (sender is Label lbl && viewModel.IsWindows == false)
        {
            // Text equal to down becomes right; any other text becomes down.
            lbl.Text = lbl.Text == down ? right : down;
        }
    }

    void CountryPicker_Tapped(object sender, TappedEventArgs e)
    {
        // Unfocusing first lets Focus take effect again even when the picker already holds focus.
        countryPicker.Unfocus();
        countryPicker.Focus();
    }
}
