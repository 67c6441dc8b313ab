using System.Collections.Generic;
using VALNEVIK.Huxley.UI.Model.Facades.Events;

namespace VALNEVIK.Huxley.UI.Model.Facades.Banking
{
    /// <summary>A taxed line: its tax by tax code, and the amount taxed (debits positive, credits negative).</summary>
    public interface IUITaxInfomationListItem
    {
        IEnumerable<UITaxTransactionComponent> TaxComponents { get; }
        decimal TaxableAmount { get; }
        void CalculateTaxAmount();
        void CalculateTaxableAmount();
    }
}
