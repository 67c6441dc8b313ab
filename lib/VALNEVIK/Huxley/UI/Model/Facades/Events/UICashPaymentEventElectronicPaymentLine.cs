using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>A line of an electronic payment, clearing one payment made into the electronic clearing account.</summary>
    public class UICashPaymentEventElectronicPaymentLine : UICashPaymentEventLine
    {
        public UICashPaymentEventElectronicPaymentLine(ICashPaymentEventElectronicPaymentLine line) : base(line)
        {
        }

        public new ICashPaymentEventElectronicPaymentLine BusinessObject => (ICashPaymentEventElectronicPaymentLine)base.BusinessObject;

        /// <summary>The id of the payment the line clears.</summary>
        public int LinkedEventId => BusinessObject.LinkedEventId;
    }
}
