namespace LookupsMobileAppV2.Models
{
    /// <summary>
    /// An example lookup shown on the first page.
    /// </summary>
    public class LookupExample
    {
        public string LookupType { get; set; }

        public string LookupDescription { get; set; }

        public string Example { get; set; }

        public string IconSourceLight { get; set; }
    }
}
