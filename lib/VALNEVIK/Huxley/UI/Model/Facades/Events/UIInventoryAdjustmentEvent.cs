/*
 * Wraps an inventory adjustment business object for the UI: each setter writes through to the
 * business object and raises a change notification so bound views refresh. The lines are wrapped
 * lazily in a list that shares the business object's own line collection and is given this
 * adjustment's context. Injecting a new business object drops that wrapper, so the next read of
 * Lines rebuilds it over the new lines. The category is kept both as a UI object here and as an id
 * on the business object, and lookups resolve through the context.
 */
using System;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Category;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    public class UIInventoryAdjustmentEvent : UIEntity<IInventoryAdjustmentEvent>
    {
        private UIInventoryAdjustmentEventLineList _lines;

        public UIInventoryAdjustmentEvent()
        {
        }

        public UIInventoryAdjustmentEvent(IInventoryAdjustmentEvent businessObject) : base(businessObject)
        {
        }

        public override void InjectBusinessObject(IInventoryAdjustmentEvent businessObject)
        {
            base.InjectBusinessObject(businessObject);
            // Dropping the cached list matters: otherwise Lines would keep editing the line
            // collection of the previous business object.
            _lines = null;
        }

        public bool IsNew => BusinessObject.IsNew;

        /// <summary>The inventory journal number; cleared, the next free number is given on save.</summary>
        public string InventoryJournalNo
        {
            get { return BusinessObject.EventId; }
            set { BusinessObject.EventId = value; OnPropertyChanged(nameof(InventoryJournalNo)); }
        }

        public DateTime DateOccurred
        {
            get { return BusinessObject.DateOccurred; }
            set { BusinessObject.DateOccurred = value; OnPropertyChanged(nameof(DateOccurred)); }
        }

        /// <summary>The date the adjustment had when loaded, to tell a changed date.</summary>
        public DateTime? OriginalDateOccurred { get; private set; }

        /// <summary>
        /// Stored apart from DateOccurred, so later edits to DateOccurred leave this value
        /// unchanged.
        /// </summary>
        public void SetOriginalDateOccurred(DateTime date)
        {
            OriginalDateOccurred = date;
        }

        /// <summary>The date of the adjustment last saved in this session.</summary>
        public DateTime LastDateOccurred { get; set; }

        public string Memo
        {
            get { return BusinessObject.Memo; }
            set { BusinessObject.Memo = value; OnPropertyChanged(nameof(Memo)); }
        }

        public UICategory Category { get; private set; }

        public void InjectUICategory(UICategory category)
        {
            Category = category;
            // A null category clears the id as well, through the null-conditional.
            BusinessObject.CategoryId = category?.Id;
            OnPropertyChanged(nameof(Category), true);
        }

        public UIInventoryAdjustmentEventLineList Lines
        {
            get
            {
                // The list is built once, on the first read, and reused after that.
                if (_lines == null)
                {
                    _lines = new UIInventoryAdjustmentEventLineList(BusinessObject.Lines, this);
                    // The context is handed over only if one is already set at this first read.
                    if (Context != null)
                    {
                        _lines.SetContext(Context);
                    }
                }
                return _lines;
            }
        }

        /// <summary>The lookup row of the given id as its UI model; null when there is none.</summary>
        public TUIModel BuildLookup<TUIModel, TLookup>(int id)
            where TUIModel : UIObject<TLookup>
            where TLookup : class, ILookupKey
        {
            TLookup lookup;
            // Returns null when there is no context or when the id has no lookup row.
            return Context != null && Context.TryGetLookupObject(id, out lookup) ? BuildUIObject<TLookup, TUIModel>(lookup) : null;
        }
    }
}
