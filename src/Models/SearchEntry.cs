namespace LookupsMobileAppV2.Models
{
    /// <summary>
    /// One remembered search.
    /// </summary>
    public class SearchEntry
    {
        public string Entry { get; set; } = "";
    }
}
