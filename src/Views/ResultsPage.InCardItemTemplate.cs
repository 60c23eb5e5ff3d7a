/*
 * Builds the template for items shown inside a card: each item becomes a label bound to its data
 * above a divider line, wrapped in a stack whose visibility follows the item's in-card flag.
 * Double-tapping the label copies its text to the clipboard. Styles are looked up in the page's
 * resources first, then in the application's.
 */
using CommunityToolkit.Mvvm.Input;
using LookupsMobileAppV2.Interfaces;
using LookupsMobileAppV2.Models;
using Microsoft.Maui.Controls.Shapes;

namespace LookupsMobileAppV2.Views;

public partial class ResultsPage : ContentPage, ISearchBarEntry
{
    public void UpdateTypePicker()
    {
        MainThread.BeginInvokeOnMainThread(() => { });

    }

    private void Label_LongPressed(object sender, EventArgs e)
    {
        // Labels with null text are skipped, so the clipboard is left unchanged.
        if ((sender as Label)?.Text != null)
            Copy((sender as Label).Text);
    }

    private async void Copy(string txt)
    {
        await Clipboard.Default.SetTextAsync($"{txt}");

    }

    private DataTemplate CreateInCardItemTemplate()
    {
        return new DataTemplate(() =>
        {
            var dataLabel = new Label
            {
                Style = FindStyle("ItemLabelStyle")
            };
            Grid.SetRow(dataLabel, 0);
            dataLabel.SetBinding(Label.TextProperty, nameof(Item.Data));
            // No long-press gesture is served, so a double tap copies the text.
            var copyGesture = new TapGestureRecognizer { NumberOfTapsRequired = 2 };
            copyGesture.Tapped += Label_LongPressed;
            dataLabel.GestureRecognizers.Add(copyGesture);

            // The divider is a horizontal segment with a fixed length of 200 units.
            var line = new Line
            {
                Style = FindStyle("LineTheme"),
                X1 = 0,
                X2 = 200,
                Y1 = 0,
                Y2 = 0
            };
            Grid.SetRow(line, 1);

            var grid = new Grid
            {
                RowSpacing = 6,
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto)
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition()
                }
            };
            grid.Children.Add(dataLabel);
            grid.Children.Add(line);

            var layout = new VerticalStackLayout
            {
                Margin = new Thickness(0, 6, 0, 0)
            };
            // Each item gets this stack, but it is shown only when its in-card flag is true.
            layout.SetBinding(VisualElement.IsVisibleProperty, nameof(Item.InCardBool));
            layout.Children.Add(grid);
            return layout;
        });
    }

    /// <summary>
    /// For the same key, page resources win over application resources. A missing key, or a value
    /// that is not a Style, yields null, and the element then keeps its default style.
    /// </summary>
    private Style FindStyle(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value as Style;
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value as Style;
        return null;
    }
}
