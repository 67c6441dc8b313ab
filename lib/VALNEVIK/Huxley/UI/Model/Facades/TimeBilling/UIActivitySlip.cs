/*
 * Presents an activity slip for editing, with plain fields passing through to the wrapped
 * IActivitySlip with a change notice. The job, provider card and customer are stored as ids and
 * rebuilt as facades through the context on every read. The activity facade is cached, and is
 * either chosen by the user or injected when a stored slip is loaded. Choosing an activity asks
 * the activity service for a default rate from the activity, provider and customer ids set at that
 * moment.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.API.Services.TimeBilling;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Jobs;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.UI.Model.Facades.TimeBilling
{
    public class UIActivitySlip : UIEntity<IActivitySlip>
    {
        private UIActivity _activity;

        public UIActivitySlip()
        {
        }

        public UIActivitySlip(IActivitySlip activitySlip) : base(activitySlip)
        {
        }

        /// <summary>The slip number; empty until the slip is stored.</summary>
        public string EventId
        {
            get { return BusinessObject.SlipID; }
            set { BusinessObject.SlipID = value; OnPropertyChanged(nameof(EventId)); }
        }

        public bool IsNew => BusinessObject.IsNew;

        /// <summary>The job the slip is charged to; null for none.</summary>
        public UIJobLookup JobId
        {
            get
            {
                IJobLookup job;
                // Builds a fresh facade on each read, so two reads give different objects. Returns
                // null when there is no job id, no context, or no such lookup in the context.
                return BusinessObject.JobId.HasValue && Context != null && Context.TryGetLookupObject(BusinessObject.JobId.Value, out job) ? BuildUIObject<IJobLookup, UIJobLookup>(job) : null;
            }
            set { BusinessObject.JobId = value?.BusinessObject.Id; OnPropertyChanged(nameof(JobId)); }
        }

        public decimal Rate
        {
            get { return BusinessObject.Rate; }
            set { BusinessObject.Rate = value; OnPropertyChanged(nameof(Rate)); }
        }

        public decimal UnitCount
        {
            get { return BusinessObject.UnitCount; }
            set { BusinessObject.UnitCount = value; OnPropertyChanged(nameof(UnitCount)); }
        }

        /// <summary>The employee or supplier who provided the activity.</summary>
        public UICard Card
        {
            get
            {
                ICard card;
                // ProviderCardId is not nullable, so the setter writes zero for null; the getter
                // still asks the context to find whatever id is stored.
                return Context != null && Context.TryGetReferenceObject(BusinessObject.ProviderCardId, out card) ? new UICard(card) : null;
            }
            set { BusinessObject.ProviderCardId = value?.Id ?? 0; OnPropertyChanged(nameof(Card)); }
        }

        /// <summary>The customer the activity was provided for; null for the business itself.</summary>
        public UICardLookup Customer
        {
            get
            {
                ICardLookup card;
                return BusinessObject.CardId.HasValue && Context != null && Context.TryGetLookupObject(BusinessObject.CardId.Value, out card) ? BuildUIObject<ICardLookup, UICardLookup>(card) : null;
            }
            set { BusinessObject.CardId = value?.BusinessObject.Id; OnPropertyChanged(nameof(Customer)); }
        }

        public System.DateTime Date
        {
            get { return BusinessObject.Date; }
            set { BusinessObject.Date = value; OnPropertyChanged(nameof(Date)); }
        }

        public string Notes
        {
            get { return BusinessObject.Notes; }
            set { BusinessObject.Notes = value; OnPropertyChanged(nameof(Notes)); }
        }

        /// <summary>The minutes in one billing unit, from the company's preferences.</summary>
        public int PerferenceUseTimeBillAction => Context.CompanyPreferences.TimeBillingUnitMinutes;

        /// <summary>The activity provided; choosing one starts the slip at the activity's rate.</summary>
        public UIActivity Activity
        {
            get { return _activity; }
            set
            {
                _activity = value;
                // Writes zero when the activity is cleared, because ActivityId is not nullable.
                BusinessObject.ActivityId = value?.Id ?? 0;
                OnPropertyChanged(nameof(Activity));
                // The Activity notice goes out before the rate is set, so listeners first see the
                // new activity with the old rate, and Rate then raises its own notice.
                if (value != null && Context != null)
                {
                    // A slip with no customer passes zero as the customer id.
                    Rate = Context.CreateService<IActivityService>().GetDefaultRate(value.Id, BusinessObject.ProviderCardId, BusinessObject.CardId ?? 0);
                }
            }
        }

        public IWagesPayrollCategory PayrollCategory { get; private set; }

        public void InjectActivityBusinessObject(IActivity activity)
        {
            // Sets the cache directly, so loading a stored slip neither changes ActivityId nor
            // overwrites its rate with a default.
            _activity = BuildUIObject<IActivity, UIActivity>(activity);
            OnPropertyChanged(nameof(Activity));
        }

        public void InjectPayrollCategoryBusinessObject(IWagesPayrollCategory payrollCategory)
        {
            // Kept only on this facade; nothing is written to the slip record.
            PayrollCategory = payrollCategory;
            OnPropertyChanged(nameof(PayrollCategory));
        }
    }
}
