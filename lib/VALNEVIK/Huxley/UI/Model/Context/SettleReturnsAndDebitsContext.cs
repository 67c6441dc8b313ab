/*
 * Prepares refunds that settle a supplier debit and keeps the last one prepared in _container,
 * which GetContainerObject() returns as is and ResetContainer clears. Every load goes through
 * Fill, which finds the linked debit, the card, the payment method and the next number, plus a
 * blank line for a refund with no lines. Only a stored refund gets its editability and validator,
 * and InjectBussinessRules then uses that validator to lock financial editing.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.Setup;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The session of the screen that settles a supplier's debit as a refund: a new refund is made
    /// for a debit (with the supplier and a blank line), a stored one is loaded with its debit and
    /// supplier, or reversed.
    /// </summary>
    public class SettleReturnsAndDebitsContext : UIContext, ISettleReturnsAndDebitsContext
    {
        private ISettleReturnsAndDebitsContainer _container;

        public SettleReturnsAndDebitsContext(IUIContext session) : base(session)
        {
        }

        /// <summary>The linked accounts the screen reads, listed (with no account) even when not set.</summary>
        IEnumerable<IUIDefaultAccount> IUIContext.DefaultAccounts
        {
            get
            {
                // Stored settings come first. Each of the two types missing from them is added
                // with no account and bound to this context through SetContext.
                var stored = DefaultAccounts.ToList();
                foreach (var setting in new[] { DefaultAccountSettingType.UndepositedFunds, DefaultAccountSettingType.LiabilityTrackingPayables }.Where(s => stored.All(d => d.SettingType != s)))
                {
                    var missing = new UIDefaultAccount(new DefaultAccount { SettingType = setting });
                    missing.SetContext(this);
                    stored.Add(missing);
                }
                return stored;
            }
        }

        private IIntReceiveRefundEventService Refunds => CreateService<IIntReceiveRefundEventService>();

        public ISettleReturnsAndDebitsContainer GetContainerObject()
        {
            // Returns null until one of the loading methods has run; it never builds a container
            // itself.
            return _container;
        }

        public void ResetContainer()
        {
            _container = null;
        }

        public ISettleReturnsAndDebitsContainer GetNewContainerObjectByPurchaseEventId(int purchaseEventId)
        {
            var refund = Refunds.GetNewItem();
            // The debit id is set before Fill so that Fill can load the debit and fall back to its
            // supplier card.
            refund.PurchaseEventId = purchaseEventId;
            return Fill(refund);
        }

        public ISettleReturnsAndDebitsContainer GetContainerObject(int receiveRefundId)
        {
            var refund = Refunds.GetItemById(receiveRefundId);
            if (refund == null)
            {
                // When the id is not found, the kept container is left as it was.
                return null;
            }
            var container = Fill(refund);
            container.IsFinanciallyEditable = Refunds.IsFinanciallyEditable(refund);
            container.EventValidationRule = (IValidator)Refunds;
            return container;
        }

        public ISettleReturnsAndDebitsContainer GetReversalContainerObjectById(int receiveRefundId)
        {
            var refund = Refunds.GetItemById(receiveRefundId);
            return refund == null ? null : Fill(Refunds.GetReversal(refund));
        }

        public void InjectBussinessRules(ISettleReturnsAndDebitsContainer container)
        {
            // Needs EventValidationRule, which among these methods only GetContainerObject(int)
            // sets. This only ever turns editing off, never back on.
            if (container.EventValidationRule.Validate(container.ReceiveRefundEvent, null).Any(r => r.Severity == Severity.Error))
            {
                container.IsFinanciallyEditable = false;
            }
        }

        private SettleReturnsAndDebitsContainer Fill(IReceiveRefundEvent refund)
        {
            var debit = Database.FindById<IPurchaseEvent>(refund.PurchaseEventId);
            // The refund's own card wins; otherwise the debit's card is used, and with neither,
            // PurchaseCard is null.
            var cardId = refund.CardId ?? debit?.CardId;
            // A blank line is added only when the refund has no lines yet. The payment method is
            // matched by the id in the refund's banking details and is null without them.
            var container = new SettleReturnsAndDebitsContainer
            {
                ReceiveRefundEvent = refund,
                NextEventId = Refunds.GetNextEventId(),
                RefundEventLine = refund.Lines.Any() ? null : Refunds.GetNewEventLine(),
                LinkedPurchase = debit,
                PurchaseCard = cardId.HasValue ? Database.FindById<ICard>(cardId.Value) : null,
                PaymentMethod = refund.PaymentBankingDetails == null ? null : Database.FindAll<IPaymentMethod>().FirstOrDefault(m => m.Id == refund.PaymentBankingDetails.PaymentMethodId)
            };
            _container = container;
            return container;
        }
    }
}
