using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A saved purchase quote that a recurring schedule records again.</summary>
    public interface IPurchaseQuoteTemplate : IBusinessEventTemplate
    {
        int? CardId { get; }
    }
}
