/*
 * Declares what a recurring payment template keeps, on top of the members IBusinessEventTemplate
 * gives it.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A recurring payment: what each payment made from it starts with.</summary>
    public interface ICashPaymentEventTemplate : IBusinessEventTemplate
    {
        string Memo { get; set; }
        /// <summary>
        /// Nullable, as are CardId and CategoryId, so a template can be stored with any of them
        /// unset.
        /// </summary>
        int? AccountId { get; set; }
        int? CardId { get; set; }
        int? CategoryId { get; set; }
        bool IsTaxInclusive { get; set; }
        decimal PaidAmount { get; set; }
        IList<ICashPaymentEventLineBase> Lines { get; set; }
    }
}
