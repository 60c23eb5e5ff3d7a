/*
 * Builds the card template for one lookup record on ResultsPage. A rounded outer border holds a
 * header (title and show/hide chevron), a collapsible list of the record's first items, a "View
 * <Category> Details" link and a "Powered By" product panel. Bindings without a source read the
 * record itself. Commands and ProductFrameVisible use ViewModelSource to reach the ancestor
 * ResultsViewModel. Resources are read once, when each card is built, through
 * LookupStaticResource. Each card gets its own NameScope, so the chevron's name can be registered
 * once per card.
 */
using LookupsMobileAppV2.Interfaces;
using LookupsMobileAppV2.ViewModels;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Shapes;

namespace LookupsMobileAppV2.Views;

public partial class ResultsPage : ContentPage, ISearchBarEntry
{
	private DataTemplate CreateLookupsRecordTemplate()
	{
		return new DataTemplate(() =>
		{
			// A new RelativeBindingSource is made on each call. It resolves to the nearest
			// ancestor whose BindingContext is a ResultsViewModel, so record bindings and
			// view-model commands can sit side by side in one card.
			RelativeBindingSource ViewModelSource() =>
				new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ResultsViewModel));

			var cardLayout = new VerticalStackLayout();
			var nameScope = new NameScope();
			// Registering the same name twice in one NameScope throws. A scope per card lets every
			// card register "ShowHideLabel".
			NameScope.SetNameScope(cardLayout, nameScope);

			var outerBorder = new Border
			{
				Margin = new Thickness(20, 10, 20, 10),
			};
			// SetValue applies the resource object once. Unlike SetDynamicResource it will not
			// follow later resource changes, and a missing key sets the style to null.
			outerBorder.SetValue(VisualElement.StyleProperty, LookupStaticResource("OuterBorderTheme"));
			outerBorder.Padding = new Thickness(10, 10, 10, 10);
			outerBorder.ZIndex = 1;
			outerBorder.StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(10) };

			var cardContent = new VerticalStackLayout();

