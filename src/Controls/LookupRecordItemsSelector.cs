using LookupsMobileAppV2.Models;

namespace LookupsMobileAppV2.Controls
{
    /// <summary>
    /// Picks a card item's template by its Seq: the first item shows its data alone, the others
    /// their name and data.
    /// </summary>
    public class LookupRecordItemsSelector : DataTemplateSelector
    {
        public DataTemplate DataOnlyTemplate { get; set; }

        public DataTemplate NameAndDataTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            return int.TryParse((item as Item)?.Seq, out int seq) && seq == 1 ? DataOnlyTemplate : NameAndDataTemplate;
        }
    }
}
