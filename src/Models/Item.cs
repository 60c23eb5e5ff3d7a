using CommunityToolkit.Mvvm.ComponentModel;

namespace LookupsMobileAppV2.Models
{
    /// <summary>
    /// One line of a lookups record: a named piece of data, with an optional link and map location.
    /// </summary>
    public partial class Item : ObservableObject
    {
        public string Seq { get; set; }

        public string Name { get; set; }

        public string Data { get; set; }

        public string URI { get; set; }

        // "label:latitude:longitude"
        public string MapInfo { get; set; }

        public string Picture { get; set; }

        // 'Y' when the item is shown on the record's card
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(InCardBool))]
        private char inCard;

        [ObservableProperty]
        private bool isFav;

        [ObservableProperty]
        private Color itemColor;

        [ObservableProperty]
        private bool canLinkToMap;

        public bool InCardBool
        {
            get => InCard == 'Y';
            set => InCard = value ? 'Y' : 'N';
        }
    }
}
