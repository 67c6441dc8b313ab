using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A saved transfer money that a recurring schedule records again.</summary>
    public interface ITransferMoneyEventTemplate : IBusinessEventTemplate
    {
    }
}
