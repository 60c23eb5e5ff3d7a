using System.Globalization;
using System.Net.Http.Json;

namespace LookupsMobileAppV2.Services
{
    /// <summary>
    /// Asks the lookups service which country a coordinate lies in.
    /// </summary>
    public class GeocodingService
    {
        /// <summary>
        /// The country's ISO code, or null when the service does not know the place or can't be reached.
        /// </summary>
        public async Task<string> GetCountryFromCoordinates(double latitude, double longitude)
        {
            string query = string.Create(CultureInfo.InvariantCulture, $"api/geocode?lat={latitude}&lng={longitude}");

            var answer = await WebService.Call(() => WebService.client.GetFromJsonAsync<Dictionary<string, string>>(WebService.Address(query)), []);
            return answer.GetValueOrDefault("Country");
        }
    }
}
