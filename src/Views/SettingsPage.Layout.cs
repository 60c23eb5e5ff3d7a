/*
 * Builds the settings page in code, binding its controls and tap commands to property paths on the
 * page's binding context.
 */
using LookupsMobileAppV2.Controls;
using Shapes = Microsoft.Maui.Controls.Shapes;

namespace LookupsMobileAppV2.Views;

public partial class SettingsPage : ContentPage
{
    /// <summary>
    /// MemberNotNull lets callers rely on countryPicker and searchHistory being assigned once this
    /// method returns.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(countryPicker))]
    [global::System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(searchHistory))]
    private void InitializeComponent()
    {
        Title = "Lookups Settings";

        var layout = new VerticalStackLayout { Padding = new Thickness(20, 10, 20, 10) };
        layout.SetAppTheme(VisualElement.BackgroundColorProperty, (object?)null, GetResource("PrimaryDark"));

        // Country selection
        var countryLabel = new Label
        {
            Text = "Country for Location-based Lookups",
            Margin = new Thickness(0, 20, 0, 20),
            FontSize = 18,
            FontFamily = "RobotoBold"
        };
        countryLabel.SetAppTheme(Label.TextColorProperty, GetResource("PoweredText"), GetResource("White"));
        layout.Children.Add(countryLabel);

        var countryPickerFrame = new Border
        {
            Padding = new Thickness(10, 5, 20, 11),
            StrokeShape = new Shapes.RoundRectangle { CornerRadius = new CornerRadius(10, 10, 10, 10) }
        };
        countryPickerFrame.SetValue(VisualElement.StyleProperty, GetResource("OuterBorderTheme"));
        var countryPickerTap = new TapGestureRecognizer();
        countryPickerTap.Tapped += CountryPicker_Tapped;
        countryPickerFrame.GestureRecognizers.Add(countryPickerTap);

        var countrySelectionLayout = new HorizontalStackLayout();

        var iconCountryPicker = new Label
        {
            HorizontalOptions = LayoutOptions.Start,
            FontFamily = "FAS",
            Margin = new Thickness(0, 12, 4, 0),
            FontSize = 20
        };
        iconCountryPicker.SetValue(Label.TextProperty, GetResource("angle-right"));
        iconCountryPicker.SetValue(Label.TextColorProperty, GetResource("PlaceholderText"));
        countrySelectionLayout.Children.Add(iconCountryPicker);

        countryPicker = new Picker { Title = "Select a Country" };
        countryPicker.SetAppTheme(Picker.TextColorProperty, GetResource("DetailsText"), GetResource("PlaceHolderDark"));
        countryPicker.SetBinding(Picker.ItemsSourceProperty, "CountryRecords");
        countryPicker.SetBinding(Picker.SelectedItemProperty, "SelectedCountryRecord");
        countryPicker.ItemDisplayBinding = new Binding("CountryName");
        countryPicker.SelectedIndexChanged += Picker_SelectedIndexChanged;
        countryPicker.FontSize = 16;
        countryPicker.Margin = new Thickness(0, 0, 0, -10);
        countryPicker.WidthRequest = 360;
        countrySelectionLayout.Children.Add(countryPicker);

        countryPickerFrame.Content = countrySelectionLayout;
        layout.Children.Add(countryPickerFrame);

        // Lookups history
        var searchHistoryLayout = new HorizontalStackLayout();

        var searchHistoryLabel = new Label
        {
            Text = "View Lookups History",
            Margin = new Thickness(0, 20, 0, 20),
            FontSize = 18,
            FontFamily = "RobotoBold"
        };
        searchHistoryLabel.SetValue(VisualElement.StyleProperty, GetResource("SubHeaderLabelFormat"));
        searchHistoryLayout.Children.Add(searchHistoryLabel);

        var showHideHistoryLabel = new Label();
        showHideHistoryLabel.SetValue(VisualElement.StyleProperty, GetResource("SubHeaderLabelFormat"));
        showHideHistoryLabel.SetValue(Label.TextProperty, GetResource("angle-down"));
        showHideHistoryLabel.FontFamily = "FAS";
        showHideHistoryLabel.HorizontalOptions = LayoutOptions.End;
        showHideHistoryLabel.Margin = new Thickness(30, 20, 0, 0);
        showHideHistoryLabel.FontSize = 24;
        var searchHistoryTap = new TapGestureRecognizer();
        searchHistoryTap.Tapped += ShowHide_Tapped;
        searchHistoryTap.SetBinding(TapGestureRecognizer.CommandProperty, "ToggleSearchHistoryCommand");
        showHideHistoryLabel.GestureRecognizers.Add(searchHistoryTap);
        searchHistoryLayout.Children.Add(showHideHistoryLabel);
        layout.Children.Add(searchHistoryLayout);

        var searchHistoryFrame = new Border
        {
            Padding = new Thickness(20),
            StrokeShape = new Shapes.RoundRectangle { CornerRadius = new CornerRadius(10, 10, 10, 10) },
            Margin = new Thickness(0, 0, 0, 20)
        };
        searchHistoryFrame.SetValue(VisualElement.StyleProperty, GetResource("OuterBorderTheme"));
        searchHistoryFrame.SetBinding(VisualElement.IsVisibleProperty, "ShowSearchHistory");

        searchHistory = new CollectionView
        {
            HorizontalOptions = LayoutOptions.Start,
            SelectionMode = SelectionMode.Single
        };
        searchHistory.SetBinding(ItemsView.ItemsSourceProperty, "PastQueries");
        searchHistory.ItemTemplate = new DataTemplate(new SearchHistoryItemTemplate { root = this }.LoadDataTemplate);
        searchHistoryFrame.Content = searchHistory;
        layout.Children.Add(searchHistoryFrame);

        var clearHistoryLabel = new Label
        {
            FontSize = 18,
            Margin = new Thickness(0, 0, 0, 10)
        };
        clearHistoryLabel.SetBinding(VisualElement.IsVisibleProperty, "SearchHistoryExists");
        var clearHistoryTap = new TapGestureRecognizer();
        clearHistoryTap.SetBinding(TapGestureRecognizer.CommandProperty, "ClearLookupsHistoryCommand");
        clearHistoryLabel.GestureRecognizers.Add(clearHistoryTap);

        var clearHistoryText = new FormattedString();
        var trashIconSpan = new Span { FontFamily = "FAS" };
        trashIconSpan.SetValue(Span.TextProperty, GetResource("trash-can"));
        trashIconSpan.SetValue(Span.StyleProperty, GetResource("SubHeaderLabelFormat"));
        clearHistoryText.Spans.Add(trashIconSpan);
        var clearHistorySpan = new Span { Text = " Clear Lookups History", FontFamily = "RobotoBold" };
        clearHistorySpan.SetValue(Span.StyleProperty, GetResource("SubHeaderLabelFormat"));
        clearHistoryText.Spans.Add(clearHistorySpan);
        clearHistoryLabel.FormattedText = clearHistoryText;
        layout.Children.Add(clearHistoryLabel);

        // App version
        var versionLine = new Shapes.Line { X1 = 0, X2 = 200, Y1 = 0, Y2 = 0 };
        versionLine.SetAppTheme(VisualElement.BackgroundColorProperty, GetResource("BorderColor"), GetResource("LineDark"));
        layout.Children.Add(versionLine);

        var appVersionLabel = new Label
        {
            FontSize = 18,
            FontFamily = "RobotoBold"
        };
        appVersionLabel.SetValue(VisualElement.StyleProperty, GetResource("LinkLabelTheme"));
        appVersionLabel.Margin = new Thickness(0, 10, 0, 10);

        var appVersionText = new FormattedString();
        var appVersionCaptionSpan = new Span { Text = "App version: ", FontFamily = "RobotoBold" };
        appVersionCaptionSpan.SetAppTheme(Span.TextColorProperty, GetResource("LookupsPrimary"), GetResource("LinkDark"));
        appVersionText.Spans.Add(appVersionCaptionSpan);
        var appVersionValueSpan = new Span { FontFamily = "RobotoBold" };
        appVersionValueSpan.SetBinding(Span.TextProperty, "AppVersion");
        appVersionValueSpan.SetAppTheme(Span.TextColorProperty, GetResource("LookupsPrimary"), GetResource("LinkDark"));
        appVersionText.Spans.Add(appVersionValueSpan);
        appVersionLabel.FormattedText = appVersionText;

        var appVersionLabelTap = new TapGestureRecognizer();
        appVersionLabelTap.SetBinding(TapGestureRecognizer.CommandProperty, "GoToStoreCommand");
        appVersionLabel.GestureRecognizers.Add(appVersionLabelTap);
        layout.Children.Add(appVersionLabel);

        var checkVersionLabel = new Label
        {
            Text = "Tap here to check latest version",
            FontSize = 12,
            Margin = new Thickness(0, 5, 0, 5)
        };
        checkVersionLabel.SetAppTheme(Label.TextColorProperty, GetResource("DetailsText"), GetResource("PlaceHolderDark"));
        checkVersionLabel.SetBinding(VisualElement.IsVisibleProperty, "CanCheckLatestVersion");
        var checkVersionTap = new TapGestureRecognizer();
        checkVersionTap.SetBinding(TapGestureRecognizer.CommandProperty, "GoToStoreCommand");
        checkVersionLabel.GestureRecognizers.Add(checkVersionTap);
        layout.Children.Add(checkVersionLabel);

        // Links
        layout.Children.Add(CreateLinkLabel("Help us improve", "GoToFeedbackPageCommand", null));
        layout.Children.Add(CreateLinkLabel("About Norvira", "GoToWebPageCommand", "https://www.norvira.example/company/about"));
        layout.Children.Add(CreateLinkLabel("Contact Norvira", "GoToWebPageCommand", "https://norvira.example/company/contact"));
        layout.Children.Add(CreateLinkLabel("Privacy Policy", "GoToWebPageCommand", "https://norvira.example/privacy-policy"));
        layout.Children.Add(CreateLinkLabel("Terms of Use", "GoToWebPageCommand", "https://norvira.example/terms"));
        layout.Children.Add(CreateLinkLabel("Norvira Websites", "GoToNorviraPageCommand", null));

        var scrollView = new FixedScrollView { Content = layout };
        Content = scrollView;

        Label CreateLinkLabel(string text, string commandPath, string? commandParameter)
        {
            var label = new Label
            {
                Text = text,
                Margin = new Thickness(0, 5, 0, 5),
                FontSize = 18,
                FontFamily = "RobotoBold"
            };
            label.SetValue(VisualElement.StyleProperty, GetResource("LinkLabelTheme"));

            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            if (commandParameter != null)
            {
                tap.CommandParameter = commandParameter;
            }
            label.GestureRecognizers.Add(tap);
            return label;
        }
    }

    /// <summary>
    /// Yields null when there is no current Application or the key is absent.
    /// </summary>
    private static object? GetResource(string key) =>
        Application.Current is not null && Application.Current.Resources.TryGetValue(key, out var value) ? value : null;
}
