using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Events;

namespace VALNEVIK.Huxley.UI.Model.Facades.Banking
{
    /// <summary>A payment waiting in the electronic clearing account; ticking it puts its line in the electronic payment.</summary>
    public class UIPrepareElectronicPaymentSummary : UIObject<IPrepareElectronicPaymentSummary>
    {
        private bool _remittanceCheckState;

        public UIPrepareElectronicPaymentSummary(IPrepareElectronicPaymentSummary businessObject) : base(businessObject)
        {
        }

        public bool RemittanceCheckState
        {
            get { return _remittanceCheckState; }
            set
            {
                _remittanceCheckState = value;
                OnPropertyChanged(nameof(RemittanceCheckState));
            }
        }

        public DateTime Date => BusinessObject.Date;
        public string EventId => BusinessObject.EventId;
        public string Memo => BusinessObject.Memo;
        public decimal Amount => BusinessObject.Amount;

        /// <summary>The electronic payment line that clears this payment, once ticked.</summary>
        public UICashPaymentEventElectronicPaymentLine LinkedLine { get; set; }
    }
}
