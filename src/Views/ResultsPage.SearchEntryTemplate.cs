/*
 * Builds the results page and a code-built item template for past search entries. The constructor
 * binds the page to the injected view model. Each templated item shows a divider above a clock
 * icon and the entry text, and tapping it runs the view model's navigation command with that
 * entry. Colors, styles and glyphs come through FindResource, which searches page resources before
 * application resources.
 */
using LookupsMobileAppV2.Interfaces;
using LookupsMobileAppV2.Models;
using LookupsMobileAppV2.ViewModels;
using Microsoft.Maui.Controls.Shapes;

namespace LookupsMobileAppV2.Views;

public partial class ResultsPage : ContentPage,ISearchBarEntry
{
	public ResultsPage(LookupsViewModel lookupsviewmodel)
	{
		InitializeComponent();
        BindingContext = lookupsviewmodel;
    }

    private DataTemplate CreateSearchEntryTemplate()
    {
        // The factory builds a new grid, with its own gesture recognizer, each time the template
        // is realized.
        return new DataTemplate(() =>
        {
            var grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Star)
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Star)
                },
                ColumnSpacing = 15,
                RowSpacing = 0,
                Margin = new Thickness(0, 0, 0, 10)
            };

            var tapGesture = new TapGestureRecognizer();
            // Item bindings resolve against the SearchEntry, so the command is found by walking up
            // to the nearest ancestor whose BindingContext is a LookupsViewModel.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                new Binding(nameof(LookupsViewModel.NavigateToResultsCommand),
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(LookupsViewModel))));
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(nameof(SearchEntry.Entry)));
            grid.GestureRecognizers.Add(tapGesture);

            var historyIcon = new Label
            {
                FontSize = 12,
                Text = FindResource("clock-rotate-left") as string,
                FontFamily = "FAS",
                VerticalOptions = LayoutOptions.Center
            };
            // Only the dark theme gets a resource color here; the light value is null.
            historyIcon.SetAppTheme<object>(Label.TextColorProperty, null, FindResource("PlaceHolderDark"));
            Grid.SetRow(historyIcon, 1);
            Grid.SetColumn(historyIcon, 0);
            grid.Children.Add(historyIcon);

            var entryLabel = new Label
            {
                FontSize = 12,
                VerticalOptions = LayoutOptions.Center
            };
            entryLabel.SetBinding(Label.TextProperty, new Binding(nameof(SearchEntry.Entry)));
            entryLabel.SetAppTheme<object>(Label.TextColorProperty, FindResource("LookupsPrimary"), FindResource("White"));
            Grid.SetRow(entryLabel, 1);
            Grid.SetColumn(entryLabel, 1);
            grid.Children.Add(entryLabel);

            var divider = new Line
            {
                Style = FindResource("LineTheme") as Style,
                VerticalOptions = LayoutOptions.Center,
                X1 = 0,
                X2 = 200,
                Y1 = 0,
                Y2 = 0
            };
            // Row 0 holds only the divider, which spans both columns and so sits above the icon
            // and the text.
            Grid.SetRow(divider, 0);
            Grid.SetColumnSpan(divider, 2);
            grid.Children.Add(divider);

            return grid;
        });
    }

    private object FindResource(string key)
    {
        // Page resources are checked first, so a page key shadows an application key of the same
        // name; an unknown key yields null.
        if (Resources.TryGetValue(key, out var value))
            return value;
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;
        return null;
    }
}
