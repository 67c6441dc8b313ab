using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A saved sale invoice that a recurring schedule records again.</summary>
    public interface ISaleEventTemplate : IBusinessEventTemplate
    {
        /// <summary>The customer of the template's sale.</summary>
        int? CardId { get; }
    }
}
