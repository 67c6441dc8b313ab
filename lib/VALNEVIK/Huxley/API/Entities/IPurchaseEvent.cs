using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A bill from a supplier; a historical one was owed before the company file's conversion date.</summary>
    public interface IPurchaseEvent : IBusinessEventBase
    {
        int? CardId { get; set; }
        DateTime DateOccurred { get; set; }
        string Memo { get; set; }
        string SupplierInvoiceNumber { get; set; }
        decimal TotalAmount { get; set; }
        int? AccountId { get; set; }
        int? TaxCodeId { get; set; }
        ICreditTerms CreditTerms { get; }
        bool IsHistorical { get; }
        IDictionary<string, PropertyObject> Properties { get; }
        IEnumerable<IPurchaseEventLine> Lines { get; }
    }
}
