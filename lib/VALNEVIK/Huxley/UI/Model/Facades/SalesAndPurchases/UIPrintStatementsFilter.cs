/*
 * Holds the statement kind, the card, the period and the print form in its own fields rather than
 * in the wrapped StatementSummaryFilter. ConvertToDTO turns them into a new filter for the query,
 * and UpdateFilter copies another instance's choices across. ValidationResultsLocal reports an
 * error until a form is chosen. The option flags are plain properties kept beside these and are
 * not part of the query.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Reporting;

namespace VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases
{
    /// <summary>The statements asked for: their kind, one customer or all, the statement date and the form to print them on.</summary>
    public class UIPrintStatementsFilter : UIObject<IStatementSummaryFilter>
    {
        private StatementTypeFilter _statementType;
        private UICardLookup _card;
        private DateTime _fromDate = DateTime.Today.AddMonths(-1);
        private DateTime _toDate = DateTime.Today;
        private UIFormTemplateDefinition _selectedFormforCheque;

        public UIPrintStatementsFilter() : base(new StatementSummaryFilter())
        {
        }

        public StatementTypeFilter StatementType
        {
            get => _statementType;
            set { _statementType = value; OnPropertyChanged(nameof(StatementType)); }
        }

        public UICardLookup Card
        {
            get => _card;
            set { _card = value; OnPropertyChanged(nameof(Card)); }
        }

        public DateTime FromDate
        {
            get => _fromDate;
            set { _fromDate = value; OnPropertyChanged(nameof(FromDate)); }
        }

        public DateTime ToDate
        {
            get => _toDate;
            set { _toDate = value; OnPropertyChanged(nameof(ToDate)); }
        }

        public UIFormTemplateDefinition SelectedFormforCheque
        {
            get => _selectedFormforCheque;
            set { _selectedFormforCheque = value; OnPropertyChanged(nameof(SelectedFormforCheque)); }
        }

        /// <summary>
        /// A fixed year-month-day pattern, the same for every instance.
        /// </summary>
        public string DateQueryFormat => "yyyy-MM-dd";

        /// <summary>
        /// These option flags and IsBlankType raise no change notification.
        /// </summary>
        public bool OnlyIncludeInvoicesToStatementDate { get; set; }

        public bool AddFinanceCharges { get; set; }

        public bool ShowItemisedPaymentDetails { get; set; }

        /// <summary>While set, the filter asks only for the kind last used, not for statements.</summary>
        public bool IsBlankType { get; set; }

        /// <summary>
        /// Copies only the five notifying properties; the three option flags and IsBlankType keep
        /// their own values.
        /// </summary>
        public void UpdateFilter(UIPrintStatementsFilter filter)
        {
            StatementType = filter.StatementType;
            Card = filter.Card;
            FromDate = filter.FromDate;
            ToDate = filter.ToDate;
            SelectedFormforCheque = filter.SelectedFormforCheque;
        }

        public IStatementSummaryFilter ConvertToDTO()
        {
            // With IsBlankType set the kind is sent as null. A null Card sends a null CardId, and
            // no form sends a null template name. The option flags and DateQueryFormat are not
            // part of the result.
            return new StatementSummaryFilter
            {
                StatementType = IsBlankType ? (StatementTypeFilter?)null : StatementType,
                CardId = Card?.Id,
                FromDate = FromDate,
                ToDate = ToDate,
                FormTemplateName = SelectedFormforCheque?.FormTemplateName
            };
        }

        public override IEnumerable<IUIValidationResult> ValidationResultsLocal()
        {
            // The period is not checked here, so a FromDate after ToDate passes validation.
            if (SelectedFormforCheque == null)
            {
                yield return new UIValidationResult(this, nameof(SelectedFormforCheque), Severity.Error, "Choose a form to print the statements on.");
            }
        }
    }
}
