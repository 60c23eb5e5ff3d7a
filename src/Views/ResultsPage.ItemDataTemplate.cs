/*
 * Declares state shared across the ResultsPage partials: the view model, a specimen-info flag and
 * two navigation events. It also builds a plain item template. That template is a one-row grid
 * with a label bound to Item.Data, wrapped in a margined stack whose visibility follows
 * InCardBool. OnItemTapped raises ToSecondPage.
 */
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using LookupsMobileAppV2.Models;
using LookupsMobileAppV2.Services;
using LookupsMobileAppV2.ViewModels;
using System.Text.Json;
using Microsoft.Maui.Graphics;
using LookupsMobileAppV2.Interfaces;

namespace LookupsMobileAppV2.Views
{
    public partial class ResultsPage : ContentPage, ISearchBarEntry
    {
        private ResultsViewModel viewModel;      

        // Track whether specimen info visibility is currently inverted
        private bool _specimenInfoInverted = false;

        /// <summary>
        /// Raised with no arguments by OnItemTapped. The event is null while nothing is subscribed,
        /// which is why it is invoked with ?.
        /// </summary>
        public event Action? ToSecondPage;
        public event Action? ToThirdPage;

        // ── Item data template ──────────────────────────────────────────────────────────────

        private DataTemplate CreateItemDataTemplate() => new DataTemplate(() =>
        {
            var dataLabel = new Label();
            Grid.SetRow(dataLabel, 0);
            Grid.SetColumnSpan(dataLabel, 2);
            dataLabel.SetBinding(Label.TextProperty, nameof(Item.Data));
            // SetDynamicResource keeps the style tied to the key, so replacing ItemLabelStyle in
            // resources restyles rows that already exist.
            dataLabel.SetDynamicResource(VisualElement.StyleProperty, "ItemLabelStyle");

            var grid = new Grid
            {
                RowSpacing = 6,
                RowDefinitions = { new RowDefinition(GridLength.Auto) },
                ColumnDefinitions = { new ColumnDefinition() }
            };
            grid.Children.Add(dataLabel);

            var layout = new VerticalStackLayout
            {
                Margin = new Thickness(0, 6, 0, 0)
            };
            // Rows stay hidden unless the item's InCardBool is true.
            layout.SetBinding(VisualElement.IsVisibleProperty, nameof(Item.InCardBool));
            layout.Children.Add(grid);
            return layout;
        });

        // ── Navigation events ───────────────────────────────────────────────────────────────

        private void OnItemTapped(object sender, TappedEventArgs e) => ToSecondPage?.Invoke();
    }

}
