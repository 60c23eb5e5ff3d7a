/*
 * Builds a template whose content is a vertical CollectionView of records, visible only while
 * ResponseIsGood is true. Items come from Records, and each row is drawn with the "resultsContent"
 * template. IsEntryFocused is a plain auto-property, so setting it raises no change notification.
 */
using System.Collections.ObjectModel;
using LookupsMobileAppV2.Models;
using CommunityToolkit.Mvvm.Messaging;
using LookupsMobileAppV2.ViewModels;
using LookupsMobileAppV2.Interfaces;
using LookupsMobileAppV2.Controls;

namespace LookupsMobileAppV2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResultsPage : ContentPage, ISearchBarEntry
    {
        #region Methods

        /*  Builds the list of records shown while the response is good. Each row uses the resultsContent template */
        private DataTemplate CreateResultsListTemplate()
        {
            return new DataTemplate(() =>
            {
                CollectionView resultsList = new CollectionView
                {
                    ItemsLayout = LinearItemsLayout.Vertical,
                    Margin = new Thickness(0, 10, 0, 0),
                    VerticalScrollBarVisibility = ScrollBarVisibility.Always
                };

                // These lambda bindings have no source and are typed to ResultsViewModel, so they
                // resolve only when the inherited BindingContext is that view model.
                resultsList.SetBinding(VisualElement.IsVisibleProperty, static (ResultsViewModel viewModel) => viewModel.ResponseIsGood);
                resultsList.SetBinding(ItemsView.ItemsSourceProperty, static (ResultsViewModel viewModel) => viewModel.Records);

                object resultsContent = null;
                // The lookup checks the page first, then the application. If neither holds the
                // key, or the value is not a DataTemplate, ItemTemplate is set to null.
                if (!Resources.TryGetValue("resultsContent", out resultsContent))
                    Application.Current?.Resources.TryGetValue("resultsContent", out resultsContent);
                resultsList.ItemTemplate = resultsContent as DataTemplate;

                return resultsList;
            });
        }

        #endregion //Methods

        #region Properties

        public bool IsEntryFocused { get; set; } = false;
        #endregion //Properties

    }
}
