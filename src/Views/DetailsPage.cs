/*
 * Builds, in code, the item template for a details list: each row shows an item's name, its data
 * value, an optional map button and a separator line. The row's own controls bind to the item,
 * while their commands bind to a DetailsViewModel found by searching up the visual tree for an
 * ancestor with that binding context. Light and dark colours come from AppThemeBindingExtension,
 * evaluated outside XAML through a small service provider that supplies the target object and
 * property.
 */
using System;
using LookupsMobileAppV2.Models;
using LookupsMobileAppV2.ViewModels;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace LookupsMobileAppV2.Views;

public partial class DetailsPage : ContentPage, LookupsMobileAppV2.Interfaces.ISearchBarEntry
{
    /// <summary>
    /// The factory lambda runs for each realised row, so every row gets its own controls and
    /// bindings, and the resources are looked up again each time.
    /// </summary>
    private DataTemplate CreateItemTemplate()
    {
        return new DataTemplate(() =>
        {
            var nameLabel = new Label
            {
                FontSize = 12,
                Margin = new Thickness(5, 0, 0, 0),
                FontFamily = "RobotoBold",
                Style = FindResource("ItemLabelStyle") as Style,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(nameLabel, 0);
            Grid.SetColumn(nameLabel, 0);
            nameLabel.SetBinding(Label.TextProperty, new Binding(nameof(Item.Name)));

            var dataLabel = new Label
            {
                FontSize = 12,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                MaxLines = 2,
                Style = FindResource("ItemLabelStyle") as Style
            };
            dataLabel.SetBinding(Label.TextProperty, new Binding(nameof(Item.Data)));
            // The default text colour follows the app theme, switching between the light and dark
            // resources.
            dataLabel.SetBinding(Label.TextColorProperty,
                CreateThemeBinding(dataLabel, Label.TextColorProperty, FindResource("LookupsPrimary"), FindResource("LinkDark")));

            // Values without a web address are shown as plain text.
            var noLinkSetter = new Setter { Property = Label.TextColorProperty };
            // The setter's value is itself a theme binding, so plain text also follows the theme;
            // the setter is passed as the binding target.
            noLinkSetter.Value = CreateThemeBinding(noLinkSetter, Label.TextColorProperty, FindResource("DetailsText"), FindResource("White"));
            // When the item's URI equals the empty string, this trigger replaces the
            // theme-dependent default colour with the plain-text colour.
            var noLinkTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding(nameof(Item.URI)),
                Value = ""
            };
            noLinkTrigger.Setters.Add(noLinkSetter);
            dataLabel.Triggers.Add(noLinkTrigger);

            var lookupTap = new TapGestureRecognizer();
            // The row's binding context is the Item, so the command must come from the ancestor's
            // DetailsViewModel; the tap passes the item's URI as the parameter.
            lookupTap.SetBinding(TapGestureRecognizer.CommandProperty,
                new Binding(nameof(DetailsViewModel.LookupItemInWebpageCommand), source: CreateViewModelSource()));
            lookupTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(nameof(Item.URI)));
            dataLabel.GestureRecognizers.Add(lookupTap);

            var mapButton = new Button
            {
                Style = FindResource("LinkLabelTheme") as Style,
                Text = "View In Map App",
                FontSize = 12,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(5, 0, 0, 0),
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.Start,
                Background = Brush.Transparent,
                WidthRequest = 180,
                Padding = new Thickness(0)
            };
            Grid.SetRow(mapButton, 1);
            Grid.SetColumn(mapButton, 1);
            // The button is shown only while the item's CanLinkToMap is true.
            mapButton.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(Item.CanLinkToMap)));
            mapButton.SetBinding(Button.CommandProperty,
                new Binding(nameof(DetailsViewModel.OpenMapAppCommand), source: CreateViewModelSource()));
            // "." binds the whole item, not one property, as the command parameter.
            mapButton.SetBinding(Button.CommandParameterProperty, new Binding("."));

            var valueStack = new VerticalStackLayout
            {
                Children = { dataLabel, mapButton }
            };
            Grid.SetRow(valueStack, 0);
            Grid.SetColumn(valueStack, 1);

            // The separator occupies row 2 and spans both columns.
            var separator = new Microsoft.Maui.Controls.Shapes.Line
            {
                X1 = 0,
                X2 = 200,
                Y1 = 0,
                Y2 = 0,
                Style = FindResource("LineTheme") as Style
            };
            Grid.SetRow(separator, 2);
            Grid.SetColumn(separator, 0);
            Grid.SetColumnSpan(separator, 2);

            // The first row and both columns share the remaining space, and the second row sizes
            // to its content. The third row is fixed at one unit high for the separator.
            var grid = new Grid
            {
                RowSpacing = 8,
                RowDefinitions =
                {
                    new RowDefinition(),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(new GridLength(1))
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition(),
                    new ColumnDefinition()
                }
            };
            grid.Children.Add(nameLabel);
            grid.Children.Add(valueStack);
            grid.Children.Add(separator);

            return new VerticalStackLayout
            {
                Margin = new Thickness(0, 6, 0, 0),
                Padding = new Thickness(0, 4, 0, 4),
                Children = { grid }
            };
        });
    }

    /// <summary>
    /// Each call returns a new source, which matches the nearest ancestor whose binding context is
    /// a DetailsViewModel.
    /// </summary>
    private static RelativeBindingSource CreateViewModelSource()
    {
        return new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(DetailsViewModel));
    }

    /// <summary>
    /// This returns a BindingBase holding both values, so callers can pass it to SetBinding or use
    /// it as a setter value.
    /// </summary>
    private static BindingBase CreateThemeBinding(object target, BindableProperty property, object light, object dark)
    {
        var extension = new AppThemeBindingExtension { Light = light, Dark = dark };
        // ProvideValue reads the target object and property from the service provider, so
        // ThemeValueTarget supplies them here.
        return ((IMarkupExtension<BindingBase>)extension).ProvideValue(new ThemeValueTarget(target, property));
    }

    /// <summary>
    /// A minimal service provider that answers with itself.
    /// </summary>
    private sealed class ThemeValueTarget : IServiceProvider, IProvideValueTarget
    {
        public ThemeValueTarget(object targetObject, object targetProperty)
        {
            TargetObject = targetObject;
            TargetProperty = targetProperty;
        }

        public object TargetObject { get; }

        public object TargetProperty { get; }

        public object GetService(Type serviceType)
        {
            // Any service other than IProvideValueTarget gets null.
            return serviceType == typeof(IProvideValueTarget) ? this : null;
        }
    }
}
