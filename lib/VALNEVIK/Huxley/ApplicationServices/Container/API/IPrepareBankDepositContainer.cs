using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>The bank deposit being prepared, the next receipt number and the transactions ticked when the screen was last used.</summary>
    public interface IPrepareBankDepositContainer : IObjectContainer
    {
        ICashReceiptEvent CashReceipt { get; set; }
        string CashReceiptNextEventId { get; }
        IEnumerable<int> StoredSelectedItemIds { get; }
    }
}
