using System.Text.Json.Serialization;
using CommunityToolkit.Maui.Alerts;
using System.Threading.Tasks;
using LookupsMobileAppV2.Models;
using LookupsMobileAppV2.Services;
using LookupsMobileAppV2.ViewModels;
using System.Text.Json;
using Microsoft.Maui.Graphics;
using Symbol = LookupsMobileAppV2.Models.Symbol;
using LookupsMobileAppV2.Interfaces;

namespace LookupsMobileAppV2.Views
{
    public partial class ResultsPage : ContentPage, ISearchBarEntry
    {
        private ResultsViewModel viewModel;      
        
        // Key: Object ID, Value: The corresponding Symbol object
        private Dictionary<string, Symbol> _symbolLookup = new Dictionary<string, Symbol>();

        // Track whether specimen info visibility is currently inverted
        private bool _specimenInfoInverted = false;

        public event Action? ToSecondPage;
        public event Action? ToThirdPage;

        public ResultsPage(ResultsViewModel vm)
        {
            InitializeComponent();
            BindingContext = vm;
            this.viewModel = vm ?? new ResultsViewModel();

            vm.PropertyChanged += async (s, e) =>
            {
                if (e.PropertyName == nameof(ResultsViewModel.OriginalItemName))
                {
                    // pause 2–3 frames so WebView/UI settles
                    await Task.Delay(80);

                    // The WebGL view is updated on the UI thread after the delay. 80 ms is about
                    // five frames at 60 Hz.
                    await Dispatcher.DispatchAsync(() =>
                        MainWebGLView.Update(true));
                }
            };
        }

        // ── Item data template ──────────────────────────────────────────────────────────────

        private DataTemplate CreateItemDataTemplate() => new DataTemplate(() =>
        {
            var dataLabel = new Label();
            Grid.SetRow(dataLabel, 0);
            Grid.SetColumnSpan(dataLabel, 2);
            dataLabel.SetBinding(Label.TextProperty, nameof(Item.Data));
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
        /// <summary>
        /// MoveCameraToLocation runs on a pool thread, off the UI thread.
        /// </summary>
        private async void OnCameraLocationClicked(int itemID) => await Task.Run(() => viewModel.MoveCameraToLocation(itemID));

        // ── User interaction events ─────────────────────────────────────────────────────────────────────
        private async void OnCopyDataButtonClicked(object sender, EventArgs e)
        {
            bool isDestinationText = sender == CopyDestinationDataButton;
            await Clipboard.SetTextAsync(isDestinationText ? viewModel.DisplayedILSNumber ?? string.Empty : viewModel.DestinationILSNumberText ?? string.Empty);
            await Toast.Make($"{(isDestinationText ? "Destination ILS #" : "Destination text")} copied to clipboard").Show();
        }

        private async void OnCopyLocationClicked(object sender, EventArgs e)
        {
            string region = viewModel.DestinationCurrentRegion ?? string.Empty;
            string building = viewModel.DestinationBuilding ?? string.Empty;
            string room = viewModel.DestinationRoom ?? string.Empty;
            string display = "";
            foreach (var piece in new[] { region, building, room })
            {
                display += (string.IsNullOrWhiteSpace(piece)) ? "" : piece + ", ";
            }
            // Trim removes the trailing space before TrimEnd removes the comma. For example,
            // "North, Bldg A, " becomes "North, Bldg A".
            display = display.Trim().TrimEnd(',');

            await Clipboard.SetTextAsync(display);
            await Toast.Make($"{(!string.IsNullOrWhiteSpace(display) ? display : "Nothing")} copied to clipboard").Show();
        }

        private async void MainWebGLView_MessageReceived(object sender, string e)
        {
            await Dispatcher.DispatchAsync(async () =>
            {
                try
                {
                    // The lookup is built once, on the first message after CachedSymbols is set.
                    // While CachedSymbols stays empty, this check runs again on every message.
                    if (!_symbolLookup.Any() && viewModel.CachedSymbols != null)
                    {
                        _symbolLookup = new Dictionary<string, Symbol>();
                        foreach (Symbol s in viewModel.CachedSymbols)
                            _symbolLookup[s.ObjectId] = s;
                    }

                    // Malformed JSON throws here, and the catch below sends it to DebugReport, so
                    // a bad message never reaches the switch.
                    using var jsonDoc = System.Text.Json.JsonDocument.Parse(e);
                    var root = jsonDoc.RootElement;
                    if (!root.TryGetProperty("type", out var typeProperty)) return;

                    string messageType = typeProperty.GetString() ?? "";
                    int? objectId = null;
                    // Only a JSON number that fits in Int32 becomes an id. A string or fractional
                    // "data" leaves objectId null, so tapped is null.
                    if (root.TryGetProperty("data", out var dataElement) && dataElement.ValueKind == System.Text.Json.JsonValueKind.Number && dataElement.TryGetInt32(out int parsed))
                        objectId = parsed;

                    // Lookup keys are ObjectId strings, so id 7 matches only an ObjectId of
                    // exactly "7" (not "07").
                    Symbol? tapped = objectId.HasValue && _symbolLookup.TryGetValue(objectId.Value.ToString(), out var found) ? found : null;

                    switch (messageType)
                    {
                        case "markerClicked":
                            viewModel.OriginalItemName = tapped?.LocationName;
                            await viewModel.OpenAndCacheAllItemDataAsync();
                            break;
                        case "destinationLocationClicked":
                            // The endpoint is the first cached symbol whose LocationName equals
                            // DestinationBuilding.
                            Symbol? metricEndLocation = viewModel.CachedSymbols?.FirstOrDefault(s => s.LocationName == viewModel.DestinationBuilding);
                            // Convert.ToInt32 throws on a non-numeric ObjectId, which lands in the
                            // catch below.
                            if (metricEndLocation != null && objectId == Convert.ToInt32(metricEndLocation.ObjectId))
                                await viewModel.OpenEndpointWindowAsync();
                            else
                                await Shell.Current.GoToAsync($"LookupPage?search={tapped!.LocationName}");
                            break;
                    }
                }
                catch (Exception ex) { await DebugReport.Add(this, ex); }
            });
        }

        private void MainWebMapView_MessageReceived(object sender, string e)
        {
            // The dispatch result is discarded, so this handler returns at once.
            _ = Dispatcher.DispatchAsync(async () =>
            {
                // Both an exact "mapReady" and any message containing "mapFullyLoadedAndDrawn"
                // redraw the polyline, so one load can draw it twice.
                if (e != null && (e == "mapReady" || e.Contains("mapFullyLoadedAndDrawn")))
                    await viewModel.DrawPolylineAndFocusOnMidpoint();
            });
        }

        private void OnShowSpecimenInfoButtonClicked(object sender, EventArgs e) => swapSpecimenInfoVisibility();
        
        private void swapSpecimenInfoVisibility()
        {
            // Read before any flip, so the toggle inverts its prior state.
            bool currentVisibility = ShowSpecimenSentToggle.IsVisible;
            // flip all three sections
            ShowSpecimenInfoButton.IsVisible = SpecimenSentSwitch.IsVisible = PhoneSpecimenSentLabel.Text != "N/A";
            // SpecimenSentSwitch ends up with the toggled value, not the "N/A" result from the
            // line above.
            ShowSpecimenSentToggle.IsVisible = SpecimenSentSwitch.IsVisible = !currentVisibility;  // hide Specimen Sent info section
        }
    }

}
