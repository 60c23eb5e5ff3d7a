namespace LookupsMobileAppV2.Controls
{
    /// <summary>
    /// The scroll view that the pages use for their content.
    /// </summary>
    public class FixedScrollView : ScrollView
    {
    }
}
