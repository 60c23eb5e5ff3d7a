using LookupsMobileAppV2.Interfaces;
using LookupsMobileAppV2.ViewModels;
using Microsoft.Maui.Controls;

#if ANDROID
using Android.Content.PM;
using Android.Views;
using System;
using System.Diagnostics;
using AndroidX.Core.View;
using AndroidX.Core.Graphics;
using Android.Graphics;
#endif
using System.Net.NetworkInformation;


namespace LookupsMobileAppV2.Views;

public partial class DetailsPage : ContentPage, ISearchBarEntry
{
    public DetailsPage()
    {
#if ANDROID
        try
        {
            Android.Views.Window? window = Platform.CurrentActivity?.Window;

            if (window != null)
            {
                // Set the window soft input mode to adjust the layout when the keyboard is shown
                window.SetSoftInputMode(SoftInput.AdjustPan);

                // Get the decor view and set the layout change listener
                var rootView = window.DecorView;
                rootView.ViewTreeObserver?.AddOnGlobalLayoutListener(new KeyboardDisplayChangesListener(rootView));
            }
        }
        catch (Exception ex)
        {
            Debug.WriteLine($"An error occurred: {ex.Message}");
        }
#endif
        InitializeComponent();
    }

    public DetailsViewModel? ViewModel => BindingContext as DetailsViewModel;

    public string? GetEntryText()
    {
        return LookupItemEntry?.Text;
    }

    public void ClearEntryText()
    {
        if (LookupItemEntry?.Text != null)
            LookupItemEntry.Unfocus();
    }

#if ANDROID
    private void OnGlobalLayoutChanged(Android.Views.View? rootView)
    {
        if (rootView == null)
        {
            Debug.WriteLine("rootView is null.");
            return;
        }

        Debug.WriteLine("OnGlobalLayoutChanged - Start");

        var bounds = new Android.Graphics.Rect();
        rootView.GetWindowVisibleDisplayFrame(bounds);

        var insets = rootView.RootWindowInsets;
        if (insets == null)
        {
            Debug.WriteLine("RootWindowInsets is null.");
            return;
        }

        var keypadHeight = rootView.Height - bounds.Bottom;

        Debug.WriteLine($"Root view height: {rootView.Height}");
        Debug.WriteLine($"Bounds bottom: {bounds.Bottom}");
        Debug.WriteLine($"Keypad height: {keypadHeight}");

        var layoutParams = new Android.Widget.FrameLayout.LayoutParams(rootView.Width, rootView.Height)
        {
            TopMargin = bounds.Top
        };
        rootView.LayoutParameters = layoutParams;

        Debug.WriteLine($"Applied top margin: {bounds.Top}");
        Debug.WriteLine("OnGlobalLayoutChanged - End");
    }

    class KeyboardDisplayChangesListener : Java.Lang.Object, ViewTreeObserver.IOnGlobalLayoutListener
    {
        private readonly Android.Views.View? _rootView;

        public KeyboardDisplayChangesListener(Android.Views.View? rootView)
        {
            _rootView = rootView;
        }

        public void OnGlobalLayout()
        {
            // Pass the root view to the event handler
            (Application.Current?.Windows[0].Page as DetailsPage)?.OnGlobalLayoutChanged(_rootView);
        }
    }
#endif
}
