using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A saved purchase bill that a recurring schedule records again.</summary>
    public interface IPurchaseEventTemplate : IBusinessEventTemplate
    {
        int? CardId { get; }
    }
}
