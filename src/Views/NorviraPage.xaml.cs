using LookupsMobileAppV2.ViewModels;

namespace LookupsMobileAppV2.Views;

public partial class NorviraPage : ContentPage
{
    public bool pageHasLoaded = false;
    private NorviraViewModel mvm;

    public NorviraPage()
    {
        InitializeComponent();

        mvm = new NorviraViewModel();
        BindingContext = mvm;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
    }
}
