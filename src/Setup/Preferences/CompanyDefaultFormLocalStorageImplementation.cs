/*
 * Stores and reads the last used form name for each form type in the session store, without a
 * backend call. Each form type maps to its own store key, and LastUsedFormSessionHelper does the
 * reading and writing with that key. Both accessors check the context and the session store first
 * and throw HuxleyUIException instead of going on.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.RF.Framework.Forms;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Framework.Utilities;
using UIExceptionCode = VALNEVIK.Huxley.UI.API.Enums.UIExceptionCode;

namespace VALNEVIK.Huxley.UI.Controllers.Setup.Preferences
{
  /// <summary>
  /// CompanyDefaultFormLocalStorageImplementation retrieves default form from the local session storage, independent of backend call.
  /// </summary>
  public class CompanyDefaultFormLocalStorageImplementation : BaseController, ICompanyDefaultFormImplementation
  {
    /// <summary>
    /// Filled in the constructor and not changed afterwards; a form type missing from it can be
    /// neither stored nor read.
    /// </summary>
    private Dictionary<CompanyDefaultFormType, StoreKeys> _dictionary;

    public CompanyDefaultFormLocalStorageImplementation(IUIContext context)
    {
      InitializeController(context);

      // Each form type has its own key, so no two types share a stored value. A new
      // CompanyDefaultFormType needs an entry here before this class can handle it.
      _dictionary = new Dictionary<CompanyDefaultFormType, StoreKeys>
      {
        { CompanyDefaultFormType.Invoice,  StoreKeys.LastInvoiceForm},
        { CompanyDefaultFormType.PurchaseOrder,  StoreKeys.LastPurchaseOrderForm},
        { CompanyDefaultFormType.Shipper,  StoreKeys.LastShipperForm},
        { CompanyDefaultFormType.CustomerStatement,  StoreKeys.LastCustomerStatementForm},
        { CompanyDefaultFormType.SupplierStatement,  StoreKeys.LastSupplierStatementForm},
        { CompanyDefaultFormType.CustomerPayment,  StoreKeys.LastCustomerPaymentForm},
        { CompanyDefaultFormType.SupplierPayment,  StoreKeys.LastSupplierPaymentForm},
        { CompanyDefaultFormType.CustomerCredit,  StoreKeys.LastCustomerCreditForm},
        { CompanyDefaultFormType.SupplierCredit,  StoreKeys.LastSupplierCreditForm},
        { CompanyDefaultFormType.Quote,  StoreKeys.LastQuoteForm},
        { CompanyDefaultFormType.CustomerReceivable,  StoreKeys.LastCustomerReceivableForm},
        { CompanyDefaultFormType.CustomerReceipt,  StoreKeys.LastCustomerReceiptForm},
        { CompanyDefaultFormType.SupplierReceivable,  StoreKeys.LastSupplierReceivableForm},
        { CompanyDefaultFormType.SupplierReceipt,  StoreKeys.LastSupplierReceiptForm},
        { CompanyDefaultFormType.TransactionJournal, StoreKeys.LastJournalForm},
        { CompanyDefaultFormType.BanktoBankTransfer, StoreKeys.LastBankToBankTransferForm},
        { CompanyDefaultFormType.SpendMoney, StoreKeys.LastSpendMoneyForm},
        { CompanyDefaultFormType.ReceiveMoney, StoreKeys.LastReceiveMoneyForm},
        { CompanyDefaultFormType.CustomerPaymentWithInvoice, StoreKeys.LastCustomerPaymentWithInvoiceForm},
        { CompanyDefaultFormType.SupplierPaymentWithBill, StoreKeys.LastSupplierPaymentWithBillForm},
        { CompanyDefaultFormType.CustomerReceiptWithInvoice, StoreKeys.LastCustomerReceiptWithInvoiceForm},
        { CompanyDefaultFormType.SupplierReceiptWithBill, StoreKeys.LastSupplierReceiptWithBillForm},
        { CompanyDefaultFormType.CustomerCreditWithInvoice, StoreKeys.LastCustomerCreditWithInvoiceForm}
      };
    }

    /// <summary>
    /// Get the last used form value stored in a session
    /// </summary>
    public string GetStoredLastUsedFormsValue(CompanyDefaultFormType formType, string defaultValue = null)
    {
      // Context is checked before SessionStore, so a missing context reports NoFrameworkContext
      // and only a missing session store reports CantLoadSessionSettings.
      if (Context == null)
      {
        throw new HuxleyUIException(UIExceptionCode.NoFrameworkContext);
      }
      if (SessionStore == null)
      {
        throw new HuxleyUIException(UIExceptionCode.CantLoadSessionSettings);
      }
      // The helper gets the form type as well as its key.
      return LastUsedFormSessionHelper.GetStoredLastUsedFormsValue(SessionStore, GetStoreKeyFromLastUsedName(formType), formType);
    }

    /// <summary>
    /// Set the last used form value and store it to a session
    /// </summary>
    public void SetStoredLastUsedFormsValue(CompanyDefaultFormType formType, string formName)
    {
      // Same guard order as the getter, so a failed check throws before anything is stored.
      if (Context == null)
      {
        throw new HuxleyUIException(UIExceptionCode.NoFrameworkContext);
      }
      if (SessionStore == null)
      {
        throw new HuxleyUIException(UIExceptionCode.CantLoadSessionSettings);
      }

      LastUsedFormSessionHelper.SetStoredLastUsedFormsValue(SessionStore, GetStoreKeyFromLastUsedName(formType), formType, formName);
    }

    /// <summary>
    /// Uses the dictionary indexer, so a type with no entry throws KeyNotFoundException rather than
    /// returning a default key.
    /// </summary>
    public StoreKeys GetStoreKeyFromLastUsedName(CompanyDefaultFormType formType)
    {
      return _dictionary[formType];
    }
  }
}
