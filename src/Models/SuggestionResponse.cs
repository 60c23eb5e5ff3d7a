namespace LookupsMobileAppV2.Models
{
    /// <summary>
    /// The lookups service's answer to a suggestion: MS11 when it was stored.
    /// </summary>
    public class SuggestionResponse
    {
        public string TransmissionResults { get; set; } = "";

        public string TransmissionReference { get; set; } = "";
    }
}
