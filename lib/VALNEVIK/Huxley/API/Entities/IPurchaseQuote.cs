/*
 * Purchase quote that adds a read-only sequence of lines and a total amount to IPurchaseBase.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.API.Entities
{
    public interface IPurchaseQuote : IPurchaseBase
    {
        IEnumerable<IPurchaseQuoteLine> Lines { get; }
        decimal TotalAmount { get; }
    }
}
