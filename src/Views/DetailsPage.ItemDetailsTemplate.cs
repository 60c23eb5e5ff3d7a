/*
 * Builds in code a fuller item template for the details page. It stacks the item's name, data and
 * URI, makes the URI label open the link through the page view model, and shows a map button only
 * when the item can link to a map.
 */
using LookupsMobileAppV2.Interfaces;
using LookupsMobileAppV2.Models;
using LookupsMobileAppV2.ViewModels;

namespace LookupsMobileAppV2.Views;

public partial class DetailsPage : ContentPage, ISearchBarEntry
{
    /// <summary>
    /// This method is static because, unlike the other item templates, it reads no page resources.
    /// </summary>
    private static DataTemplate CreateItemDetailsTemplate()
    {
        return new DataTemplate(() =>
        {
            var nameLabel = new Label();
            nameLabel.SetBinding(Label.TextProperty, nameof(Item.Name));

            var dataLabel = new Label();
            dataLabel.SetBinding(Label.TextProperty, nameof(Item.Data));

            var uriLabel = new Label();
            uriLabel.SetBinding(Label.TextProperty, nameof(Item.URI));

            var lookupTap = new TapGestureRecognizer();
            lookupTap.SetBinding(TapGestureRecognizer.CommandProperty,
                new Binding(nameof(DetailsViewModel.LookupItemInWebpageCommand),
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(DetailsViewModel))));
            lookupTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, nameof(Item.URI));
            uriLabel.GestureRecognizers.Add(lookupTap);

            var mapButton = new Button();
            mapButton.SetBinding(VisualElement.IsVisibleProperty, nameof(Item.CanLinkToMap));
            mapButton.SetBinding(Button.CommandProperty,
                new Binding(nameof(DetailsViewModel.OpenMapAppCommand),
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(DetailsViewModel))));
            // The "." path passes the whole Item to OpenMapAppCommand as its parameter, not a
            // single field.
            mapButton.SetBinding(Button.CommandParameterProperty, ".");

            return new VerticalStackLayout
            {
                Children = { nameLabel, dataLabel, uriLabel, mapButton }
            };
        });
    }
} // end class
