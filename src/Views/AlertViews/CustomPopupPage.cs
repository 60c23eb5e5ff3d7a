using CommunityToolkit.Maui.Views;
using LetterControl = LookupsMobileAppV2.Pages.Custom_Code.CustomControls.LetterControl;
using CardView = LookupsMobileAppV2.Pages.Custom_Code.CustomControls.CardView;
using EditorWithPlaceholder = LookupsMobileAppV2.Pages.Custom_Code.CustomControls.EditorWithPlaceholder;
using LookupsMobileAppV2.Pages.ViewModels;
using LookupsMobileAppV2.Pages.Custom_Code;
using LookupsMobileAppV2.Models;
using LookupsMobileAppV2.Data;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using AW.Ext;
using LookupsMobileAppV2.Helpers;
using static LookupsMobileAppV2.Helpers.AppHelper;
using AW.Ext.Maui;

namespace LookupsMobileAppV2.Views.AlertViews;

public partial class CustomPopupPage : ContentView
{
    public CustomPopupPage()
    {
        // The layout is declared in the XAML half of this partial class; InitializeComponent
        // builds it and must run before any element is touched.
        InitializeComponent();
    }
}
