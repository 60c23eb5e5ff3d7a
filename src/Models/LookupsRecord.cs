using CommunityToolkit.Mvvm.ComponentModel;

namespace LookupsMobileAppV2.Models
{
    /// <summary>
    /// One record that a lookup returns: a category with its items and the product that found it.
    /// </summary>
    public partial class LookupsRecord : ObservableObject
    {
        public string Category { get; set; }

        public string Title { get; set; }

        public string URI { get; set; }

        public string Results { get; set; }

        public string Product { get; set; }

        public string ProductURI { get; set; }

        public Item[] Items { get; set; } = [];

        [ObservableProperty]
        private string productImage;

        [ObservableProperty]
        private bool cardIsVisible = true;

        public Item[] FirstNItems => Items;
    }
}
