using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>The kind of record the export of inventory adjustments writes; no export of it is stored here.</summary>
    public interface IInventoryAdjustmentDetail : IBusinessObject
    {
    }
}
