namespace LookupsMobileAppV2.Models
{
    /// <summary>
    /// A country that location-based lookups can be narrowed to.
    /// </summary>
    public class CountryRecord
    {
        public string CountryName { get; set; }

        public string CountryISO { get; set; }
    }
}
