using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// The common work of the payment, refund and settlement services: saving a record posts its
    /// journal lines and applies it to what it pays or settles; a change takes the old record off
    /// first and a deletion takes it off. A record in a locked period is not deleted.
    /// </summary>
    public abstract class PostingEventService<TEntity, TRecord> : StoreService<TEntity, TRecord>
        where TEntity : class, IBusinessEventBase
        where TRecord : class, TEntity, new()
    {
        private TRecord _replaced;

        protected PostingEventService(CompanyFileDatabase database) : base(database)
        {
        }

        /// <summary>The journal's source code the previews are shown under, such as CD.</summary>
        protected abstract string JournalSource { get; }

        public override TEntity UpdateItem(TEntity item, out IEnumerable<IValidationResult> results)
        {
            _replaced = Records.FirstOrDefault(r => r.Id == item.Id);
            try
            {
                return base.UpdateItem(item, out results);
            }
            finally
            {
                _replaced = null;
            }
        }

        public IEnumerable<IJournalTransaction> PreviewEvent(TEntity businessEvent)
        {
            return CashEventRules.Preview(Postings(businessEvent), businessEvent.DateOccurred, businessEvent.Memo, JournalSource);
        }

        /// <summary>Amounts are kept in the file's currency, so the record's own preview is its journal.</summary>
        public IEnumerable<IJournalTransaction> PreviewEventMulticurrency(TEntity businessEvent, object settledJournals)
        {
            return PreviewEvent(businessEvent);
        }

        public virtual bool IsFinanciallyEditable(TEntity businessEvent)
        {
            return CashEventRules.IsFinanciallyEditable(Database, businessEvent.DateOccurred);
        }

        protected override IEnumerable<IValidationResult> ValidateDelete(TEntity item)
        {
            if (!IsFinanciallyEditable(item))
            {
                yield return new ValidationResult(Severity.Error, nameof(IBusinessEventBase.DateOccurred), "A transaction in a locked period cannot be deleted.");
            }
        }

        protected override void OnSaving(TRecord record)
        {
            if (_replaced != null)
            {
                Apply(_replaced, -1);
            }
            Apply(record, 1);
        }

        protected override void OnDeleting(TRecord record)
        {
            Apply(record, -1);
        }

        /// <summary>The journal lines the record posts.</summary>
        protected abstract IList<IGeneralAccountingEventLine> Postings(TEntity item);

        /// <summary>Adds the record (sign 1) to what it pays or settles, or takes it off (sign -1).</summary>
        protected abstract void Settle(TEntity item, int sign);

        private void Apply(TEntity item, int sign)
        {
            JournalRules.Post(Database, Postings(item), sign, item.DateOccurred);
            Settle(item, sign);
        }
    }
}
