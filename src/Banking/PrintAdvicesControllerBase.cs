/*
 * Generic base for payment advice controllers, adding two helpers to BaseControllerBusinessObject.
 * One reads a payment type from an EntityInfo id; the other re-sorts the loaded list. Sorting
 * builds a new UI model list from the sorted business objects and hands it to
 * InvokeInjectDataList, rather than reordering DataList in place.
 */
using System;
using System.Linq;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.Customers;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.GeneralLedger;
using VALNEVIK.Huxley.API.Services.PaymentsSystem;
using VALNEVIK.Huxley.API.Services.Purchases;
using VALNEVIK.Huxley.API.Services.Sales;
using VALNEVIK.Huxley.API.Services.SalesAndPurchases;
using VALNEVIK.Huxley.API.Services.Shopify;
using VALNEVIK.Huxley.API.Services.SuppliersPayments;
using VALNEVIK.Huxley.API.Services.Tax;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Utils;
using VALNEVIK.Huxley.UI.Decorators;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Model.Interfaces;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.CompanyFile.Core;
using VALNEVIK.Huxley.UI.Model.Facades.Item;
using VALNEVIK.Huxley.UI.Utilities;
using Huxley.UI.Resources;
using VALNEVIK.Huxley.RF.API.FormTemplates;
using VALNEVIK.Huxley.RF.Framework;


namespace VALNEVIK.Huxley.UI.Controllers.Banking
{
    public class PrintAdvicesControllerBase<TServ, TPubBusObj, TUiEnt> : BaseControllerBusinessObject<TServ, TPubBusObj, TUiEnt>

        where TServ : class, IServiceBase
        where TPubBusObj : class
        where TUiEnt : class, IUIObject<TPubBusObj>
    {
        #region "Methods"
        /// <summary>
        /// The default is kept when Id is null; otherwise Id's text is parsed as a
        /// PaymentTypeFilter name or number.
        /// </summary>
        protected internal PaymentTypeFilter GetPaymentType(EntityInfo entityInfo, PaymentTypeFilter defaultPaymentType = PaymentTypeFilter.SuperFundAccount)
        {
            var paymentType = defaultPaymentType;
            if (entityInfo.Id != null)
            {
                // When parsing fails, TryParse assigns default(PaymentTypeFilter) to paymentType,
                // so the zero enum value is returned rather than defaultPaymentType.
                Enum.TryParse(entityInfo.Id.ToString(), out paymentType);
            }

            return paymentType;
        }

        public void SortDataList(Func<TUiEnt, object> selector, bool isAscending)
        {
            // OrderBy and OrderByDescending are stable, so rows with equal keys keep their current
            // relative order.
            var sortedData = isAscending ? DataList.OrderBy(selector) : DataList.OrderByDescending(selector);

            // Only the business objects are carried over; fresh UI objects are built from them.
            var datalist = this.ConstructUIModelList<TPubBusObj, UIObjectList<TUiEnt, TPubBusObj>, TUiEnt>(sortedData.Select(s => s.BusinessObject));
            InvokeInjectDataList(datalist);
        }
        #endregion
    }
}
