/*
 * Edits one shipping method. It loads the record by id from its container, and when saving it
 * places the record's business object in the container along with any local validation results.
 * After a successful save the record is marked clean. A new record can start with a description
 * passed as the only parameter.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases;

namespace VALNEVIK.Huxley.UI.Controllers.SalesAndPurchases
{
    public class ShippingMethodController : BaseControllerRootEntity<IShippingMethodService, IShippingMethod, UIShippingMethodList, UIShippingMethod>
    {

        public new ShippingMethodContext Context
        {
            get { return (ShippingMethodContext)base.Context; }
        }

        public override IShippingMethod GetDataObject()
        {
            // No id means there is nothing to load, as when adding a new shipping method.
            if (EntInfo.Id == null)
                return null;

            // The id is converted with Convert.ToInt32, so it must hold a numeric value.
            IShippingMethodContainer dataObject = Context.GetContainerObject(Convert.ToInt32(EntInfo.Id));

            if (dataObject == null || dataObject.ShippingMethod == null)
            {
                // An id that loads no container, or a container without a shipping method, is
                // reported as a service exception.
                throw new HuxleyUIException(UIExceptionCode.ServiceException);
            }

            return dataObject.ShippingMethod;
        }

        protected override void SetContainerWithObjectsToProcess(VALNEVIK.Huxley.API.Core.IObjectContainer container, List<IUIValidationResult> results)
        {
            // The base class runs first; this override only fills the shipping method slot when it
            // is still empty and the record is allowed to save.
            base.SetContainerWithObjectsToProcess(container, results);
            IShippingMethodContainer shippingMethodContainer = container as IShippingMethodContainer;
            if (shippingMethodContainer == null)
                return;

            if (shippingMethodContainer.ShippingMethod != null)
                return;

            if (!this.DataRecord.CanPerformSave)
                return;

            // The record's business object becomes the object the container will process.
            shippingMethodContainer.ShippingMethod = this.DataRecord.BusinessObject;

            IUIValidatableLocal validatableRecord = this.DataRecord as IUIValidatableLocal;
            if (validatableRecord != null)
                results.AddRange(validatableRecord.ValidationResultsLocal());
        }

        protected override void OnProcessContainerSuccess()
        {
            base.OnProcessContainerSuccess();
            // Clearing the dirty flag after the save stops the screen from treating saved changes
            // as pending.
            DataRecord.ResetIsDirty();
        }

        protected override void OnAfterDataRecordCreated(UIShippingMethod dataRecord)
        {
            if (EntInfo.Parameters != null)
            {
                // Only a single string parameter is taken as the starting description; any other
                // shape is ignored.
                if (EntInfo.Parameters.Length == 1)
                {
                    if (EntInfo.Parameters[0] is String)
                    {
                        dataRecord.Description = EntInfo.Parameters[0].ToString();
                    }
                }
            }
        }
    }
}
