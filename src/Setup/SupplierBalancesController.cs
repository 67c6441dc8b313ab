/*
 * Shows supplier balances in two forms: a summary built from supplier lookups, and a per-supplier
 * detail of purchase register lines. Loading takes the purchase register summary from the balances
 * container and keeps its linked account balance; a missing container throws. CardId chooses the
 * supplier for GetDetail and TotalDetailBalance. Both totals use the _totalPurchases field. Each
 * data reset marks it stale, and TotalPurchasesBalance recomputes it on its next read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.CodeAnnotations;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.CompanyFile;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using static VALNEVIK.Huxley.UI.Resources.Constants;
using VALNEVIK.Huxley.UI.Framework.Exception;

namespace VALNEVIK.Huxley.UI.Controllers.Setup
{
    /// <summary>
    /// See http://msdn.microsoft.com/en-us/library/z5z9kes2.aspx for more information on SerializableAttribute.
    /// </summary>
    [Serializable]
    [Obfuscation(Exclude = false, ApplyToMembers = false)]
    public class SupplierBalancesController : BaseControllerBusinessObject<IPresentationPurchasesService, IPurchaseRegisterSummary, UIPurchaseRegister>
    {
        public SupplierBalancesController()
        {
            // IsSummary starts false for every new controller.
            IsSummary = false;
        }

        public new BalancesSupplierContext Context
        {
            // When the base context is of another type, a new wrapper around it is built on every
            // access.
            get { return (base.Context is BalancesSupplierContext) ? (BalancesSupplierContext)base.Context : new BalancesSupplierContext(base.Context); }
        }

        protected override void OnAfterInitializedController()
        {
            // Read once here, so TransactionsCantBeChanged does not follow later changes to the
            // preference. Before this runs, the field keeps its default of true.
            _transactionCantBeChanged = !CompanyPreferences.ChangeableTransactions;
        }

        [MethodName(UIContextMethodNames.GetDetail)]
        [Obfuscation(Exclude = true, ApplyToMembers = false)]
        public object GetDetail()
        {
            // With no card selected, null is returned rather than an empty list. With a card, a
            // new list of that card's lines is built on each call.
            if (_cardId.HasValue)
            {
                return DataList.Where(x => x.CardId == _cardId).ToList();
            }

            return null;
        }

        [MethodName(UIContextMethodNames.GetSummary)]
        [Obfuscation(Exclude = true, ApplyToMembers = false)]
        public object GetSummary()
        {
            // The null-conditional makes a missing container give null, the same as missing
            // lookups.
            var suppliersLookups = this.Context.GetContainerObject()?.SupplierLookups;
            if (suppliersLookups != null)
            {
                return new UIObjectBindingList<UICardBalance, ICardLookup>(suppliersLookups, Context);
            }
            else
            {
                return null;
            }
        }

        protected override IEnumerable<IPurchaseRegisterSummary> GetDataObjectList()
        {
            var container = this.Context.GetBalancesSupplierContainer();
            if (container == null)
            {
                throw new HuxleyUIException(UIExceptionCode.BalancesSupplierContainerIsNull);
            }

            // Stored as a side effect of loading, so LinkedAccountBalance reflects the container
            // only after the list has been loaded.
            _linkedAccountBalance = container.LinkedAccountBalance;

            return container.PurchaseRegisterSummary;
        }

        [MethodName(UIContextMethodNames.TransactionsCantBeChanged)]
        [Obfuscation(Exclude = true, ApplyToMembers = false)]
        public bool TransactionsCantBeChanged
        {
            get { return _transactionCantBeChanged; }
        }

        protected override void OnResetData(bool repopulateOnly)
        {
            base.OnResetData(repopulateOnly);
            // Marks the cached total stale so the next read recomputes it from the reloaded list.
            _needResetTotalPurchases = true;
        }

        public decimal TotalDetailBalance
        {
            get 
            {
                // Sums BalanceDue over the selected card's Item lines; for example, lines of 100
                // and 50 give 150. It computes only while the stale flag is set, otherwise it
                // returns 0. The sum is stored in _totalPurchases but the flag is left set.
                if (_needResetTotalPurchases)
                {
                    if (_cardId.HasValue)
                    {
                        _totalPurchases = DataList.Where(x => (x.CardId == _cardId) && x.Type == PurchaseRegisterType.Item).Sum(x => x.BalanceDue);
                        return _totalPurchases;
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    return 0;
                }
            }
        }

        [MethodName(UIContextMethodNames.TotalPurchasesBalance)]
        [Obfuscation(Exclude = true, ApplyToMembers = false)]
        public decimal TotalPurchasesBalance
        {
            get
            {
                if (_needResetTotalPurchases)
                {
                    // Sums BalanceDue of Item lines across all suppliers and then clears the stale
                    // flag. Later reads reuse this sum until the next reset, and any per-card sum
                    // left in the field is replaced here.
                    _totalPurchases = DataList.Where(x => x.Type == PurchaseRegisterType.Item).Sum(x => x.BalanceDue);
                    _needResetTotalPurchases = false;
                }
                return _totalPurchases;
            }
        }

        [MethodName(UIContextMethodNames.LinkedAccountBalance)]
        [Obfuscation(Exclude = true, ApplyToMembers = false)]
        public decimal LinkedAccountBalance
        {
            get
            {
                return _linkedAccountBalance;
            }
        }

        [MethodName(UIContextMethodNames.IsSummary)]
        [Obfuscation(Exclude = true, ApplyToMembers = false)]
        public bool IsSummary { get; set; }

        [MethodName(UIContextMethodNames.CardId)]
        [Obfuscation(Exclude = true, ApplyToMembers = false)]
        public int? CardId
        {
            get
            {
                return _cardId;
            }
            set
            {
                _cardId = value;
            }
        }

        #region Fields

        /// <summary>
        /// Stays true until OnAfterInitializedController reads the preference.
        /// </summary>
        private bool _transactionCantBeChanged = true;
        private decimal _linkedAccountBalance = 0;
        private decimal _totalPurchases = 0;
        /// <summary>
        /// Starts true so the first total read computes a value.
        /// </summary>
        private bool _needResetTotalPurchases = true;
        private int? _cardId = null;

        #endregion
    }

    /// <summary>
    /// Setters are internal, so only code in the same assembly can fill these values.
    /// </summary>
    public class SupplierSummaryView
    {
        public string SupplierName { get; internal set; }
        public int SupplierId { get; internal set; }
        public string CardId { get; internal set; }
        public decimal BalanceDue { get; internal set; }
    }
}
