/*
 * Builds the two-column row that shows an item's name and data on the results page, shown only
 * while the bound item's InCardBool is true. The label styles are looked up by key, first in the
 * page's resources and then in the application's.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using LookupsMobileAppV2.Models;

namespace LookupsMobileAppV2.Views
{
	public partial class ResultsPage : ContentPage, LookupsMobileAppV2.Interfaces.ISearchBarEntry
	{
		private View CreateItemDetailView()
		{
			var layout = new VerticalStackLayout
			{
				Margin = new Thickness(0, 6, 0, 0)
			};
			// The binding resolves against whichever item becomes the binding context, so the row
			// hides while that item's InCardBool is false.
			layout.SetBinding(VisualElement.IsVisibleProperty, nameof(Item.InCardBool));

			var grid = new Grid
			{
				RowSpacing = 6
			};
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			grid.ColumnDefinitions.Add(new ColumnDefinition());
			grid.ColumnDefinitions.Add(new ColumnDefinition());

			var nameLabel = new Label
			{
				FontSize = 12,
				Margin = new Thickness(5, 0, 0, 0),
				FontFamily = "RobotoBold"
			};
			Grid.SetRow(nameLabel, 0);
			Grid.SetColumn(nameLabel, 0);
			nameLabel.SetBinding(Label.TextProperty, nameof(Item.Name));
			// Because FontSize is set locally, it wins over any font size in the style. A missing
			// key yields a null Style.
			nameLabel.Style = FindStaticResource("ItemLabelStyle") as Style;
			grid.Children.Add(nameLabel);

			var dataLabel = new Label
			{
				FontSize = 12
			};
			Grid.SetRow(dataLabel, 0);
			Grid.SetColumn(dataLabel, 1);
			dataLabel.SetBinding(Label.TextProperty, nameof(Item.Data));
			dataLabel.Style = FindStaticResource("ItemLabelStyle") as Style;
			grid.Children.Add(dataLabel);

			layout.Children.Add(grid);
			return layout;
		}

		private object FindStaticResource(string key)
		{
			// The page is checked first, so a page-level key shadows an application-level one.
			if (Resources != null && Resources.TryGetValue(key, out var value))
			{
				return value;
			}
			if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
			{
				return value;
			}
			return null;
		}
	}
}
