/*
 * Builds the visual tree for one result row in code. A vertical stack holds a two-column grid,
 * with a bold name label on the left, a data label on the right, and a divider line underneath.
 * The stack's visibility is bound to the item's InCardBool, so a row is hidden while that flag is
 * false. Styles are set as dynamic resources, so they change when the resources change.
 */
using LookupsMobileAppV2.Interfaces;
using LookupsMobileAppV2.Models;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;

namespace LookupsMobileAppV2.Views;

public partial class ResultsPage : ContentPage, ISearchBarEntry
{
    private sealed class ItemTemplate
    {
        /// <summary>
        /// Each call builds a new tree, so no views are shared between rows.
        /// </summary>
        internal object LoadDataTemplate()
        {
            var stack = new VerticalStackLayout();
            stack.Margin = new Thickness(0, 6, 0, 0);
            stack.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(Item.InCardBool)));

            var grid = new Grid();
            grid.RowSpacing = 6d;
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // The second row is one unit tall, just enough for the divider; RowSpacing of 6
            // separates it from the labels.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1d) });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());

            var name = new Label();
            name.FontSize = 12d;
            name.Margin = new Thickness(5, 0, 0, 0);
            Grid.SetRow(name, 0);
            Grid.SetColumn(name, 0);
            name.SetBinding(Label.TextProperty, new Binding(nameof(Item.Name)));
            name.FontFamily = "RobotoBold";
            name.SetDynamicResource(VisualElement.StyleProperty, "ItemLabelStyle");
            grid.Children.Add(name);

            var data = new Label();
            data.FontSize = 12d;
            Grid.SetRow(data, 0);
            Grid.SetColumn(data, 1);
            data.SetBinding(Label.TextProperty, new Binding(nameof(Item.Data)));
            data.SetDynamicResource(VisualElement.StyleProperty, "ItemLabelStyle");
            grid.Children.Add(data);

            var line = new Line();
            line.SetDynamicResource(VisualElement.StyleProperty, "LineTheme");
            Grid.SetRow(line, 1);
            Grid.SetColumn(line, 0);
            // Spanning both columns puts the divider under both labels; its length is fixed from x
            // 0 to 200 rather than following the grid's width.
            Grid.SetColumnSpan(line, 2);
            line.X1 = 0d;
            line.X2 = 200d;
            line.Y1 = 0d;
            line.Y2 = 0d;
            grid.Children.Add(line);

            stack.Children.Add(grid);
            return stack;
        }
    }
}
