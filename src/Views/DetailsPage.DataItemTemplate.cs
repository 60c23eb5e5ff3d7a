/*
 * Builds in code the template for one data item on the details page. It is a word-wrapped label
 * bound to the item's Data and colored by app theme. Tapping it runs the page view model's
 * LookupItemInWebpageCommand with the item's URI. FindResource looks a key up in the page's
 * resources and then the application's, so the template's style and colors can come from either.
 */
using LookupsMobileAppV2.Interfaces;
using LookupsMobileAppV2.Models;
using LookupsMobileAppV2.ViewModels;

namespace LookupsMobileAppV2.Views
{
    public partial class DetailsPage : ContentPage, ISearchBarEntry
    {
        public bool CheckFocus = false;
        public string SearchText { get; set; }

        private DataTemplate CreateDataItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var tapGesture = new TapGestureRecognizer();
                // The command sits on the DetailsViewModel found up the visual tree, because the
                // template's own binding context is the item whose Data and URI it binds.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("LookupItemInWebpageCommand",
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(DetailsViewModel))));
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("URI"));

                var label = new Label
                {
                    Style = FindResource("ItemLabelStyle") as Style,
                    LineBreakMode = LineBreakMode.WordWrap,
                    Margin = new Thickness(0, 0, 0, 10)
                };
                label.SetBinding(Label.TextProperty, new Binding("Data"));
                // The light theme uses LookupsPrimary and the dark theme uses LinkDark.
                label.SetAppThemeColor(Label.TextColorProperty,
                    FindResource("LookupsPrimary") as Color,
                    FindResource("LinkDark") as Color);
                label.GestureRecognizers.Add(tapGesture);

                var grid = new Grid
                {
                    RowSpacing = 8,
                    RowDefinitions = { new RowDefinition() },
                    ColumnDefinitions = { new ColumnDefinition() }
                };
                grid.Add(label, 0, 0);

                var layout = new VerticalStackLayout
                {
                    Margin = new Thickness(0, 6, 0, 0),
                    Padding = new Thickness(0, 4, 0, 20)
                };
                layout.Children.Add(grid);

                return layout;
            });
        }

        private object FindResource(string key)
        {
            // Page resources are checked first, so a page key hides an application key of the same
            // name.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;

            // A key found in neither dictionary gives null.
            return null;
        }
    }
}
