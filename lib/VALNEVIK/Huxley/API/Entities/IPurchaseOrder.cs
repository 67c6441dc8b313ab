using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.API.Entities
{
    public interface IPurchaseOrder : IBusinessEventBase
    {
        int? CardId { get; set; }
        IDictionary<string, PropertyObject> Properties { get; }
        IEnumerable<IPurchaseOrderLine> Lines { get; }
        DateTime DateOccurred { get; }
        decimal TotalAmount { get; }
        ICreditTerms CreditTerms { get; }
        int? AccountId { get; set; }
    }
}
