/*
 * Supplies the payment method list, read from the shared sales and purchases info container, and
 * loads it on a background worker. Deletions go through a payment method service created from the
 * context.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases;

namespace VALNEVIK.Huxley.UI.Controllers.SalesAndPurchases
{
    public class PaymentMethodListController : BaseControllerBusinessObject<IPresentationService, IPaymentMethodSummary, UIPaymentMethodSummary>
    {
        public PaymentMethodListController()
        {
            // Set in the constructor so the base class loads the list on a background worker from
            // the start.
            LoadDataOnBackgroundWorker = true;
        }

        public new SalesAndPurchasesInfoContext Context
        {
            get { return (SalesAndPurchasesInfoContext)base.Context; }
        }

        protected override IEnumerable<IPaymentMethodSummary> GetDataObjectList()
        {
            VALNEVIK.Huxley.ApplicationServices.Container.API.ISalesAndPurchasesInfoContainer dataObject = Context.GetContainerObject();
            // A missing container gives a null list rather than an empty one.
            if (dataObject == null)
                return null;
            return dataObject.PaymentMethods;
        }

        protected override IDeletingService GetDeletingService()
        {
            return this.PaymentMethodService;
        }

        private IPaymentMethodService PaymentMethodService
        {
            // Each access asks the context to create a new service.
            get { return ((UIContext)Context).CreateService<IPaymentMethodService>(false); }
        }
    }
}
