/*
 * Serves the lookup rows that pickers and forms use, read from the company file. Most methods go
 * through All, which copies every record FindAll gives for a lookup interface, or ById, which
 * copies the one record found by id. Filters such as card type, header flag or payroll category
 * type then run in memory on those copies. GetAllLookups maps a SetType to its lookup interface
 * through a fixed table and keeps the records of that type. The balance and tax table methods read
 * records directly instead of copies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.API.Presentation.PresentationEntities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.PresentationDomain.PresentationEntities.Lookups;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// Reads the light lookup rows of the company file: every stored record that is a row of the
    /// asked lookup kind, as a detached copy.
    /// </summary>
    public class PresentationLookupService : IPresentationLookupService
    {
        /// <summary>
        /// Only the set types listed here are served by GetAllLookups; any other gives an empty
        /// result, so a new set type needs its entry here.
        /// </summary>
        private static readonly Dictionary<SetType, Type> LookupTypes = new Dictionary<SetType, Type>
        {
            { SetType.Card, typeof(ICardLookup) },
            { SetType.Account, typeof(IAccountLookup) },
            { SetType.Category, typeof(ICategoryLookup) },
            { SetType.Comment, typeof(ICommentLookup) },
            { SetType.Currency, typeof(ICurrencyLookup) },
            { SetType.EmploymentClassification, typeof(IEmploymentClassificationLookup) },
            { SetType.PaymentMethod, typeof(IPaymentMethodLookup) },
            { SetType.PriceLevel, typeof(IPriceLevelLookup) },
            { SetType.ReferralSource, typeof(IReferralSourceLookup) },
            { SetType.ShippingMethod, typeof(IShippingMethodLookup) },
            { SetType.TaxCode, typeof(ITaxCodeLookup) },
            { SetType.User, typeof(IUserLookup) },
        };

        private readonly CompanyFileDatabase _database;

        public PresentationLookupService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public IEnumerable<ILookupKey> GetAllLookups(SetType setType)
        {
            Type type;
            if (!LookupTypes.TryGetValue(setType, out type))
            {
                return Enumerable.Empty<ILookupKey>();
            }
            // Reads every lookup-keyed record and keeps those implementing the mapped interface. A
            // record that implements several lookup interfaces can therefore appear under more
            // than one set type.
            return All<ILookupKey>().Where(type.IsInstanceOfType).ToList();
        }

        /// <summary>The rows of a lookup kind, or only the row of the given id.</summary>
        public IEnumerable<ILookupKey> GetAllLookups(SetType setType, int? id)
        {
            // A null id keeps every row, and an id with no match gives an empty list rather than
            // an error.
            return GetAllLookups(setType).Where(l => id == null || l.Id == id).ToList();
        }

        public IAccountLookup GetAccountLookupById(int id) => ById<IAccountLookup>(id);

        public IEnumerable<IAccountLookup> GetDetailAccountLookupsBySubAccountTypes(SubAccountType[] subAccountTypes) =>
            All<IAccountLookup>().Where(a => !a.IsHeader && subAccountTypes.Contains(a.SubType)).ToList();

        public IEnumerable<IAccountLookup> GetDetailAccountLookups() => All<IAccountLookup>().Where(a => !a.IsHeader).ToList();

        public IActivityLookup GetActivityLookupById(int id) => ById<IActivityLookup>(id);

        /// <summary>
        /// With activeOnly false, inactive activities come back too.
        /// </summary>
        public IEnumerable<IActivityLookup> GetAllActivityLookups(bool activeOnly) => All<IActivityLookup>().Where(a => !activeOnly || a.IsActive).ToList();

        public ICardLookup GetCardLookupById(int id) => ById<ICardLookup>(id);

        public IEnumerable<ICardLookup> GetAllCardLookups() => All<ICardLookup>();

        /// <summary>
        /// Each card type method filters the full copied card list by Type, so each call reads and
        /// copies every card.
        /// </summary>
        public IList<ICardLookup> GetAllCustomerLookups() => All<ICardLookup>().Where(c => c.Type == CardType.Customer).ToList();

        public IList<ICardLookup> GetAllEmployeeLookups() => All<ICardLookup>().Where(c => c.Type == CardType.Employee).ToList();

        public IList<ICardLookup> GetAllPersonalLookups() => All<ICardLookup>().Where(c => c.Type == CardType.Personal).ToList();

        public IList<ICardLookup> GetAllSupplierLookups() => All<ICardLookup>().Where(c => c.Type == CardType.Supplier).ToList();

        /// <summary>
        /// Customers and personal cards are left out; employees and suppliers come back together in
        /// stored order.
        /// </summary>
        public IEnumerable<ICardLookup> GetAllEmployeeSupplierLookups() => All<ICardLookup>().Where(c => c.Type == CardType.Employee || c.Type == CardType.Supplier).ToList();

        public ICategoryLookup GetCategoryLookupById(int id) => ById<ICategoryLookup>(id);

        public ICommentLookup GetCommentLookupById(int id) => ById<ICommentLookup>(id);

        public ICurrencyLookup GetCurrencyLookupById(int id) => ById<ICurrencyLookup>(id);

        public ICustomListValueLookup GetCustomListValueLookupById(int id) => ById<ICustomListValueLookup>(id);

        public IEnumerable<ICustomListValueLookup> GetCustomListValueLookupsByTypeIndex(CustomListType listType, int index) =>
            All<ICustomListValueLookup>().Where(v => v.ListType == (int)listType && v.ListIndex == index).ToList();

        /// <summary>The id of the custom list of that type and index; 0 when the file has none.</summary>
        public int GetCustomListId(CustomListType listType, int index) =>
            _database.Table<CustomList>().FirstOrDefault(l => l.Type == listType && l.Index == index)?.Id ?? 0;

        public IEmploymentClassificationLookup GetEmploymentClassificationLookupById(int id) => ById<IEmploymentClassificationLookup>(id);

        public IEnumerable<IEmploymentClassificationLookup> GetAllEmploymentClassificationLookups() => All<IEmploymentClassificationLookup>();

        /// <summary>Every stored sale that is an invoice row: sales records carry their invoice lookup.</summary>
        public IEnumerable<IInvoiceLookup> GetAllInvoiceLookups() => All<IInvoiceLookup>();

        public IItemLookup GetItemLookupById(int id) => ById<IItemLookup>(id);

        public IEnumerable<IItemLookup> GetAllItemLookups() => All<IItemLookup>();

        /// <summary>Every stored activity and item, as rows of the time billing sale lookup.</summary>
        public IEnumerable<IItemActivityLookup> GetItemActivityLookups() => All<IItemActivityLookup>();

        /// <summary>
        /// Activities and items both serve as time billing rows, but the id is looked up only in
        /// the table named here. An item id passed to this method finds an activity with that id,
        /// if there is one.
        /// </summary>
        public IItemActivityLookup GetTimeBillingSaleActivityLookupById(int id) => _database.Copy(_database.FindById<Activity>(id));

        public IItemActivityLookup GetTimeBillingSaleItemLookupById(int id) => _database.Copy(_database.FindById<Item>(id));

        public IJobLookup GetJobLookupById(int id) => ById<IJobLookup>(id);

        public IEnumerable<IJobLookup> GetAllJobLookups() => All<IJobLookup>();

        public IEnumerable<IJobLookup> GetDetailJobLookups() => All<IJobLookup>().Where(j => !j.IsHeader).ToList();

        public IEnumerable<IJobLookup> GetHeaderJobLookups() => All<IJobLookup>().Where(j => j.IsHeader).ToList();

        public IEnumerable<ILookupKey> GetAllItemLookupKeys() => All<IItemLookup>();

        public ILocationLookup GetLocationLookupById(int id) => ById<ILocationLookup>(id);

        public IEnumerable<ILocationLookup> GetAllLocationLookups() => All<ILocationLookup>();

        public IEnumerable<ILocationLookup> GetShipAndSellLocationLookups() => All<ILocationLookup>().Where(l => l.CanSell).ToList();

        public IEnumerable<ILocationDetailLookup> GetAllLocationDetailLookups() => All<ILocationDetailLookup>();

        /// <summary>
        /// One row per stored item-location record, copied as is; no quantities are summed here.
        /// </summary>
        public IEnumerable<IItemLocationInventoryLookup> GetItemInventoryPerLocation() => _database.Table<ItemLocation>().Select(r => _database.Copy(r)).ToList();

        /// <summary>Every stored purchase that is a bill row: bill records carry their bill lookup.</summary>
        public IEnumerable<IBillLookup> GetAllBillLookups() => All<IBillLookup>();

        public IPaymentMethodLookup GetPaymentMethodLookupById(int id) => ById<IPaymentMethodLookup>(id);

        public IEnumerable<IPaymentMethodLookup> GetAllPaymentMethodLookups() => All<IPaymentMethodLookup>();

        public IEnumerable<IPriceLevelLookup> GetAllPriceLevelLookups() => All<IPriceLevelLookup>();

        /// <summary>An unsaved price level row with Id and Index 0: the base selling price.</summary>
        public IPriceLevelLookup GetNewPriceLevelLookup() => new PriceLevel();

        public IReferralSourceLookup GetReferralSourceLookupById(int id) => ById<IReferralSourceLookup>(id);

        public IEnumerable<IReferralSourceLookup> GetAllReferralSourceLookups() => All<IReferralSourceLookup>();

        public IShippingMethodLookup GetShippingMethodLookupById(int id) => ById<IShippingMethodLookup>(id);

        public IEnumerable<IShippingMethodLookup> GetAllShippingMethodLookups() => All<IShippingMethodLookup>();

        public ISuperannuationFundLookup GetSuperannuationFundLookupById(int id) => ById<ISuperannuationFundLookup>(id);

        public IEnumerable<ISuperannuationFundLookup> GetAllSuperannuationFundLookups() => All<ISuperannuationFundLookup>();

        public ITaxCodeLookup GetTaxCodeLookupById(int id) => ById<ITaxCodeLookup>(id);

        public IEnumerable<IUserLookup> GetAllUserLookups() => All<IUserLookup>();

        /// <summary>
        /// A sale event that is not an aged transaction item becomes null before it is copied.
        /// </summary>
        public IAgedTransactionItem GetInvoiceBySaleEventId(int saleEventId) => _database.Copy(_database.FindById<ISaleEvent>(saleEventId) as IAgedTransactionItem);

        public IAgedTransactionItem GetInvoiceBySaleOrderId(int saleOrderId) => _database.Copy(_database.FindById<ISaleOrder>(saleOrderId) as IAgedTransactionItem);

        public decimal GetPurchaseEventBalanceDue(int purchaseEventId) => BalanceDue<IPurchaseEvent>(purchaseEventId);

        public decimal GetPurchaseOrderBalanceDue(int purchaseOrderId) => BalanceDue<IPurchaseOrder>(purchaseOrderId);

        private decimal BalanceDue<T>(int id) where T : class
        {
            // A missing record and one that is not an aged transaction item both raise
            // RecordNotFound, so callers cannot tell the two apart.
            var owing = _database.FindById<T>(id) as IAgedTransactionItem;
            if (owing == null)
            {
                throw new HuxleyDataException(ExceptionCodes.RecordNotFound);
            }
            // The balance is read from the stored record as it is; nothing is recomputed from
            // payments here.
            return owing.BalanceDue;
        }

        public IEnumerable<IPayrollCategoriesLookup> GetAllPayrollCategoriesLookups() => PayrollCategories(c => true);

        /// <summary>
        /// Everything except hourly accounting totals; plain accounting totals stay in.
        /// </summary>
        public IEnumerable<IPayrollCategoriesLookup> GetAllPayrollCategoriesExceptGroupsLookups() => PayrollCategories(c => c.Type != PayrollCategoryType.HourlyAccountingTotal);

        public IEnumerable<IPayrollCategoriesLookup> GetWagesSuperDeductionAndGroupsPayrollCategoriesLookups() =>
            PayrollCategories(c => c.Type == PayrollCategoryType.Wages || c.Type == PayrollCategoryType.Superannuation || c.Type == PayrollCategoryType.Deduction || c.Type == PayrollCategoryType.AccountingTotal);

        public IEnumerable<IPayrollCategoriesLookup> GetHourlySalaryWagesAndGroupsPayrollCategoriesLookups() =>
            PayrollCategories(c => c.Type == PayrollCategoryType.Wages || c.Type == PayrollCategoryType.AccountingTotal);

        public IEnumerable<IPayrollCategoriesLookup> GetHourlyWagesAndGroupsPayrollCategoriesLookups() =>
            PayrollCategories(c => IsHourlyWages(c) || c.Type == PayrollCategoryType.HourlyAccountingTotal);

        public IEnumerable<IPayrollCategoriesLookup> GetHourlyWagesPayrollCategoryLookup() => PayrollCategories(IsHourlyWages);

        /// <summary>The hourly wages categories in the employee's payroll details.</summary>
        public IEnumerable<IPayrollCategoriesLookup> GetHourlyWagesPayrollCategoryLookupByEmployeeCard(int cardId)
        {
            // Ids are gathered from every payroll details row of the employee; with no rows, no
            // categories are returned.
            var ids = _database.Table<EmployeePayrollDetails>().Where(d => d.EmployeeId == cardId).SelectMany(d => d.PayrollCategoryIds).ToList();
            // Example: ids {3, 7}, where 3 is hourly wages and 7 a deduction, give only category
            // 3.
            return PayrollCategories(c => IsHourlyWages(c) && ids.Contains(c.Id));
        }

        public IEnumerable<IPayrollCategoriesLookup> GetDeductionPayrollCategoryLookups() => PayrollCategories(c => c.Type == PayrollCategoryType.Deduction);

        public IEnumerable<IPayrollCategoriesLookup> GetExpensePayrollCategoryLookups() => PayrollCategories(c => c.Type == PayrollCategoryType.Expense);

        public IEnumerable<IPayrollCategoriesLookup> GetSuperannuationPayrollCategoryLookups() => PayrollCategories(c => c.Type.IsSuper());

        public IEnumerable<IPayrollCategoriesLookup> GetTaxPayrollCategoryLookups() => PayrollCategories(c => c.Type == PayrollCategoryType.Tax);

        public ITaxTableLookup GetTaxTableLookupById(int id)
        {
            var table = _database.Table<TaxTable>().FirstOrDefault(t => t.Id == id);
            // Built by hand from three fields rather than copied; an unknown id gives null.
            return table == null ? null : new TaxTableLookup { Id = table.Id, Description = table.Description, ChangeCtr = table.ChangeCtr };
        }

        /// <summary>
        /// A category must be of the wages type and have the hourly wage type, so salary wages
        /// categories fail the second test.
        /// </summary>
        private static bool IsHourlyWages(PayrollCategory category) => category.Type == PayrollCategoryType.Wages && category.WageType == WagePayrollCategoryType.Hourly;

        /// <summary>
        /// kind filters the full category list in memory, and each match is then copied out as a
        /// lookup.
        /// </summary>
        private List<IPayrollCategoriesLookup> PayrollCategories(Func<PayrollCategory, bool> kind) =>
            _database.FindAll<PayrollCategory>().Where(kind).Select(c => (IPayrollCategoriesLookup)_database.Copy(c)).ToList();

        private List<T> All<T>() where T : class
        {
            // Each result is passed through Copy one by one. The list is materialised, so later
            // filtering runs in memory.
            return _database.FindAll<T>().Select(r => _database.Copy(r)).ToList();
        }

        private T ById<T>(int id) where T : class
        {
            // Whatever FindById gives for the id goes straight to Copy; unlike BalanceDue, no
            // missing-record check is made here.
            return _database.Copy(_database.FindById<T>(id));
        }
    }
}
