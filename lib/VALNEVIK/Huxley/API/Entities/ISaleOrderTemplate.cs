using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A saved sale order that a recurring schedule records again.</summary>
    public interface ISaleOrderTemplate : IBusinessEventTemplate
    {
    }
}
