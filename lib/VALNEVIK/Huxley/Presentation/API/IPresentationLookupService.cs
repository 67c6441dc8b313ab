using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Presentation.PresentationEntities;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Presentation.API
{
    public interface IPresentationLookupService : IServiceBase
    {
        IEnumerable<ILookupKey> GetAllLookups(SetType setType);
        IEnumerable<ILookupKey> GetAllLookups(SetType setType, int? id);
        ICategoryLookup GetCategoryLookupById(int id);
        ICommentLookup GetCommentLookupById(int id);
        ICurrencyLookup GetCurrencyLookupById(int id);
        ICustomListValueLookup GetCustomListValueLookupById(int id);
        IEnumerable<ICustomListValueLookup> GetCustomListValueLookupsByTypeIndex(CustomListType listType, int index);
        int GetCustomListId(CustomListType listType, int index);
        IEmploymentClassificationLookup GetEmploymentClassificationLookupById(int id);
        IEnumerable<IEmploymentClassificationLookup> GetAllEmploymentClassificationLookups();
        IEnumerable<ICardLookup> GetAllEmployeeLookups();
        IEnumerable<IInvoiceLookup> GetAllInvoiceLookups();
        IEnumerable<IBillLookup> GetAllBillLookups();
        IItemLookup GetItemLookupById(int id);
        IEnumerable<IItemLookup> GetAllItemLookups();
        IEnumerable<IItemActivityLookup> GetItemActivityLookups();
        IItemActivityLookup GetTimeBillingSaleActivityLookupById(int id);
        IItemActivityLookup GetTimeBillingSaleItemLookupById(int id);
        IJobLookup GetJobLookupById(int id);
        ILocationLookup GetLocationLookupById(int id);
        IEnumerable<ILocationLookup> GetAllLocationLookups();
        IEnumerable<ILocationLookup> GetShipAndSellLocationLookups();
        IEnumerable<ILocationDetailLookup> GetAllLocationDetailLookups();
        IEnumerable<IItemLocationInventoryLookup> GetItemInventoryPerLocation();
        IEnumerable<ILookupKey> GetAllItemLookupKeys();
        IEnumerable<IJobLookup> GetAllJobLookups();
        IEnumerable<IJobLookup> GetDetailJobLookups();
        IEnumerable<IJobLookup> GetHeaderJobLookups();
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
        IEnumerable<IAccountLookup> GetDetailAccountLookupsBySubAccountTypes(SubAccountType[] subAccountTypes);
        IEnumerable<IAccountLookup> GetDetailAccountLookups();
        IActivityLookup GetActivityLookupById(int id);
        IEnumerable<IActivityLookup> GetAllActivityLookups(bool activeOnly);
        ICardLookup GetCardLookupById(int id);
        IEnumerable<ICardLookup> GetAllCardLookups();
        IEnumerable<ICardLookup> GetAllCustomerLookups();
        IEnumerable<ICardLookup> GetAllEmployeeSupplierLookups();
        IEnumerable<IPayrollCategoriesLookup> GetAllPayrollCategoriesLookups();
        IEnumerable<IPayrollCategoriesLookup> GetAllPayrollCategoriesExceptGroupsLookups();
        IEnumerable<IPayrollCategoriesLookup> GetWagesSuperDeductionAndGroupsPayrollCategoriesLookups();
        IEnumerable<IPayrollCategoriesLookup> GetHourlySalaryWagesAndGroupsPayrollCategoriesLookups();
        IEnumerable<IPayrollCategoriesLookup> GetHourlyWagesAndGroupsPayrollCategoriesLookups();
        IEnumerable<IPayrollCategoriesLookup> GetHourlyWagesPayrollCategoryLookup();
        IEnumerable<IPayrollCategoriesLookup> GetHourlyWagesPayrollCategoryLookupByEmployeeCard(int cardId);
        IEnumerable<IPayrollCategoriesLookup> GetDeductionPayrollCategoryLookups();
        IEnumerable<IPayrollCategoriesLookup> GetExpensePayrollCategoryLookups();
        IEnumerable<IPayrollCategoriesLookup> GetSuperannuationPayrollCategoryLookups();
        IEnumerable<IPayrollCategoriesLookup> GetTaxPayrollCategoryLookups();
        ITaxTableLookup GetTaxTableLookupById(int id);
    }
}
