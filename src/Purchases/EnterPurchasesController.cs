/*
 * The controller behind purchase entry decides which form type and layout to show, which edit mode
 * applies, and whether an online pay-now option is offered. Last form type, date, payment method
 * and layout are kept in SessionStore and fall back to defaults when nothing is stored.
 * OnAfterInitializedController reads EntInfo.Parameters, where slot 1 may hold an IScheduleList
 * and slot 2 an action value, to enter template-edit or recurring mode. StartPayNowCheck checks
 * CanStartPayNowCheck, then fetches IPayBillOnlineData on a BackgroundWorker or synchronously and
 * hands it to a callback; LaunchPayNow opens its Url only when CanPayNow agrees.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.UI.Controllers.Purchases
{
    public class EnterPurchasesController : BaseController
    {
        /// <summary>
        /// Set only in OnAfterInitializedController, true when parameter slot 2 carries an
        /// EditTemplate action.
        /// </summary>
        public bool IsInEditTemplateMode { get; private set; }
        public bool IsInRecurringMode { get; private set; }
        /// <summary>
        /// OnAfterInitializedController sets this true in template and recurring modes but never
        /// resets it to false, so a value set earlier through the public setter survives.
        /// </summary>
        public bool MustExitOnSave { get; set; }
        /// <summary>
        /// Holds the IScheduleList from parameter slot 1 once edit-template mode is entered; it is
        /// not cleared otherwise.
        /// </summary>
        public IScheduleList EditTemplateSource { get; private set; }

        /// <summary>
        /// Returns a model property wrapper over Session[StoreKeys.LastUsedDateOccurred]
        /// </summary>
        public DateTime LastUsedDateOccurred
        {
            // With nothing stored, today's date for the client is returned.
            get { return SessionStore.GetDateTime(StoreKeys.LastUsedDateOccurred, DateUtility.TodayForClient()); }
            set { SessionStore.SetDateTime(StoreKeys.LastUsedDateOccurred, value); }
        }

        /// <summary>
        /// Returns a model property wrapper over Session[StoreKeys.LastUsedPaymentMethodId]
        /// </summary>
        public int LastUsedPaymentMethodId
        {
            // 0 is returned when no payment method has been stored.
            get { return SessionStore.GetInt(StoreKeys.LastUsedPaymentMethodId, 0); }
            set { SessionStore.SetInt(StoreKeys.LastUsedPaymentMethodId, value); }
        }

        public EnterPurchasesFormType DefaultNewFormType
        {
            get
            {
                // Only Create mode looks at parameters or session; any other mode always opens the
                // bill form.
                if (VALNEVIK.Huxley.UI.API.Base.EditMode.Create != EntInfo.Mode)
                {
                    return EnterPurchasesFormType.BillForm;
                }

                // With no parameters, the form type last saved in session is reused, or the bill
                // form if none was saved.
                if (null == EntInfo.Parameters || !EntInfo.Parameters.Any())
                {
                    return (EnterPurchasesFormType)SessionStore.GetInt(StoreKeys.SelectedFormType, (int)EnterPurchasesFormType.BillForm);
                }

                // A caller may force the form type through slot 0; any other value there falls
                // back to the session value.
                if (EntInfo.Parameters[0] is EnterPurchasesFormType)
                {
                    return (EnterPurchasesFormType)EntInfo.Parameters[0];
                }

                return (EnterPurchasesFormType)SessionStore.GetInt(StoreKeys.SelectedFormType, (int)EnterPurchasesFormType.BillForm);
            }
        }

        private IEnterPurchaseContext EnterPurchaseContext
        {
            // A null Context gives null here, which PurchaseFormType handles with its own field.
            get { return (IEnterPurchaseContext)this.Context; }
        }

        public bool IsReconciled()
        {
            // Cleared when slot 1 holds a scheduled template, which makes the method report false
            // without loading the bill.
            var validSaveState = true;

            if (this.EntInfo.Parameters != null)
            {
                if (this.EntInfo.Parameters.Length >= 2)
                {
                    var templateState = this.EntInfo.Parameters[1] as IScheduleList;

                    if (templateState != null)
                    {
                        if (templateState.TemplateType == TemplateType.Scheduled)
                        {
                            validSaveState = false;
                        }
                    }
                }
            }

            // When company preferences do not allow changing transactions, the bill is never
            // loaded and false is returned.
            if (!validSaveState || !CompanyPreferences.ChangeableTransactions)
            {
                return false;
            }


            // A null Id converts to 0; the bill lookup then decides the result, and a missing bill
            // gives false.
            var transId = Convert.ToInt32(this.EntInfo.Id);
            var purchaseBill = this.EnterPurchaseContext.GetPurchaseBillContainerById(transId);
            return purchaseBill != null ? purchaseBill.IsReconciled : false;
        }
        #region Layout
        public LayoutType LastSelectedLayout 
        {
            get 
            {                
                // -1 in company settings means no default, so Item layout is used; a layout stored
                // in session overrides either.
                var defaultLayoutType = CompanySettings.DefaultPurchaseLayout != -1 ? CompanySettings.DefaultPurchaseLayout : (int)LayoutType.Item;

                LayoutType output = (LayoutType)defaultLayoutType;
                output = SessionStore.Get<LayoutType>(StoreKeys.LastSelectedLayout, output);
                return output;
            }
            set { SessionStore.SetObject(StoreKeys.LastSelectedLayout, value); }
        }
        #endregion

        /// <summary>
        /// Used only while no purchase context exists; see PurchaseFormType.
        /// </summary>
        private EnterPurchasesFormType _formType;
        /// <summary>
        /// Created on the first pay-now check and never set back to null, so any later background
        /// check returns without starting a worker.
        /// </summary>
        private BackgroundWorker _payNowWorker;
        public EnterPurchasesFormType PurchaseFormType
        {
            get
            {
                // The context's form type wins; the field is read only when there is no context.
                return this.EnterPurchaseContext?.FormType ?? this._formType;
            }
            set
            {
                if (this.EnterPurchaseContext != null)
                {
                    this.EnterPurchaseContext.FormType = value;
                }
                else
                {
                    this._formType = value;
                }
            }
        }

        protected override void OnAfterInitializedController()
        {
            base.OnAfterInitializedController();

            this.IsInEditTemplateMode = false;
            this.IsInRecurringMode = false;

            // Template and recurring modes need at least three parameters; with fewer, both stay
            // off.
            if (this.EntInfo.Parameters == null || this.EntInfo.Parameters.Length < 3)
            {
                return;
            }

            var templateState = this.EntInfo.Parameters[1] as IScheduleList;
            if (templateState == null)
            {
                return;
            }

            // Slot 2 may hold a bill, order or quote action enum; "as T?" yields null for any
            // other type, so only the matching enum can compare equal.
            var action = this.EntInfo.Parameters[2] as PurchaseBillActionParameter?;
            if (action == PurchaseBillActionParameter.EditTemplate || this.EntInfo.Parameters[2] as PurchaseOrderActionParameter? == PurchaseOrderActionParameter.EditTemplate || this.EntInfo.Parameters[2] as PurchaseQuoteActionParameter? == PurchaseQuoteActionParameter.EditTemplate)
            {                
                this.EditTemplateSource = templateState;
                this.IsInEditTemplateMode = true;
                this.MustExitOnSave = true;                
            }
            else if (action == PurchaseBillActionParameter.RecurringEntry || this.EntInfo.Parameters[2] as PurchaseOrderActionParameter? == PurchaseOrderActionParameter.RecurringEntry || this.EntInfo.Parameters[2] as PurchaseQuoteActionParameter? == PurchaseQuoteActionParameter.RecurringEntry)
            {
                this.IsInRecurringMode = true;
                this.MustExitOnSave = true;
            }
}

        /// <summary>
        /// Generate a list of user-visible KeyValuePair tuples where
        /// Key = EnterPurchasesFormType enum value
        /// Value = Display name of the enum value
        /// </summary>
        /// <param name="includeReceiveItems">When true, returns a list including 'Receive Items' option</param>
        public List<KeyValuePair<EnterPurchasesFormType, string>> GetEnterPurchasesFormTypeList(bool includeReceiveItems)
        {
            return new List<EnterPurchasesFormType>()
            {
                EnterPurchasesFormType.QuoteForm,
                EnterPurchasesFormType.OrderForm,
                EnterPurchasesFormType.ReceiveItemForm,
                EnterPurchasesFormType.BillForm,
            }
            .Where(formType => includeReceiveItems || formType != EnterPurchasesFormType.ReceiveItemForm)
            .Select(formType => new KeyValuePair<EnterPurchasesFormType, string>(
                formType,
                formType.GetLocalisedText(ProductProfile)))
            .ToList();
        }
        private void GetPayBillOnlineDataAsync(string inTrayDocumentId, HandlePayNowCheckComplete callback)
        {
            if (this._payNowWorker != null)
            {
                return;
            }

            // Cancellation support is required for CancelPayNowCheck to call CancelAsync.
            this._payNowWorker = new BackgroundWorker()
            {
                WorkerSupportsCancellation = true
            };

            // Runs off the calling thread; a cancel requested before it starts skips the service
            // call.
            this._payNowWorker.DoWork += (sender, e) =>
            {
                if (!this._payNowWorker.CancellationPending)
                {
                    var service = Context.CreateService<IPurchaseEventContainerService>(false);
                    e.Result = service.GetPayBillOnlineData(inTrayDocumentId);
                }
                else
                {
                    e.Cancel = true;
                }
            };

            // The callback is skipped when cancellation was requested, the call failed or the
            // result is null, so it may never run.
            this._payNowWorker.RunWorkerCompleted += (sender, e) =>
            {
                if (this._payNowWorker.CancellationPending)
                {
                    return;
                }

                if (e.Error == null && e.Result != null)
                {
                    // A result of another type reaches the callback as null.
                    callback.Invoke(e.Result as IPayBillOnlineData);
                }
            };

            this._payNowWorker.RunWorkerAsync();
        }

        public void StartPayNowCheck(string inTrayDocumentId, HandlePayNowCheckComplete callback, bool useBackgroundWorker = true)
        {
            if (!this.CanStartPayNowCheck(inTrayDocumentId))
            {
                return;
            }

            if (useBackgroundWorker)
            {
                this.GetPayBillOnlineDataAsync(inTrayDocumentId, callback);
            }
            else
            {
                // Runs on the calling thread and invokes the callback even when the service
                // returns null.
                var service = Context.CreateService<IPurchaseEventContainerService>(false);
                callback.Invoke(service.GetPayBillOnlineData(inTrayDocumentId));
            }
        }

        public void LaunchPayNow(IPayBillOnlineData payBillOnlineData)
        {
            this.LaunchPayNowInBrowser(payBillOnlineData, new BrowserUtility());
        }

        public void LaunchPayNowInBrowser(IPayBillOnlineData payBillOnlineData, IBrowserUtility browser)
        {
            if (this.CanPayNow(payBillOnlineData))
            {
                browser.LaunchWebBrowser(payBillOnlineData.Url);
            }
        }

        /// <summary>
        /// Only requests cancellation; a service call already running is not interrupted, but the
        /// completion handler then drops its result.
        /// </summary>
        public void CancelPayNowCheck()
        {
            if (this._payNowWorker != null && !this._payNowWorker.CancellationPending)
            {
                this._payNowWorker.CancelAsync();
            }
        }

        public bool CanStartPayNowCheck(string inTrayDocumentId)
        {
            // Reads as (id present and online file) ? Mode == Update : false, so a check starts
            // only for an existing document in an online file.
            return !string.IsNullOrEmpty(inTrayDocumentId) && base.Context.IsOnlineFile
                ? EntInfo.Mode == VALNEVIK.Huxley.UI.API.Base.EditMode.Update
                : false;
        }

        public bool CanPayNow(IPayBillOnlineData payBillOnlineData)
        {
            // Both a Url and a Label are needed before the browser is opened.
            return payBillOnlineData != null && !string.IsNullOrEmpty(payBillOnlineData.Url) && !string.IsNullOrEmpty(payBillOnlineData.Label);
        }

        public bool PromptUserForPayNowPaymentDetails(IPayBillOnlineData payBillOnlineData)
        {
            // The user is prompted only when both message title and content are present.
            return payBillOnlineData != null && !string.IsNullOrEmpty(payBillOnlineData.MessageContent) && !string.IsNullOrEmpty(payBillOnlineData.MessageTitle);
        }
    }
}
