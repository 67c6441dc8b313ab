using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.PresentationDomain.PresentationEntities.Lookups
{
    /// <summary>A location row listed for one item, with that item's stock on hand there.</summary>
    public class LocationLookup : ILocationLookup
    {
        public int Id { get; set; }
        public int ItemId { get; set; }
        public string Identifier { get; set; }
        public string Name { get; set; }
        public bool IsVisible { get; set; }
        public bool CanSell { get; set; }
        public bool IsPrimary { get; set; }
        public decimal OnHand { get; set; }
        public int ChangeCtr { get; set; }
    }
}
