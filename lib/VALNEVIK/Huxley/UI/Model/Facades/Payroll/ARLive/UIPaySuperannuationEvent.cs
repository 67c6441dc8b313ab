/*
 * Binds a superannuation payment for entry. The id, date and memo write through to the wrapped
 * IPaySuperannuationEvent, while the account is kept only as an id and looked up in the context on
 * each read. The date range lives only in this facade. ValidationResultsLocal reports an error for
 * a missing account and another for a payment with no lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.ARLive
{
    /// <summary>A payment of superannuation, with the dates of the pays whose superannuation is offered.</summary>
    public class UIPaySuperannuationEvent : UIEntity<IPaySuperannuationEvent>
    {
        /// <summary>
        /// These dates are not stored on the entity, so a new facade over the same payment starts
        /// them at their defaults.
        /// </summary>
        private DateTime _datedFrom;
        private DateTime _datedTo;

        public UIPaySuperannuationEvent()
        {
        }

        public UIPaySuperannuationEvent(IPaySuperannuationEvent businessObject) : base(businessObject)
        {
            // A null Lines is replaced with an empty list on the entity itself, so
            // ValidationResultsLocal can call Lines.Any().
            businessObject.Lines = businessObject.Lines ?? new List<IPaySuperannuationEventLine>();
        }

        public string EventId
        {
            get { return BusinessObject.EventId; }
            set { BusinessObject.EventId = value; OnPropertyChanged(nameof(EventId)); }
        }

        public DateTime DateOccurred
        {
            get { return BusinessObject.DateOccurred; }
            set { BusinessObject.DateOccurred = value; OnPropertyChanged(nameof(DateOccurred)); }
        }

        public string Memo
        {
            get { return BusinessObject.Memo; }
            set { BusinessObject.Memo = value; OnPropertyChanged(nameof(Memo)); }
        }

        /// <summary>The account the superannuation is paid from.</summary>
        public UIAccount Account
        {
            get
            {
                IAccount account;
                // Returns null unless there is an account id, a context, and the context finds
                // that id. Each read builds a new UIAccount, so two reads give different
                // instances.
                return BusinessObject.AccountId.HasValue && Context != null && Context.TryGetReferenceObject(BusinessObject.AccountId.Value, out account) ? BuildUIObject<IAccount, UIAccount>(account) : null;
            }
            set
            {
                // Only the account's Id is stored; setting null clears it.
                BusinessObject.AccountId = value?.Id;
                OnPropertyChanged(nameof(Account));
            }
        }

        /// <summary>The first day of the pays whose superannuation is offered.</summary>
        public DateTime DatedFrom
        {
            get { return _datedFrom; }
            set { _datedFrom = value; OnPropertyChanged(nameof(DatedFrom)); }
        }

        /// <summary>The last day of the pays whose superannuation is offered.</summary>
        public DateTime DatedTo
        {
            get { return _datedTo; }
            set { _datedTo = value; OnPropertyChanged(nameof(DatedTo)); }
        }

        /// <summary>A payment needs an account to pay from and the superannuation chosen.</summary>
        public override IEnumerable<IUIValidationResult> ValidationResultsLocal()
        {
            // A null BusinessObject also reports the missing account, because ?. yields null. The
            // error is raised against the Account property name.
            if (BusinessObject?.AccountId == null)
            {
                yield return new UIValidationResult(this, nameof(Account), Severity.Error, "An account to pay from is required.", 0);
            }
            // Checked only when there is an entity. Both errors can be returned together.
            if (BusinessObject != null && !BusinessObject.Lines.Any())
            {
                yield return new UIValidationResult(this, nameof(BusinessObject.Lines), Severity.Error, "Choose the superannuation to pay.", 0);
            }
        }
    }
}
