/*
 * Builds each row of the search-history list in code: a label showing a search entry's text,
 * coloured by app theme, that runs the settings view model's results command with that text when
 * tapped.
 */
using LookupsMobileAppV2.Models;
using LookupsMobileAppV2.ViewModels;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace LookupsMobileAppV2.Views;

public partial class SettingsPage
{
    private sealed class SearchHistoryItemTemplate
    {
        internal SettingsPage root;

        internal object LoadDataTemplate()
        {
            var label = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 0, 0, 5),
                MaxLines = 2,
                FontSize = 13,
                LineBreakMode = LineBreakMode.TailTruncation
            };

            label.SetBinding(Label.TextProperty, new Binding(nameof(SearchEntry.Entry)));
            // Light theme takes "DetailsText" and dark takes "PlaceHolderDark"; a missing key
            // yields null.
            label.SetAppTheme<object>(Label.TextColorProperty, FindResource("DetailsText"), FindResource("PlaceHolderDark"));

            var tapGesture = new TapGestureRecognizer();
            // The row's binding context is the SearchEntry, so the command is looked up on the
            // nearest ancestor whose binding context is a SettingsViewModel.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                new Binding(nameof(SettingsViewModel.PopAndNavigateToResultsCommand),
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(SettingsViewModel))));
            // The tapped entry's text becomes the command parameter.
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(nameof(SearchEntry.Entry)));
            label.GestureRecognizers.Add(tapGesture);

            return label;
        }

        private static object FindResource(string key)
        {
            // Returns null when there is no current application or the key is absent.
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var value))
                return value;
            return null;
        }
    }
}
