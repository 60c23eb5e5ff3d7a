namespace LookupsMobileAppV2.Models
{
    /// <summary>
    /// The records of one category.
    /// </summary>
    public class RecordGroup : List<LookupsRecord>
    {
        public string Category { get; }

        public RecordGroup(string category, IEnumerable<LookupsRecord> records) : base(records)
        {
            Category = category;
        }
    }
}
