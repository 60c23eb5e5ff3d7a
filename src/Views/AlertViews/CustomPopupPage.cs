/*
 * Popup content view whose constructor only loads its markup-defined layout.
 */
using LookupsMobileAppV2.Models;

namespace LookupsMobileAppV2.Views.AlertViews;

public partial class CustomPopupPage : ContentView
{
    public CustomPopupPage()
    {
        InitializeComponent();
    }
}
