using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>A card with what is saved along with it.</summary>
    public interface ICardContainer : IObjectContainer
    {
        bool SetAllTransactionAsTaxablePaymentsReporting { get; set; }
    }
}
