namespace LookupsMobileAppV2.Interfaces
{
    /// <summary>
    /// Marks a page that carries the lookups search bar.
    /// </summary>
    public interface ISearchBarEntry
    {
    }
}
