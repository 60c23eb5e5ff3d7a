/*
 * Builds in code the template for a link item: a small label bound to Data that opens the item's
 * URI through the page view model's LookupItemInWebpageCommand. A themed rule sits beneath it in a
 * one-unit second grid row. The bindings use typed lambdas instead of path strings.
 * FindTemplateResource reads styles and colors from the page first, then from the application.
 */
using LookupsMobileAppV2.Models;
using LookupsMobileAppV2.ViewModels;
using Microsoft.Maui.Controls.Shapes;

namespace LookupsMobileAppV2.Views;

public partial class DetailsPage : ContentPage, Interfaces.ISearchBarEntry
{
    DataTemplate CreateLinkItemTemplate()
    {
        return new DataTemplate(() =>
        {
            var result = new VerticalStackLayout
            {
                Margin = new Thickness(0, 6, 0, 0),
                Padding = new Thickness(0, 4, 0, 4)
            };

            var grid = new Grid
            {
                RowSpacing = 8d
            };
            grid.RowDefinitions.Add(new RowDefinition
            {
                Height = GridLength.Auto
            });
            // The second row is fixed at one unit high, just enough for the rule placed in it.
            grid.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(1)
            });
            grid.ColumnDefinitions.Add(new ColumnDefinition());

            var label = new Label
            {
                FontSize = 12d
            };
            Grid.SetRow(label, 0);
            Grid.SetColumn(label, 0);
            label.SetBinding(Label.TextProperty, static (Item item) => item.Data);
            label.SetAppTheme(Label.TextColorProperty, FindTemplateResource("LookupsPrimary"), FindTemplateResource("LinkDark"));
            // The style is applied after FontSize, but a value set directly on the label still
            // outranks a style setter whatever the order.
            label.SetValue(VisualElement.StyleProperty, FindTemplateResource("ItemLabelStyle"));
            label.HorizontalOptions = LayoutOptions.Start;
            label.Margin = new Thickness(0, 0, 0, 10);

            var tapGesture = new TapGestureRecognizer();
            // The lambda returns ICommand so that its type matches CommandProperty.
            tapGesture.SetBinding(
                TapGestureRecognizer.CommandProperty,
                static (DetailsViewModel viewModel) => (System.Windows.Input.ICommand)viewModel.LookupItemInWebpageCommand,
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(DetailsViewModel)));
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, static (Item item) => item.URI);
            label.GestureRecognizers.Add(tapGesture);
            grid.Children.Add(label);

            // With both ends at y 0 and x running from 0 to 200, the line draws a 200-unit
            // horizontal rule along the top of its row.
            var line = new Line
            {
                X1 = 0d,
                X2 = 200d,
                Y1 = 0d,
                Y2 = 0d
            };
            Grid.SetRow(line, 1);
            line.SetValue(VisualElement.StyleProperty, FindTemplateResource("LineTheme"));
            grid.Children.Add(line);

            result.Children.Add(grid);
            return result;
        });
    }

    object? FindTemplateResource(string key)
    {
        // Page keys win over application keys of the same name; a key found in neither gives null.
        if (Resources.TryGetValue(key, out var value))
            return value;
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;
        return null;
    }
}
