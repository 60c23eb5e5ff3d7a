/*
 * Builds in code the data template for the results area. It is a scroll view holding a vertical
 * stack whose children come from the view model's Records through the "resultsContent" item
 * template. The scroll view is visible only while ResponseIsGood is true.
 */
using LookupsMobileAppV2.Controls;
using LookupsMobileAppV2.Interfaces;
using LookupsMobileAppV2.ViewModels;

namespace LookupsMobileAppV2.Views;

public partial class ResultsPage : ContentPage, ISearchBarEntry
{
    #region Data Member Implementations
    public bool SearchBarIsExpanded { get; set; }

    private string twilioNumFound = "";

    public string SelectedRecordTwilioNum { get; set; }
    #endregion

    #region Results Template
    private DataTemplate CreateResultsScrollTemplate()
    {
        return new DataTemplate(() =>
        {
            var recordsLayout = new VerticalStackLayout
            {
                Margin = new Thickness(0, 10, 0, 0)
            };
            recordsLayout.SetBinding(BindableLayout.ItemsSourceProperty, nameof(ResultsViewModel.Records));

            object itemTemplate = null;
            // The page's own resources are searched first. The application's dictionary is tried
            // only when "resultsContent" is missing there, and if neither has it the item template
            // stays null.
            if (!Resources.TryGetValue("resultsContent", out itemTemplate))
                Application.Current?.Resources.TryGetValue("resultsContent", out itemTemplate);
            recordsLayout.SetValue(BindableLayout.ItemTemplateProperty, itemTemplate);

            var resultsScrollView = new FixedScrollView
            {
                Content = recordsLayout
            };
            resultsScrollView.SetBinding(IsVisibleProperty, nameof(ResultsViewModel.ResponseIsGood));

            return resultsScrollView;
        });
    }
    #endregion
}
