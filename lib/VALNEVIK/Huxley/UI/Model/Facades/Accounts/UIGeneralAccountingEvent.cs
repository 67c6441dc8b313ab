/*
 * Editable view of a journal over IGeneralAccountingEvent. Each setter writes the business object
 * first and then raises property-changed, so bindings read the stored value. The line list is
 * built once, over the business object's own lines, and reused after that. GetListItems hands that
 * list out for tax handling, after giving it the current context and the journal's tax-inclusive
 * flag.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Events;

namespace VALNEVIK.Huxley.UI.Model.Facades.Accounts
{
    public class UIGeneralAccountingEvent : UIEntity<IGeneralAccountingEvent>, IUITaxInformationList
    {
        /// <summary>
        /// This list is built on the first read of Lines and then reused for the life of this
        /// object.
        /// </summary>
        private UIGeneralAccountingEventLineList _lines;

        public UIGeneralAccountingEvent()
        {
        }

        public UIGeneralAccountingEvent(IGeneralAccountingEvent businessObject) : base(businessObject)
        {
        }

        /// <summary>
        /// IsNew is read-only here and always comes from the business object.
        /// </summary>
        public bool IsNew => BusinessObject.IsNew;

        public string EventId
        {
            get { return BusinessObject.EventId; }
            set
            {
                BusinessObject.EventId = value;
                // Notification comes after the write, so a handler that reads EventId gets the new
                // value. Every setter below follows the same order.
                OnPropertyChanged(nameof(EventId));
            }
        }

        public DateTime DateOccurred
        {
            get { return BusinessObject.DateOccurred; }
            set
            {
                BusinessObject.DateOccurred = value;
                OnPropertyChanged(nameof(DateOccurred));
            }
        }

        public string Memo
        {
            get { return BusinessObject.Memo; }
            set
            {
                BusinessObject.Memo = value;
                OnPropertyChanged(nameof(Memo));
            }
        }

        public bool IsTaxInclusive
        {
            get { return BusinessObject.IsTaxInclusive; }
            set
            {
                BusinessObject.IsTaxInclusive = value;
                OnPropertyChanged(nameof(IsTaxInclusive));
            }
        }

        public bool IsSale
        {
            get { return BusinessObject.IsSale; }
            set
            {
                BusinessObject.IsSale = value;
                OnPropertyChanged(nameof(IsSale));
            }
        }

        public bool IsPurchase
        {
            get { return BusinessObject.IsPurchase; }
            set
            {
                BusinessObject.IsPurchase = value;
                OnPropertyChanged(nameof(IsPurchase));
            }
        }

        /// <summary>
        /// IsMigratedForeign is read-only and passed through from the business object.
        /// </summary>
        public bool IsMigratedForeign => BusinessObject.IsMigratedForeign;

        /// <summary>The screen the journal was entered on.</summary>
        public UIViewType CreatedByScreen { get; set; }

        /// <summary>
        /// This flag is held on the wrapper only and is never written to the business object.
        /// </summary>
        public bool IsInEditTemplateMode { get; set; }

        /// <summary>The journal's lines; adding or removing one here adds or removes it in the journal.</summary>
        public UIGeneralAccountingEventLineList Lines => _lines ?? (_lines = new UIGeneralAccountingEventLineList(BusinessObject.Lines));

        /// <summary>The lines, each told the journal's tax setting and session so it works out its tax.</summary>
        public IEnumerable<IUITaxInfomationListItem> GetListItems()
        {
            // The context is set on every call, so the lines get the context current at the time,
            // even one set after the list was first built.
            Lines.SetContext(Context);
            foreach (var line in Lines)
            {
                // The journal's flag is copied onto every line on each call. A line's own value is
                // overwritten, and later changes to IsTaxInclusive reach the lines only on the
                // next call.
                line.IsTaxInclusive = IsTaxInclusive;
            }
            // This returns the same cached list, not a copy, so callers work on the live lines.
            return Lines;
        }
    }
}
