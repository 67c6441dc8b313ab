using VALNEVIK.Huxley.API.Enum.Common;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A row of the time billing sale lookup: an activity or an item that can be charged.</summary>
    public interface IItemActivityLookup : ILookupKey
    {
        string Identifier { get; }
        bool IsActive { get; }
        bool Chargeable { get; }
        TimeBillingSaleType TimeBillingType { get; }
    }
}
