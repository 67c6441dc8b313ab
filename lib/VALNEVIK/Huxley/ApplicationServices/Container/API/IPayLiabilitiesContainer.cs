using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>The pay liabilities screen's records: the payment, the liabilities unpaid, and what the rules say of them.</summary>
    public interface IPayLiabilitiesContainer : IObjectContainer
    {
        IPayLiabilityEvent PayLiabilityEvent { get; set; }
        List<IPayLiabilitySummary> PayLiabilitySummaryList { get; }
        List<PayLiabilitiesContainerRow> RowList { get; set; }
        bool IsFinanciallyEditable { get; }
        string NextEventId { get; }
        IAccountBalance AccountBalance { get; }
        ICard CardEntity { get; }
    }
}
