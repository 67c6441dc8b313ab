/*
 * A property bag for the pay liabilities screen. It carries the payment, the liability summaries
 * the screen lists, the rows the user picked, the editing flag, the next number, the account
 * balance and the card.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public class PayLiabilitiesContainer : IPayLiabilitiesContainer
    {
        public IPayLiabilityEvent PayLiabilityEvent { get; set; }
        public List<IPayLiabilitySummary> PayLiabilitySummaryList { get; set; } = new List<IPayLiabilitySummary>();
        /// <summary>
        /// Null unless the screen sets it. The save treats null as no rows.
        /// </summary>
        public List<PayLiabilitiesContainerRow> RowList { get; set; }
        public bool IsFinanciallyEditable { get; set; }
        public string NextEventId { get; set; }
        public IAccountBalance AccountBalance { get; set; }
        public ICard CardEntity { get; set; }
    }
}
