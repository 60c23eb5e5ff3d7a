using System.Net.Http.Json;
using LookupsMobileAppV2.Models;

namespace LookupsMobileAppV2.Services
{
    /// <summary>
    /// Calls the lookups web service over HTTP. Its address is the "LookupsApi" preference.
    /// </summary>
    public class WebService
    {
        public const string ApiPreference = "LookupsApi";

        private const string NoServiceMessage = "Unable to reach the Lookups service. Please check your connection and try again.";

        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        public static Uri BaseAddress => new Uri(Preferences.Get(ApiPreference, "http://localhost:5080/"));

        /// <summary>
        /// The service's address; with no network the request fails as it would on the phone.
        /// </summary>
        internal static Uri Address(string relative)
        {
            if (Connectivity.Current.NetworkAccess == NetworkAccess.None)
                throw new HttpRequestException("No network connection.");

            return new Uri(BaseAddress, relative);
        }

        public async Task<LookupsResponse> GetLookupInfo(string num, string val, string lat, string lng, string country)
        {
            string query = $"api/lookups?auth={Uri.EscapeDataString(num)}&val={Uri.EscapeDataString(val ?? "")}" +
                           $"&lat={Uri.EscapeDataString(lat ?? "")}&lng={Uri.EscapeDataString(lng ?? "")}&country={Uri.EscapeDataString(country ?? "")}";
            try
            {
                return await client.GetFromJsonAsync<LookupsResponse>(Address(query));
            }
            catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or System.Text.Json.JsonException)
            {
                return new LookupsResponse { TransmissionReference = NoServiceMessage };
            }
        }

        public async Task<SuggestionResponse> PostSuggestion(string num, string suggestion, string name, string email, string lastTransaction, string country)
        {
            var body = new { Auth = num, Suggestion = suggestion, Name = name, Email = email, LastTransaction = lastTransaction, Country = country };
            try
            {
                HttpResponseMessage response = await client.PostAsJsonAsync(Address("api/suggestions"), body);
                return await response.Content.ReadFromJsonAsync<SuggestionResponse>();
            }
            catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or System.Text.Json.JsonException)
            {
                return new SuggestionResponse { TransmissionReference = NoServiceMessage };
            }
        }

        public async Task<List<CountryRecord>> GetCountries()
        {
            try
            {
                return await client.GetFromJsonAsync<List<CountryRecord>>(Address("api/countries")) ?? [];
            }
            catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or System.Text.Json.JsonException)
            {
                return [];
            }
        }

        /// <summary>
        /// The app version that the store offers for this platform, or null when the service can't be reached.
        /// </summary>
        public async Task<string> GetStoreVersion()
        {
            try
            {
                var answer = await client.GetFromJsonAsync<Dictionary<string, string>>(Address($"api/appversion?platform={DeviceInfo.Platform}"));
                return answer?.GetValueOrDefault("AppVersion");
            }
            catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or System.Text.Json.JsonException)
            {
                return null;
            }
        }
    }
}
