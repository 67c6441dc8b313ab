/*
 * Adds a single line's fields to UIHelperObject. The date passes straight through, while the
 * account, job, card and tax code are stored on the wrapped object only as ids. Their getters
 * rebuild a UI object from the id on every read and return null when it cannot be resolved; their
 * setters store the chosen object's Id, or clear it, and raise a change.
 */
using System;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Banking.Helpers;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Jobs;
using VALNEVIK.Huxley.UI.Model.Facades.TaxCodes;

namespace VALNEVIK.Huxley.UI.Model.Facades.Banking
{
    /// <summary>A transaction of one line started from another screen: its date, the card, the line's account, its job and tax code.</summary>
    public abstract class UILineHelperObject<T> : UIHelperObject<T> where T : class, ILineHelperObject
    {
        protected UILineHelperObject()
        {
        }

        protected UILineHelperObject(T helperObject) : base(helperObject)
        {
        }

        public DateTime DateOccurred
        {
            get { return BusinessObject.DateOccurred; }
            set { BusinessObject.DateOccurred = value; OnPropertyChanged(nameof(DateOccurred)); }
        }

        public UIAccount LineAccount
        {
            // A null account is stored as 0, since LineAccountId is not nullable; reading then
            // looks up id 0, which gives null unless the Context holds an account with that id.
            get { return AccountOf(BusinessObject.LineAccountId); }
            set { BusinessObject.LineAccountId = value?.Id ?? 0; OnPropertyChanged(nameof(LineAccount)); }
        }

        public UIJob Job
        {
            get
            {
                IJob job;
                // Resolved like AccountOf but as an IJob, and only when JobId has a value.
                return BusinessObject.JobId.HasValue && Context != null && Context.TryGetReferenceObject(BusinessObject.JobId.Value, out job) ? BuildUIObject<IJob, UIJob>(job) : null;
            }
            set { BusinessObject.JobId = value?.Id; OnPropertyChanged(nameof(Job)); }
        }

        public UICardLookup Card
        {
            // Card and tax code come from lookup objects, not reference objects, through the
            // shared Lookup helper.
            get { return Lookup<ICardLookup, UICardLookup>(BusinessObject.CardId); }
            set { BusinessObject.CardId = value?.Id; OnPropertyChanged(nameof(Card)); }
        }

        public UITaxCodeLookup TaxCode
        {
            get { return Lookup<ITaxCodeLookup, UITaxCodeLookup>(BusinessObject.TaxCodeId); }
            set { BusinessObject.TaxCodeId = value?.Id; OnPropertyChanged(nameof(TaxCode)); }
        }
    }
}
