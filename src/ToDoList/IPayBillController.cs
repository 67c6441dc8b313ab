/*
 * Declares a pay-bill controller that is set up from a context and entity info, exposes its event
 * record, applies payments to open purchase lines and saves changed entities.
 */
namespace VALNEVIK.Huxley.UI.Controllers.ToDoList
{
    using System.Collections.Generic;

    using VALNEVIK.Huxley.UI.API.Base;
    using VALNEVIK.Huxley.UI.Model.Facades.Events;
    using VALNEVIK.Huxley.UI.Model.Facades.ToDoList;

    public interface IPayBillController
    {
        SaveResult SaveChanges(IEnumerable<IUIObject> entitiesToSave);

        void SetStatementText();

        UIPayBillEvent DataRecord { get; }

        void ApplyPaymentToLine(UIOpenPurchaseItem openPurchaseItem);

        void InitializeController(IUIContext context, EntityInfo entityInfo);
    }
}
