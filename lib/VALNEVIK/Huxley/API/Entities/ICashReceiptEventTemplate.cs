/*
 * Declares what a recurring receipt template keeps, on top of the members IBusinessEventTemplate
 * gives it.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A recurring receipt: what each receipt made from it starts with.</summary>
    public interface ICashReceiptEventTemplate : IBusinessEventTemplate
    {
        string Memo { get; set; }
        int? AccountId { get; set; }
        int? CardId { get; set; }
        int? CategoryId { get; set; }
        bool IsTaxInclusive { get; set; }
        decimal ReceivedAmount { get; set; }
        /// <summary>
        /// Holds lines of any type that implements ICashReceiptEventLineBase, not just one concrete
        /// line type.
        /// </summary>
        IList<ICashReceiptEventLineBase> Lines { get; set; }
    }
}
