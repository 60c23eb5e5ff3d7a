namespace LookupsMobileAppV2.Models
{
    /// <summary>
    /// The lookups service's answer: MS10 in TransmissionResults with the records, or another code
    /// and the reason in TransmissionReference.
    /// </summary>
    public class LookupsResponse
    {
        public string TransmissionResults { get; set; } = "";

        public string TransmissionReference { get; set; } = "";

        public LookupsRecord[] Records { get; set; } = [];
    }
}
