/*
 * Edits payment methods. It loads a payment method by id through the payment method context and
 * seeds a new record's description from an entity parameter. It also offers a fixed list of
 * payment types for selection. On save it moves the edited method into the outgoing container, and
 * after successful processing it clears the record's dirty flag.
 */
namespace VALNEVIK.Huxley.UI.Controllers.SalesAndPurchases
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Base;
    using VALNEVIK.Huxley.API.Core;
    using VALNEVIK.Huxley.API.Entities;
    using VALNEVIK.Huxley.ApplicationServices.Container.API;
    using VALNEVIK.Huxley.UI.API.Base;
    using VALNEVIK.Huxley.UI.Framework.Exception;
    using VALNEVIK.Huxley.UI.Model.Context;
    using Model.Facades.SalesAndPurchases;
    using VALNEVIK.Huxley.UI.API.Enums;
    using VALNEVIK.Huxley.UI.Utilities;

    /// <summary>
    /// The controller for Payment Methods
    /// </summary>
    public class PaymentMethodController :
        BaseControllerRootEntity<VALNEVIK.Huxley.API.Services.Entities.IPaymentMethodService, 
        IPaymentMethod, UIPaymentMethodList, UIPaymentMethod>
    {
        #region properties
		public new PaymentMethodContext Context
		{
			get
			{
                // Direct cast, so an InvalidCastException is thrown when the base context is of
                // another type.
                return (PaymentMethodContext)base.Context;
			}
		}
        #endregion

        #region overrides

        /// <summary>
        /// Gets the data object.
        /// </summary>
        /// <returns></returns>
        public override IPaymentMethod GetDataObject()
        {
            // Without an id, null is returned; an id that yields no container or no payment method
            // throws instead.
            if (EntInfo.Id is null)
                return null;

            IPaymentMethodContainer container = Context.GetContainerObject((int)EntInfo.Id);

            if (container is null || container.PaymentMethod is null)
            {
                throw new HuxleyUIException(UIExceptionCode.NoObjectFoundInTheSystem);
            }

            return container.PaymentMethod;
        }

        protected override void OnAfterDataRecordCreated(UIPaymentMethod dataRecord)
        {
            base.OnAfterDataRecordCreated(dataRecord);
            if (EntInfo.Parameters != null)
            {
                // Only a single string parameter becomes the description. {"Cash"} sets it, while
                // {"Cash", 5} or {5} leave the description as created.
                if (EntInfo.Parameters.Count() == 1)
                {
                    if (EntInfo.Parameters[0] is string)
                    {
                        dataRecord.Description = EntInfo.Parameters[0].ToString();
                    }
                }
            }
        }

        #endregion

        #region methods

        public List<KeyValuePair<PaymentType, string>> GetPaymentTypesList()
        {
            // Builds a new list on each call, with five entries in this fixed order, each paired
            // with text localised for the current product profile.
            List<KeyValuePair<PaymentType, string>> paymentTypes = new List<KeyValuePair<PaymentType, string>>()
            {
                 new KeyValuePair<PaymentType, string>(PaymentType.Other, PaymentType.Other.GetLocalisedText(ProductProfile)),
                 new KeyValuePair<PaymentType, string>(PaymentType.CreditCard, PaymentType.CreditCard.GetLocalisedText(ProductProfile)),
                 new KeyValuePair<PaymentType, string>(PaymentType.Cheque, PaymentType.Cheque.GetLocalisedText(ProductProfile)),
                 new KeyValuePair<PaymentType, string>(PaymentType.Cash, PaymentType.Cash.GetLocalisedText(ProductProfile)),
                 new KeyValuePair<PaymentType, string>(PaymentType.DirectTransfer, PaymentType.DirectTransfer.GetLocalisedText(ProductProfile)),
            };
            return paymentTypes;
        }

		protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
		{
			base.SetContainerWithObjectsToProcess(container, results);

			var paymentMethodContainer = container as IPaymentMethodContainer;

			if (paymentMethodContainer is null)
				return;

			// Skips attaching when the container already holds a payment method or the record
			// reports it cannot be saved; no validation results are added then.
			if (paymentMethodContainer.PaymentMethod != null)
				return;

			if (!DataRecord.CanPerformSave)
				return;

			// Attaches the edited payment method, then appends the record's local validation
			// results to the caller's list.
			paymentMethodContainer.PaymentMethod = DataRecord.BusinessObject;

			var localValidator = DataRecord as IUIValidatableLocal;

			if (localValidator != null)
			{
				results.AddRange(localValidator.ValidationResultsLocal());
			}
		}

		protected override void OnProcessContainerSuccess()
		{
			base.OnProcessContainerSuccess();
			// Clears the dirty flag once processing has succeeded, so the saved record no longer
			// reports unsaved changes.
			DataRecord.ResetIsDirty();
		}
		#endregion
	}
}
