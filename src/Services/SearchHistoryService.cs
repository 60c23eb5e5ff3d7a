using System.Text.Json;
using LookupsMobileAppV2.Models;

namespace LookupsMobileAppV2.Services
{
    /// <summary>
    /// Keeps the user's searches on the phone, newest first, in the "SearchHistory" preference.
    /// </summary>
    public class SearchHistoryService
    {
        private const string HistoryPreference = "SearchHistory";

        private const int MaxEntries = 10;

        public List<SearchEntry> GetEntries()
        {
            string json = Preferences.Get(HistoryPreference, "");

            return string.IsNullOrEmpty(json) ? [] : JsonSerializer.Deserialize<List<SearchEntry>>(json);
        }

        /// <summary>
        /// The newest search, or an entry with empty text when there is none.
        /// </summary>
        public SearchEntry GetLatestEntry()
        {
            return GetEntries().FirstOrDefault() ?? new SearchEntry();
        }

        /// <summary>
        /// Puts the search first; a repeat of an older search moves it to the front.
        /// </summary>
        public void AddEntry(string entry)
        {
            List<SearchEntry> entries = GetEntries();

            entries.RemoveAll(e => string.Equals(e.Entry, entry, StringComparison.OrdinalIgnoreCase));
            entries.Insert(0, new SearchEntry { Entry = entry });

            Preferences.Set(HistoryPreference, JsonSerializer.Serialize(entries.Take(MaxEntries)));
        }

        public void ClearEntries()
        {
            Preferences.Remove(HistoryPreference);
        }
    }
}
