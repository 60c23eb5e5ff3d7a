/*
 * Builds the data template for one search-history row on DetailsPage. Each row is a grid with a
 * divider line across its top row, and a clock icon and the entry text below it. Tapping anywhere
 * in the row runs NavigateToResultsCommand with the row's Entry. The command is found on the
 * nearest ancestor whose binding context is a LookupsViewModel. Colours, the icon glyph and the
 * line style are read from application resources each time a row is built.
 */
using CommunityToolkit.Mvvm.Input;
using LookupsMobileAppV2.Interfaces;
using LookupsMobileAppV2.Models;
using LookupsMobileAppV2.ViewModels;
using Microsoft.Maui.Controls.Shapes;
using Path = Microsoft.Maui.Controls.Shapes.Path;

namespace LookupsMobileAppV2.Views;

public partial class DetailsPage : ContentPage, ISearchBarEntry
{
    private DataTemplate LoadDataTemplate(object root, object[] parentValues)
    {
        // The factory runs once for each row that is created, so every row gets its own gesture,
        // grid and labels.
        return new DataTemplate(() =>
        {
            TapGestureRecognizer tapGesture = new TapGestureRecognizer();
            // FindAncestorBindingContext walks up the visual tree to the first element whose
            // BindingContext is a LookupsViewModel. The command therefore comes from the view
            // model, while the parameter bound next comes from the row's own item.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("NavigateToResultsCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(LookupsViewModel))));
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("Entry"));

            // Row 0 (Auto) holds the divider and row 1 (Star) holds the icon and text. Column 0
            // sizes to the icon, column 1 takes the remaining width, and the two are 15 units
            // apart.
            Grid gridLayout = new Grid()
            {
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition() { Height = GridLength.Auto },
                    new RowDefinition() { Height = GridLength.Star }
                },
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition() { Width = GridLength.Auto },
                    new ColumnDefinition() { Width = GridLength.Star}
                },
                ColumnSpacing = 15,
                RowSpacing = 0,
                Margin = new Thickness(0, 0, 0, 10),
                GestureRecognizers =
                {
                    tapGesture
                }
            };

            Label iconLabel = new Label()
            {
                Text = (string)Application.Current!.Resources["clock-rotate-left"],
                FontFamily = "FAS",
                VerticalOptions = LayoutOptions.Center
            };
            // The light-theme colour is passed as null; only the dark theme gets PlaceHolderDark.
            iconLabel.SetAppThemeColor(Label.TextColorProperty, null!, (Color)Application.Current.Resources["PlaceHolderDark"]);

            Grid.SetRow(iconLabel, 1);
            Grid.SetColumn(iconLabel, 0);
            gridLayout.Children.Add(iconLabel);

            Label entryLabel = new Label()
            {
                FontSize = 12,
                VerticalOptions = LayoutOptions.Center,
            };
            entryLabel.SetBinding(Label.TextProperty, new Binding("Entry"));
            entryLabel.SetAppThemeColor(Label.TextColorProperty, (Color)Application.Current!.Resources["NorviraPrimary"], (Color)Application.Current.Resources["White"]);

            Grid.SetRow(entryLabel, 1);
            Grid.SetColumn(entryLabel, 1);
            gridLayout.Children.Add(entryLabel);
            

            // Y1 equals Y2, so the line is horizontal and 200 units long whatever the row's width.
            // The cast throws if LineTheme is not a Style.
            Line line = new Line()
            {
                VerticalOptions = LayoutOptions.Center,
                X1 = 0,
                X2 = 200,
                Y1 = 0,
                Y2 = 0,
                Style = (Style)Application.Current!.Resources["LineTheme"]
            };

            Grid.SetRow(line, 0);
            // Spanning both columns starts the divider above the icon column as well.
            Grid.SetColumnSpan(line, 2);
            gridLayout.Children.Add(line);
            
            return gridLayout;
        });
    }
}
