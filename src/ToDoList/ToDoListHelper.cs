/*
 * Pays one open purchase as a batch bill payment, with no UI, through a hidden pay-bill controller
 * attached to the shared context. PayBill builds the payment for the purchase's card in add mode,
 * auto-applies it, and then sets the date, account, statement text and remittance status before
 * saving. While it runs, decorator faults from the temporary context are passed on to the shared
 * context.
 */
using System;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Purchases;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.ToDoList;

namespace VALNEVIK.Huxley.UI.Controllers.ToDoList
{
    public class ToDoListHelper
    {
        readonly IUIContext _context;

        public ToDoListHelper(IUIContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Creates and saves a new pay bill event
        /// </summary>
        /// <param name="openPurchaseItem"></param>
        /// <param name="transactionDate"></param>
        /// <returns></returns>
        public bool PayBill(UIOpenPurchaseItem openPurchaseItem, DateTime transactionDate)
        {
            var payBillController = new PayBillController();
            // Add mode, keyed by the supplier card Id and the open purchase's Id, so the new
            // payment is tied to that purchase.
            var entityInfo = new EntityInfo(null, null, EditMode.AddMode, openPurchaseItem.CardId, openPurchaseItem.Id);
            var payBillContext = new PayBillContext(_context);
            payBillContext.OnDecoratorFault += payBillContext_OnDecoratorFault;
            payBillController.InitializeController(payBillContext,entityInfo);
            payBillController.InvokeInjectDataRecord(payBillController.DataRecord);
            payBillController.DataRecord.DateOccurred = transactionDate;//Set refresh event date            
            // Applies the payment before the account fields are changed, so those later settings
            // are not overwritten by the auto-apply.
            payBillController.AutoApplyPaymentToDefaultPurchase();
            payBillController.DataRecord.Account = null; //If saving as batch, we should not have an account set.
            var accountDefaultSetting = _context.DefaultAccounts.FirstOrDefault(x => x.SettingType == DefaultAccountSettingType.PayBill);
            // Uses the PayBill default account when one is configured. Otherwise the Id is set to
            // 0.
            payBillController.DataRecord.BusinessObject.AccountId = accountDefaultSetting != null ? 
                accountDefaultSetting.AccountId : (int?)0;
            payBillController.SetStatementText();

            var supplierBuyingDetails = payBillController.DataRecord.SupplierBuyingDetails;
            // Remittance status is converted from the supplier's document action only when buying
            // details exist; otherwise it keeps its loaded value.
            if (supplierBuyingDetails != null)
                payBillController.DataRecord.RemittanceStatus = supplierBuyingDetails.RemittanceStatus.ConvertDocumentActionToUIDocumentAction();

            payBillController.SaveChanges(new[] { payBillController.DataRecord });
            payBillContext.OnDecoratorFault -= payBillContext_OnDecoratorFault;
            // Returns true whenever the save does not throw. Exceptions from the save reach the
            // caller.
            return true;
        }

        void payBillContext_OnDecoratorFault(object sender, DecoratorFaultArgs e)
        {
            _context.InvokeOnDecoratorFault(e);
        }
    }
}
