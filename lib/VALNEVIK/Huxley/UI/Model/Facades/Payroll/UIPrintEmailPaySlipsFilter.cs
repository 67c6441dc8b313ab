/*
 * Holds the choices for printing or emailing pay slips. The employee card, event id range, custom
 * list values, dates, identifiers, unprinted-only flag and copy count all write through to a
 * filter object created by the constructor. The form template is kept only in this wrapper. Custom
 * list values are stored as ids and turned back into wrappers through the Context when read.
 * UpdateFilter copies every choice from another filter, so a screen can work on a copy and then
 * take its values back.
 */
using System;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.CustomLists;
using VALNEVIK.Huxley.UI.Model.Facades.Reporting;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll
{
    /// <summary>The pay slips asked for, and the form and copies they print on.</summary>
    public class UIPrintEmailPaySlipsFilter : UIObject<IUIPrintEmailPaySlipsFilter>
    {
        /// <summary>
        /// Not part of the filter object, so it is set only through its property or by
        /// UpdateFilter.
        /// </summary>
        private UIFormTemplateDefinition _formTemplateDefinition;

        /// <summary>
        /// The only constructor, so every instance starts from a new filter object.
        /// </summary>
        public UIPrintEmailPaySlipsFilter() : base(new PrintEmailPaySlipsFilter())
        {
        }

        public int? CardId
        {
            get { return BusinessObject.CardId; }
            set { BusinessObject.CardId = value; OnPropertyChanged(nameof(CardId)); }
        }

        public string ChequeFromId
        {
            get { return BusinessObject.ChequeFromId; }
            set { BusinessObject.ChequeFromId = value; OnPropertyChanged(nameof(ChequeFromId)); }
        }

        public string ChequeToId
        {
            get { return BusinessObject.ChequeToId; }
            set { BusinessObject.ChequeToId = value; OnPropertyChanged(nameof(ChequeToId)); }
        }

        public UICustomListValue CustomList1Value
        {
            // A value is stored by id only, and clearing it stores a null id. Reading it back
            // gives null when the id is empty or not found.
            get { return CustomListValue(BusinessObject.CustomList1ValueId); }
            set { BusinessObject.CustomList1ValueId = value?.Id; OnPropertyChanged(nameof(CustomList1Value)); }
        }

        public UICustomListValue CustomList2Value
        {
            get { return CustomListValue(BusinessObject.CustomList2ValueId); }
            set { BusinessObject.CustomList2ValueId = value?.Id; OnPropertyChanged(nameof(CustomList2Value)); }
        }

        public UICustomListValue CustomList3Value
        {
            get { return CustomListValue(BusinessObject.CustomList3ValueId); }
            set { BusinessObject.CustomList3ValueId = value?.Id; OnPropertyChanged(nameof(CustomList3Value)); }
        }

        public DateTime? FromDate
        {
            get { return BusinessObject.FromDate; }
            set { BusinessObject.FromDate = value; OnPropertyChanged(nameof(FromDate)); }
        }

        public DateTime? ToDate
        {
            get { return BusinessObject.ToDate; }
            set { BusinessObject.ToDate = value; OnPropertyChanged(nameof(ToDate)); }
        }

        /// <summary>Identifiers the employees' cards must have (each letter one identifier).</summary>
        public string Identifiers
        {
            get { return BusinessObject.Identifiers; }
            set { BusinessObject.Identifiers = value; OnPropertyChanged(nameof(Identifiers)); }
        }

        public bool SelectUnprintedOnly
        {
            get { return BusinessObject.SelectUnprintedOnly; }
            set { BusinessObject.SelectUnprintedOnly = value; OnPropertyChanged(nameof(SelectUnprintedOnly)); }
        }

        /// <summary>
        /// Passed through unchanged; no range is checked here, so zero or a negative count is
        /// stored as given.
        /// </summary>
        public int PrintNCopiesOfEach
        {
            get { return BusinessObject.PrintNCopiesOfEach; }
            set { BusinessObject.PrintNCopiesOfEach = value; OnPropertyChanged(nameof(PrintNCopiesOfEach)); }
        }

        public UIFormTemplateDefinition FormTemplateDefinition
        {
            get { return _formTemplateDefinition; }
            set { _formTemplateDefinition = value; OnPropertyChanged(nameof(FormTemplateDefinition)); }
        }

        /// <summary>
        /// Copies every choice from the given filter. Most values go through the setters, so each
        /// raises its own change notice.
        /// </summary>
        public void UpdateFilter(UIPrintEmailPaySlipsFilter filter)
        {
            CardId = filter.CardId;
            ChequeFromId = filter.ChequeFromId;
            ChequeToId = filter.ChequeToId;
            // The custom list ids are copied straight onto the filter object, bypassing the
            // setters, so no change notice is raised for CustomList1Value, CustomList2Value or
            // CustomList3Value.
            BusinessObject.CustomList1ValueId = filter.BusinessObject.CustomList1ValueId;
            BusinessObject.CustomList2ValueId = filter.BusinessObject.CustomList2ValueId;
            BusinessObject.CustomList3ValueId = filter.BusinessObject.CustomList3ValueId;
            FromDate = filter.FromDate;
            ToDate = filter.ToDate;
            Identifiers = filter.Identifiers;
            SelectUnprintedOnly = filter.SelectUnprintedOnly;
            PrintNCopiesOfEach = filter.PrintNCopiesOfEach;
            // The template is taken by reference, so after the copy both filters point at the same
            // template object.
            FormTemplateDefinition = filter.FormTemplateDefinition;
        }

        private UICustomListValue CustomListValue(int? id)
        {
            ICustomListValue value;
            // Gives null for a missing id, a missing Context, or an id the Context cannot find;
            // otherwise the found value is wrapped as a UICustomListValue.
            return id.HasValue && Context != null && Context.TryGetReferenceObject(id.Value, out value) ? BuildUIObject<ICustomListValue, UICustomListValue>(value) : null;
        }
    }
}