			// The 90* and 10* columns split the width 9:1; on a 300-unit width, the title gets 270
			// and the chevron 30. Both labels use row 0.
			var headerGrid = new Grid
			{
				RowDefinitions =
				{
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Star)
				},
				ColumnDefinitions =
				{
					new ColumnDefinition(new GridLength(90, GridUnitType.Star)),
					new ColumnDefinition(new GridLength(10, GridUnitType.Star))
				}
			};

			var titleLabel = new Label();
			Grid.SetColumn(titleLabel, 0);
			titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
			titleLabel.FontSize = 16;
			titleLabel.FontFamily = "RobotoBold";
			titleLabel.SetValue(VisualElement.StyleProperty, LookupStaticResource("SubHeaderLabelFormat"));
			titleLabel.Margin = new Thickness(0, 0, 0, 10);
			headerGrid.Children.Add(titleLabel);

			var showHideLabel = new Label { StyleId = "ShowHideLabel" };
			((INameScope)nameScope).RegisterName("ShowHideLabel", showHideLabel);
			Grid.SetColumn(showHideLabel, 1);
			showHideLabel.SetValue(Label.TextProperty, LookupStaticResource("angle-down"));
			showHideLabel.FontFamily = "FAS";
			showHideLabel.FontSize = 20;
			showHideLabel.SetValue(VisualElement.StyleProperty, LookupStaticResource("SubHeaderLabelFormat"));
			var showHideTap = new TapGestureRecognizer();
			// One tap both raises ShowHide_Tapped and runs ToggleCardVisibilityCommand. The
			// command's parameter is "." — the record the card is bound to.
			showHideTap.Tapped += ShowHide_Tapped;
			showHideTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ToggleCardVisibilityCommand", source: ViewModelSource()));
			showHideTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
			showHideLabel.GestureRecognizers.Add(showHideTap);
			headerGrid.Children.Add(showHideLabel);
			cardContent.Children.Add(headerGrid);

			var itemsLayout = new VerticalStackLayout();
			// When the record's CardIsVisible is false, the item list is hidden and the card
			// shrinks to its header, link and product panel.
			itemsLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("CardIsVisible"));
			itemsLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("FirstNItems"));
			// The selector chooses a template for each item in FirstNItems; if the key is missing,
			// null is set.
			itemsLayout.SetValue(BindableLayout.ItemTemplateSelectorProperty, LookupStaticResource("lookupRecordItemsSelector"));
			cardContent.Children.Add(itemsLayout);

			var detailsLabel = new Label
			{
				Margin = new Thickness(0, 20, 0, 0),
				IsEnabled = true,
				ZIndex = 10
			};
			// The four spans read "View ", the bound Category, " Details " and the angle-right
			// glyph.
			var detailsText = new FormattedString();

			var viewSpan = new Span { Text = "View ", FontSize = 14, FontFamily = "RobotoBold" };
			viewSpan.SetValue(Span.StyleProperty, LookupStaticResource("SubHeaderLabelFormat"));
			detailsText.Spans.Add(viewSpan);

			var categorySpan = new Span();
			categorySpan.SetBinding(Span.TextProperty, new Binding("Category"));
			categorySpan.FontSize = 14;
			categorySpan.FontFamily = "RobotoBold";
			categorySpan.SetValue(Span.StyleProperty, LookupStaticResource("SubHeaderLabelFormat"));
			detailsText.Spans.Add(categorySpan);

			var detailsSpan = new Span { Text = " Details ", FontSize = 14, FontFamily = "RobotoBold" };
			detailsSpan.SetValue(Span.StyleProperty, LookupStaticResource("SubHeaderLabelFormat"));
			detailsText.Spans.Add(detailsSpan);

			var arrowSpan = new Span();
			arrowSpan.SetValue(Span.TextProperty, LookupStaticResource("angle-right"));
			arrowSpan.FontFamily = "FAS";
			arrowSpan.FontSize = 15;
			arrowSpan.SetValue(Span.StyleProperty, LookupStaticResource("SubHeaderLabelFormat"));
			detailsText.Spans.Add(arrowSpan);

			detailsLabel.FormattedText = detailsText;
			var detailsTap = new TapGestureRecognizer();
			detailsTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("GoToDetailsPageCommand", source: ViewModelSource()));
			// The details command receives only the record's Category, not the whole record.
			detailsTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("Category"));
			detailsLabel.GestureRecognizers.Add(detailsTap);
			cardContent.Children.Add(detailsLabel);

			var productBorder = new Border();
			// SetAppTheme uses the first value in the light theme and the second in the dark
			// theme.
			productBorder.SetAppTheme<object?>(VisualElement.BackgroundProperty, LookupStaticResource("ProductFrame"), LookupStaticResource("PrimaryDark"));
			productBorder.WidthRequest = 320;
			productBorder.HeightRequest = 70;
			productBorder.ZIndex = 3;
			productBorder.SetAppTheme<object?>(Border.StrokeProperty, LookupStaticResource("ProductFrameBorder"), LookupStaticResource("PrimaryDark"));
			// Visibility is bound to the view model rather than the record, so the product panel
			// shows or hides on every card together.
			productBorder.SetBinding(VisualElement.IsVisibleProperty, new Binding("ProductFrameVisible", source: ViewModelSource()));
			productBorder.Margin = new Thickness(10, 10, 10, 0);
			productBorder.Padding = new Thickness(20);
			productBorder.StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(5) };

			// The negative top and bottom margins pull the grid into the border's 20-unit padding,
			// fitting it inside the 70-unit height.
			var productGrid = new Grid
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
				ColumnSpacing = 10,
				Margin = new Thickness(0, -14, 0, -12),
				ZIndex = 4
			};

			var productImage = new Image();
			Grid.SetRow(productImage, 0);
			Grid.SetColumn(productImage, 0);
			// The image spans both rows, so "Powered By" and the product name stack beside it.
			Grid.SetRowSpan(productImage, 2);
			productImage.SetBinding(Image.SourceProperty, new Binding("ProductImage"));
			productImage.HeightRequest = 30;
			productImage.WidthRequest = 30;
			productImage.Margin = new Thickness(0, -10, 0, 0);
			productGrid.Children.Add(productImage);

			var poweredByLabel = new Label();
			Grid.SetRow(poweredByLabel, 0);
			Grid.SetColumn(poweredByLabel, 1);
			poweredByLabel.Text = "Powered By";
			poweredByLabel.FontSize = 10;
			poweredByLabel.SetAppTheme<object?>(Label.TextColorProperty, LookupStaticResource("PoweredText"), LookupStaticResource("White"));
			poweredByLabel.FontFamily = "RobotoBold";
			productGrid.Children.Add(poweredByLabel);

			var productLabel = new Label();
			Grid.SetRow(productLabel, 1);
			Grid.SetColumn(productLabel, 1);
			productLabel.SetBinding(Label.TextProperty, new Binding("Product"));
			productLabel.FontSize = 11;
			productLabel.SetValue(VisualElement.StyleProperty, LookupStaticResource("LinkLabelTheme"));
			productLabel.FontFamily = "RobotoBold";
			var productTap = new TapGestureRecognizer();
			productTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("GoToProductWebPageCommand", source: ViewModelSource()));
			productTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("ProductURI"));
			productLabel.GestureRecognizers.Add(productTap);
			productGrid.Children.Add(productLabel);

			productBorder.Content = productGrid;
			cardContent.Children.Add(productBorder);

			outerBorder.Content = cardContent;
			cardLayout.Children.Add(outerBorder);
			return cardLayout;
		});
	}

	/// <summary>
	/// Page resources win over application resources. A null Application.Current makes the
	/// comparison false, so the method falls through to null instead of throwing.
	/// </summary>
	private object? LookupStaticResource(string key)
	{
		if (Resources.TryGetValue(key, out var value))
			return value;
		if (Application.Current?.Resources.TryGetValue(key, out value) == true)
			return value;
		return null;
	}
}
