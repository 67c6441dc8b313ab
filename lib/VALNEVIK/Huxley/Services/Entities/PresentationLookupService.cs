using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Presentation.PresentationEntities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// Reads the light lookup rows of the company file: every stored record that is a row of the
    /// asked lookup kind, as a detached copy.
    /// </summary>
    public class PresentationLookupService : IPresentationLookupService
    {
        private static readonly Dictionary<SetType, Type> LookupTypes = new Dictionary<SetType, Type>
        {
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
            return All<ILookupKey>().Where(type.IsInstanceOfType).ToList();
        }

        public IAccountLookup GetAccountLookupById(int id) => ById<IAccountLookup>(id);

        public ICommentLookup GetCommentLookupById(int id) => ById<ICommentLookup>(id);

        public ICurrencyLookup GetCurrencyLookupById(int id) => ById<ICurrencyLookup>(id);

        public IEmploymentClassificationLookup GetEmploymentClassificationLookupById(int id) => ById<IEmploymentClassificationLookup>(id);

        public IEnumerable<IEmploymentClassificationLookup> GetAllEmploymentClassificationLookups() => All<IEmploymentClassificationLookup>();

        /// <summary>Every stored sale that is an invoice row: sales records carry their invoice lookup.</summary>
        public IEnumerable<IInvoiceLookup> GetAllInvoiceLookups() => All<IInvoiceLookup>();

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

        public IAgedTransactionItem GetInvoiceBySaleEventId(int saleEventId) => _database.Copy(_database.FindById<ISaleEvent>(saleEventId) as IAgedTransactionItem);

        public IAgedTransactionItem GetInvoiceBySaleOrderId(int saleOrderId) => _database.Copy(_database.FindById<ISaleOrder>(saleOrderId) as IAgedTransactionItem);

        public decimal GetPurchaseEventBalanceDue(int purchaseEventId) => BalanceDue<IPurchaseEvent>(purchaseEventId);

        public decimal GetPurchaseOrderBalanceDue(int purchaseOrderId) => BalanceDue<IPurchaseOrder>(purchaseOrderId);

        private decimal BalanceDue<T>(int id) where T : class
        {
            var owing = _database.FindById<T>(id) as IAgedTransactionItem;
            if (owing == null)
            {
                throw new HuxleyDataException(ExceptionCodes.RecordNotFound);
            }
            return owing.BalanceDue;
        }

        private List<T> All<T>() where T : class
        {
            return _database.FindAll<T>().Select(r => _database.Copy(r)).ToList();
        }

        private T ById<T>(int id) where T : class
        {
            return _database.Copy(_database.FindById<T>(id));
        }
    }
}
