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

        internal static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        public static Uri BaseAddress => new Uri(Preferences.Get(ApiPreference, "http://localhost:5080/"));

        /// <summary>
        /// The service's address; with no network the request fails as it would on the phone.
        /// </summary>
        internal static Uri Address(string relative)
        {
            if (!NetworkCheck.IsConnected())
                throw new HttpRequestException("No network connection.");

            return new Uri(BaseAddress, relative);
        }

        /// <summary>
        /// The service's answer, or the failed one when the service can't be reached or answers nothing readable.
        /// </summary>
        internal static async Task<T> Call<T>(Func<Task<T>> request, T failed)
        {
            try
            {
                return await request() ?? failed;
            }
            catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or System.Text.Json.JsonException)
            {
                return failed;
            }
        }

        public Task<LookupsResponse> GetLookupInfo(string auth, string val, string lat, string lng, string country)
        {
            string query = $"api/lookups?auth={Uri.EscapeDataString(auth)}&val={Uri.EscapeDataString(val ?? "")}" +
                           $"&lat={Uri.EscapeDataString(lat ?? "")}&lng={Uri.EscapeDataString(lng ?? "")}&country={Uri.EscapeDataString(country ?? "")}";

            return Call(() => client.GetFromJsonAsync<LookupsResponse>(Address(query)), new LookupsResponse { TransmissionReference = NoServiceMessage });
        }

        public Task<SuggestionResponse> PostSuggestion(string auth, string suggestion, string name, string email, string lastTransaction, string country)
        {
            var body = new { Auth = auth, Suggestion = suggestion, Name = name, Email = email, LastTransaction = lastTransaction, Country = country };

            return Call(async () =>
            {
                HttpResponseMessage response = await client.PostAsJsonAsync(Address("api/suggestions"), body);
                return await response.Content.ReadFromJsonAsync<SuggestionResponse>();
            }, new SuggestionResponse { TransmissionReference = NoServiceMessage });
        }

        public Task<List<CountryRecord>> GetCountries()
        {
            return Call(() => client.GetFromJsonAsync<List<CountryRecord>>(Address("api/countries")), []);
        }

        /// <summary>
        /// The app version that the store offers for this platform, or null when the service can't be reached.
        /// </summary>
        public async Task<string> GetStoreVersion()
        {
            var answer = await Call(() => client.GetFromJsonAsync<Dictionary<string, string>>(Address($"api/appversion?platform={DeviceInfo.Platform}")), []);
            return answer.GetValueOrDefault("AppVersion");
        }
    }
}
