/*
 * Base for the facades of transactions started from another screen. The event number, memo and
 * amount pass straight through to the wrapped IHelperObject, and two helpers turn stored ids into
 * UI objects through the Context for subclasses' getters.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Banking.Helpers;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Banking
{
    /// <summary>The common part of the facades of transactions started from another screen: the number, memo and amount, and the account and lookups read from the file.</summary>
    public abstract class UIHelperObject<T> : UIObject<T> where T : class, IHelperObject
    {
        protected UIHelperObject()
        {
        }

        protected UIHelperObject(T helperObject) : base(helperObject)
        {
        }

        public string EventId
        {
            get { return BusinessObject.EventId; }
            set { BusinessObject.EventId = value; OnPropertyChanged(nameof(EventId)); }
        }

        public string Memo
        {
            get { return BusinessObject.Memo; }
            set { BusinessObject.Memo = value; OnPropertyChanged(nameof(Memo)); }
        }

        public decimal EventAmount
        {
            get { return BusinessObject.EventAmount; }
            set { BusinessObject.EventAmount = value; OnPropertyChanged(nameof(EventAmount)); }
        }

        /// <summary>
        /// Returns null when there is no Context or the id is not found in it; nothing is cached,
        /// so each call resolves the id again.
        /// </summary>
        protected UIAccount AccountOf(int id)
        {
            IAccount account;
            return Context != null && Context.TryGetReferenceObject(id, out account) ? BuildUIObject<IAccount, UIAccount>(account) : null;
        }

        /// <summary>
        /// A null id gives null without consulting the Context; for example, a CardId of null
        /// yields no card.
        /// </summary>
        protected TUI Lookup<TLookup, TUI>(int? id) where TLookup : class, ILookupKey where TUI : UIObject<TLookup>
        {
            TLookup lookup;
            return id.HasValue && Context != null && Context.TryGetLookupObject(id.Value, out lookup) ? BuildUIObject<TLookup, TUI>(lookup) : null;
        }
    }
}
