using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities.Lines
{
    /// <summary>A line of an electronic payment: it clears one payment made into the electronic clearing account.</summary>
    public interface ICashPaymentEventElectronicPaymentLine : ICashPaymentEventLineBase
    {
        new MutableAmount Amount { get; }
        int LinkedEventId { get; }
    }
}
