using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Jobs;
using VALNEVIK.Huxley.UI.Model.Facades.TaxCodes;

namespace VALNEVIK.Huxley.UI.Model.Interfaces
{
    /// <summary>A line that posts an amount to an account, with its tax code and job.</summary>
    public interface IUIFinancialLine
    {
        UIAccount Account { get; set; }
        decimal Amount { get; set; }
        decimal? AmountForeign { get; set; }
        /// <summary>Whether the amount is before tax; otherwise it includes the tax.</summary>
        bool IsTaxExclusive { get; set; }
        UIJobLookup Job { get; set; }
        UITaxCode TaxCode { get; set; }
    }
}
