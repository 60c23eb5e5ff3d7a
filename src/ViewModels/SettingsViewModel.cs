/*
 * Backs the settings page on top of LookupsViewModel. It loads the country list from the web
 * service once, then selects and saves the user's country in the "country" preference. It reuses
 * the inherited history and NavigateToResults to run a past search again. GetCountryRecords must
 * finish before SetCountryRecord, which looks the saved code up in the loaded list.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LookupsMobileAppV2.Models;
using LookupsMobileAppV2.Services;

namespace LookupsMobileAppV2.ViewModels
{
    public partial class SettingsViewModel : LookupsViewModel
    {
        [ObservableProperty]
        private ObservableCollection<CountryRecord> countryRecords = new();

        [ObservableProperty]
        private CountryRecord selectedCountryRecord;

        [ObservableProperty]
        private bool showSearchHistory;

        /// <summary>
        /// Chains to LookupsViewModel's parameterless constructor, which makes its own WebService.
        /// </summary>
        public SettingsViewModel() { }

        public SettingsViewModel(WebService ws) : base(ws) { }

        // The settings page lists the same recent searches as the search bars
        public ObservableCollection<SearchEntry> PastQueries => SearchHistory;

        // Offer the store link only when the store has a newer version
        public bool CanCheckLatestVersion => CheckVersion();

        public async Task GetCountryRecords()
        {
            // The list is loaded once per view model. A failed call yields an empty list, so the
            // next call tries again.
            if (CountryRecords.Count > 0)
                return;

            foreach (CountryRecord country in await webService.GetCountries())
            {
                CountryRecords.Add(country);
            }
        }

        /// <summary>
        /// Selects the country saved on the phone.
        /// </summary>
        public void SetCountryRecord()
        {
            string countryIso = Preferences.Get("country", "");

            // With no saved country, or a code that is not in the list, the selection is null.
            SelectedCountryRecord = CountryRecords.FirstOrDefault(c => c.CountryISO == countryIso);
        }

        /// <summary>
        /// Saves the picked country; lookups send it from now on.
        /// </summary>
        public void SetCountry()
        {
            // A null selection leaves the saved country as it was rather than clearing it.
            if (SelectedCountryRecord is not null)
            {
                Preferences.Set("country", SelectedCountryRecord.CountryISO);
            }
        }

        [RelayCommand]
        public void ToggleSearchHistory()
        {
            ShowSearchHistory = !ShowSearchHistory;
        }

        [RelayCommand]
        public async Task PopAndNavigateToResults(string entry)
        {
            // The settings page is popped first, so the results page opens in its place rather
            // than above settings.
            await Shell.Current.Navigation.PopAsync();

            await NavigateToResults(entry);
        }

        [RelayCommand]
        public void ClearLookupsHistory()
        {
            searchHistoryService.ClearEntries();

            RefreshSearchHistory();
        }

        [RelayCommand]
        public static async Task GoToFeedbackPage()
        {
            await Shell.Current.GoToAsync("FeedbackPage");
        }

        [RelayCommand]
        public static async Task GoToWebPage(string url)
        {
            await Browser.OpenAsync(url, BrowserLaunchMode.SystemPreferred);
        }
    }
}
