/*
 * Exposes the account, job, category and card ids of a wrapped line helper business object to
 * bindings. The event account id and the category id are turned into UI account and category
 * lookup models through the base-class helpers AccountOf and Lookup. Only the event account can be
 * set here; every other id is read straight through from the business object.
 */
using VALNEVIK.Huxley.ApplicationServices.Banking.Helpers;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Category;

namespace VALNEVIK.Huxley.UI.Model.Facades.Banking
{
    /// <summary>What a payment or receipt started from another screen is made of, with its account, card, category and tax code read from the file.</summary>
    public abstract class UIMoneyHelperObject<T> : UILineHelperObject<T> where T : class, ILineHelperObject
    {
        protected UIMoneyHelperObject()
        {
        }

        protected UIMoneyHelperObject(T helperObject) : base(helperObject)
        {
        }

        public UIAccount EventAccount
        {
            get { return AccountOf(BusinessObject.EventAccountId); }
            // A null account is stored as id 0. Both this property and EventAccountId write the
            // same field, but each setter raises only its own property name.
            set { BusinessObject.EventAccountId = value?.Id ?? 0; OnPropertyChanged(nameof(EventAccount)); }
        }

        public int EventAccountId
        {
            get { return BusinessObject.EventAccountId; }
            set { BusinessObject.EventAccountId = value; OnPropertyChanged(nameof(EventAccountId)); }
        }

        public int LineAccountId => BusinessObject.LineAccountId;

        public int? JobId => BusinessObject.JobId;

        public int? CategoryId => BusinessObject.CategoryId;

        public UICategoryLookup Category => Lookup<ICategoryLookup, UICategoryLookup>(BusinessObject.CategoryId);

        public int? CardId => BusinessObject.CardId;
    }
}
