using System;

namespace VALNEVIK.Huxley.UI.Model.Interfaces
{
    /// <summary>The date the to-do list records or pays the ticked transactions on.</summary>
    public interface IUITransactionDate
    {
        DateTime TransactionDate { get; set; }
    }
}
