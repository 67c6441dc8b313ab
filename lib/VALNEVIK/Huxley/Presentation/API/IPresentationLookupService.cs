using System.Collections.Generic;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Presentation.PresentationEntities;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Presentation.API
{
    public interface IPresentationLookupService : IServiceBase
    {
        IEnumerable<ILookupKey> GetAllLookups(SetType setType);
        ICommentLookup GetCommentLookupById(int id);
        ICurrencyLookup GetCurrencyLookupById(int id);
        IEmploymentClassificationLookup GetEmploymentClassificationLookupById(int id);
        IEnumerable<IEmploymentClassificationLookup> GetAllEmploymentClassificationLookups();
        IEnumerable<IInvoiceLookup> GetAllInvoiceLookups();
        IPaymentMethodLookup GetPaymentMethodLookupById(int id);
        IEnumerable<IPaymentMethodLookup> GetAllPaymentMethodLookups();
        IEnumerable<IPriceLevelLookup> GetAllPriceLevelLookups();
        IPriceLevelLookup GetNewPriceLevelLookup();
        IReferralSourceLookup GetReferralSourceLookupById(int id);
        IEnumerable<IReferralSourceLookup> GetAllReferralSourceLookups();
        IShippingMethodLookup GetShippingMethodLookupById(int id);
        IEnumerable<IShippingMethodLookup> GetAllShippingMethodLookups();
        ISuperannuationFundLookup GetSuperannuationFundLookupById(int id);
        IEnumerable<ISuperannuationFundLookup> GetAllSuperannuationFundLookups();
        ITaxCodeLookup GetTaxCodeLookupById(int id);
        IEnumerable<IUserLookup> GetAllUserLookups();
        IAccountLookup GetAccountLookupById(int id);
        IAgedTransactionItem GetInvoiceBySaleEventId(int saleEventId);
        IAgedTransactionItem GetInvoiceBySaleOrderId(int saleOrderId);
        decimal GetPurchaseEventBalanceDue(int purchaseEventId);
        decimal GetPurchaseOrderBalanceDue(int purchaseOrderId);
    }
}
