using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Presentation.PresentationEntities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>Read-only rows and checks over the business events (journals, sales, purchases) kept in the company file.</summary>
    public class PresentationService : IPresentationService
    {
        private readonly CompanyFileDatabase _database;

        public PresentationService(CompanyFileDatabase database)
        {
            _database = database;
        }

        private IBusinessEventBase FindEvent(int businessEventId)
        {
            return _database.FindAll<IBusinessEventBase>().FirstOrDefault(e => e.Id == businessEventId);
        }

        /// <summary>The event's domain type is the entity interface its record was stored as.</summary>
        public IBaseBusinessEventSummary GetBaseBusinessEventSummaryById(int businessEventId)
        {
            var businessEvent = FindEvent(businessEventId);
            if (businessEvent == null)
            {
                return null;
            }
            return new BaseBusinessEventSummary
            {
                Id = businessEvent.Id,
                BusinessDomainType = businessEvent.GetType().GetInterfaces().First(i => i != typeof(IBusinessEventBase) && typeof(IBusinessEventBase).IsAssignableFrom(i)),
                PrimaryLineType = businessEvent is IAgedTransactionItem item ? (IsCustomer(item.CardId) ? PrimaryBusinessEventLineTypes.SaleInvoice : PrimaryBusinessEventLineTypes.PurchaseBill) : PrimaryBusinessEventLineTypes.None
            };
        }

        /// <summary>True unless the event is a stored bank deposit.</summary>
        public bool BankDepositOriginalEventIsNull(int businessEventId)
        {
            return GetBaseBusinessEventSummaryById(businessEventId)?.PrimaryLineType != PrimaryBusinessEventLineTypes.BankDeposit;
        }

        /// <summary>Whether the event posted journal lines dated in the range (to the account, when given) in one of the journals (any, when none given).</summary>
        public bool BusinessEventJournalExist(int businessEventId, DateTime dateFrom, DateTime dateTo, int? accountId, SourceJournalType[] sourceJournals)
        {
            var journal = FindEvent(businessEventId) as IGeneralAccountingEvent;
            return journal != null
                && (sourceJournals == null || sourceJournals.Length == 0 || sourceJournals.Contains(SourceJournalType.GeneralJournal))
                && journal.DateOccurred >= dateFrom && journal.DateOccurred <= dateTo
                && journal.Lines.Any(l => accountId == null || l.AccountId == accountId);
        }

        public bool JournalTransactionHasReconciledLineItemByBusinessEventId(int businessEventId)
        {
            return (FindEvent(businessEventId) as IGeneralAccountingEvent)?.Lines.OfType<GeneralJournalLine>().Any(l => l.IsReconciled) == true;
        }

        /// <summary>Approved when a bank feed transaction has been allocated to the event.</summary>
        public BusinessEventApprovedReconciledStatus GetBusinessEventApprovedReconciledStatus(int businessEventId)
        {
            return _database.Table<BankFeedTransaction>().Any(t => t.BusinessEventId == businessEventId) ? BusinessEventApprovedReconciledStatus.ApprovedMatch : BusinessEventApprovedReconciledStatus.None;
        }

        public IEnumerable<IOpenEventSummary> GetOpenSaleEvents()
        {
            return OpenEvents(true);
        }

        public IEnumerable<IOpenEventSummary> GetOpenPurchaseEvents()
        {
            return OpenEvents(false);
        }

        /// <summary>Sales are the open transactions of customers, purchases those of other cards; the whole balance is overdue once the due date has passed.</summary>
        private IEnumerable<IOpenEventSummary> OpenEvents(bool sales)
        {
            var today = DateTime.Today;
            return _database.FindAll<IAgedTransactionItem>()
                .Where(t => t.BalanceDue != 0 && IsCustomer(t.CardId) == sales)
                .Select(t => new OpenEventSummary { Id = t.RecordId, CardId = t.CardId, DueDate = t.DueDate, BalanceDue = t.BalanceDue, Overdue = t.DueDate.Date < today ? t.BalanceDue : 0 })
                .ToList();
        }

        private bool IsCustomer(int cardId)
        {
            return _database.FindById<Card>(cardId)?.Type == CardType.Customer;
        }
    }
}
