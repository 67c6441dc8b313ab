using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A saved purchase order that a recurring schedule records again.</summary>
    public interface IPurchaseOrderTemplate : IBusinessEventTemplate
    {
        int? CardId { get; }
    }
}
