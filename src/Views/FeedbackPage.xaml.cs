/*
 * Shows a MAUI page whose XAML bindings read from the constructor-supplied FeedbackViewModel.
 */
using Microsoft.Maui.Controls;
using LookupsMobileAppV2.ViewModels;

namespace LookupsMobileAppV2.Views;

public partial class FeedbackPage : ContentPage
{
    public FeedbackPage(FeedbackViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
