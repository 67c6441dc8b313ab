/*
 * Presents one reimbursable expense as a tickable row and lets the charged amount be overridden
 * without touching the underlying summary. The item, account and activity to reimburse with are
 * looked up by id in the reference objects of Context, and each comes back as a UI wrapper or
 * null. GetActivityOrItemId then reduces those ids to one id.
 */
using System;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.InventoryItems;
using VALNEVIK.Huxley.UI.Model.Facades.TimeBilling;

namespace VALNEVIK.Huxley.UI.Model.Facades.Reimburse
{
    /// <summary>An expense to charge back to a customer, with the amount it is charged at.</summary>
    public class UICustomerReimburseSummary : UIObject<ICustomerReimburseSummary>, IUICheckable
    {
        private bool _checked;
        /// <summary>
        /// Null means no override, so ReimburseAmount falls back to Cost.
        /// </summary>
        private decimal? _reimburseAmount;

        public UICustomerReimburseSummary()
        {
        }

        public UICustomerReimburseSummary(ICustomerReimburseSummary summary) : base(summary)
        {
        }

        public bool Checked
        {
            get { return _checked; }
            set { _checked = value; OnPropertyChanged(nameof(Checked)); }
        }

        public bool ReadOnly { get; set; }

        public Type DomainType => BusinessObject.DomainType;

        public int JobId => BusinessObject.JobId;

        public int? ItemId => BusinessObject.ItemId;

        public decimal? UnitCount => BusinessObject.UnitCount;

        public string Description => BusinessObject.Description;

        public decimal? Cost => BusinessObject.Cost;

        /// <summary>What the customer is charged: the cost unless a markup was put on it.</summary>
        public decimal? ReimburseAmount
        {
            // With Cost 100 and nothing set, this gives 100; after setting 110 it gives 110;
            // setting null again brings back 100.
            get { return _reimburseAmount ?? BusinessObject.Cost; }
            set { _reimburseAmount = value; OnPropertyChanged(nameof(ReimburseAmount)); }
        }

        public UIItem ReimburseItem => Lookup<IItem, UIItem>(BusinessObject.ReimburseItemId);

        public UIAccount ReimburseAccount => Lookup<IAccount, UIAccount>(BusinessObject.ReimburseAccountId);

        public UIItemActivityLookup ReimburseActivityItem
        {
            get
            {
                IActivity activity;
                // Returns null when there is no activity id, no Context, or no matching reference
                // object. The activity is fetched as IActivity and then cast, so it bypasses
                // Lookup.
                return BusinessObject.ReimburseActivityId.HasValue && Context != null && Context.TryGetReferenceObject(BusinessObject.ReimburseActivityId.Value, out activity)
                    ? BuildUIObject<IItemActivityLookup, UIItemActivityLookup>(activity as IItemActivityLookup)
                    : null;
            }
        }

        /// <summary>The activity the expense is charged with, else the item.</summary>
        public int GetActivityOrItemId()
        {
            // Takes the first id present in this order: activity, reimburse item, then the
            // expense's own item. Activity null and reimburse item 7 gives 7; all three null gives
            // 0.
            return BusinessObject.ReimburseActivityId ?? BusinessObject.ReimburseItemId ?? BusinessObject.ItemId ?? 0;
        }

        /// <summary>
        /// Shared by ReimburseItem and ReimburseAccount, so each reads the record afresh on every
        /// get. It yields null unless the id has a value, Context exists and the record is found.
        /// </summary>
        private TUI Lookup<T, TUI>(int? id) where T : class, VALNEVIK.Huxley.API.Core.IBusinessObject where TUI : UIObject<T>
        {
            T record;
            return id.HasValue && Context != null && Context.TryGetReferenceObject(id.Value, out record) ? BuildUIObject<T, TUI>(record) : null;
        }
    }
}
