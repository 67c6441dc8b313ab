/*
 * Edits a single tax code and builds the choices the tax code screens use. An existing code is
 * loaded through the tax code context by id. A new one gets defaults from values remembered in the
 * session store, plus an optional string parameter used as its code. The selectable code types
 * depend on the compliance region. On save, the record's business object goes into the tax code
 * container only when the container has none yet and the record can be saved, together with its
 * local validation results, and a successful process clears the dirty flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Framework.BusinessRules;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.TaxCodes;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.TaxCodes
{
    using API = VALNEVIK.Huxley.API;
    public class TaxCodeController : BaseControllerRootEntity<ITaxCodeService, ITaxCode, UITaxCodeList, UITaxCode>
    {
        public new TaxCodeContext Context
        {
            // A direct cast, so a base context of any other type throws InvalidCastException.
            get { return (TaxCodeContext)base.Context; }
        }

        public override ITaxCode GetDataObject() 
        {
            // A null id means a new item, for which there is no stored object to load.
            if (EntInfo.Id == null)
                return null;

            var taxCodeContainer = Context.GetContainerObject(Convert.ToInt32(EntInfo.Id));

            // A missing container or tax code, such as one removed after the id was taken, raises
            // TaxCodeNoLongerExist instead of returning null.
            if (taxCodeContainer == null || taxCodeContainer.TaxCode == null)
                throw new Framework.Exception.HuxleyUIException ( UI.API.Enums.UIExceptionCode.TaxCodeNoLongerExist ) ;

            return taxCodeContainer.TaxCode;
        }

        public TaxCodeType? LastUsedCodeType
        {
            // Kept in the session store so the next new tax code starts from the last used type;
            // setting null removes the key rather than storing a null.
            get { return (TaxCodeType?)Context.SessionStore.GetObject(StoreKeys.TaxCodeFacade_LastUsedCodeType); }
            set
            {
                if (value != null)
                    Context.SessionStore.SetObject(StoreKeys.TaxCodeFacade_LastUsedCodeType, value.Value);
                else
                    Context.SessionStore.ClearKey(StoreKeys.TaxCodeFacade_LastUsedCodeType);
            }
        }

        public int? LastUsedLinkedCardId
        {
            // Reads the remembered card id; like the other remembered values, assigning null
            // clears the session key.
            get { return Context.SessionStore.GetInt(StoreKeys.TaxCodeFacade_LastUsedLinkedCardId); }
            set
            {
                if (value != null)
                    Context.SessionStore.SetInt(StoreKeys.TaxCodeFacade_LastUsedLinkedCardId, value.Value);
                else
                    Context.SessionStore.ClearKey(StoreKeys.TaxCodeFacade_LastUsedLinkedCardId);
            }
        }

        public int? LastUsedCollectedAccountId
        {
            // Remembered collected account, used as the default for new codes whose type takes
            // one.
            get { return Context.SessionStore.GetInt(StoreKeys.TaxCodeFacade_LastUsedCollectedAccountId); }
            set
            {
                if (value != null)
                    Context.SessionStore.SetInt(StoreKeys.TaxCodeFacade_LastUsedCollectedAccountId, value.Value);
                else
                    Context.SessionStore.ClearKey(StoreKeys.TaxCodeFacade_LastUsedCollectedAccountId);
            }

        }

        public int? LastUsedPayedAccountId
        {
            // Remembered paid account, used as the default for new codes whose type takes one.
            get { return Context.SessionStore.GetInt(StoreKeys.TaxCodeFacade_LastUsedPayedAccountId); }
            set
            {
                if (value != null)
                    Context.SessionStore.SetInt(StoreKeys.TaxCodeFacade_LastUsedPayedAccountId, value.Value);
                else
                    Context.SessionStore.ClearKey(StoreKeys.TaxCodeFacade_LastUsedPayedAccountId);
            }
        }

        protected override void OnAfterDataRecordCreated(UITaxCode dataRecord)
        {
            // Guarded by HasAppliedDefaults, so defaults are applied once per record and are not
            // reapplied if this runs again on the same record.
            if (!dataRecord.HasAppliedDefaults)
            {
                // With no remembered type, the record starts as NonTaxable.
                if (LastUsedCodeType != null)
                    dataRecord.CodeType = LastUsedCodeType.Value;
                else
                    dataRecord.CodeType = TaxCodeType.NonTaxable;

                // Sales and Expensable types take none of the remembered links. Each field is
                // filled only while still null, and some types skip one: GoodsAndServicesTax gets
                // the card and paid account but no collected account, while CreditBill and
                // Purchase get the card and collected account but no paid account.
                if (dataRecord.CodeType != TaxCodeType.Sales && dataRecord.CodeType != TaxCodeType.Expensable)
                {
                    if (dataRecord.LinkedCardId == null)
                        dataRecord.LinkedCardId = this.LastUsedLinkedCardId;
                    if (dataRecord.CollectedAccountId == null && dataRecord.CodeType != TaxCodeType.GoodsAndServicesTax)
                        dataRecord.CollectedAccountId = this.LastUsedCollectedAccountId;
                    if (dataRecord.PaidAccountId == null && dataRecord.CodeType != TaxCodeType.CreditBill && dataRecord.CodeType != TaxCodeType.Purchase)
                        dataRecord.PaidAccountId = this.LastUsedPayedAccountId;
                }

                if (EntInfo.Parameters != null)
                {
                    if (EntInfo.Parameters.Count() > 0)
                    {
                        // A string first parameter becomes the code; other parameter types are
                        // ignored.
                        if (EntInfo.Parameters[0] is string)
                        {
                            string value = EntInfo.Parameters[0].ToString();
                            dataRecord.Code = value;
                        }
                    }
                }

                dataRecord.HasAppliedDefaults = true;
            }
        }




        public List<KeyValuePair<TaxCodeType, string>> GetTaxCodeTypeList()
        {
            // GoodsAndServicesTax and Sales are always listed first, then the regional types in a
            // fixed order. NZ gets GoodsAndServicesTax, Sales, Purchase, NonTaxable, Expensable,
            // CreditBill, DebitBillWithholding and CreditBillWithholding; AU gets only
            // GoodsAndServicesTax, Sales and NonTaxable.
            var region = ComplianceRegion;
            var retVal = new List<KeyValuePair<TaxCodeType, string>>
                             {
                                 new KeyValuePair<TaxCodeType, string>(TaxCodeType.GoodsAndServicesTax, TaxCodeType.GoodsAndServicesTax.GetLocalisedText(this.ProductProfile))
                             };
            retVal.Add(new KeyValuePair<TaxCodeType, string>(TaxCodeType.Sales, TaxCodeType.Sales.GetLocalisedText(this.ProductProfile)));
            // Purchase is offered in NZ, MX, CA and US, so MX ends with GoodsAndServicesTax, Sales
            // and Purchase.
            switch (region)
            {
                case API.Configuration.ComplianceRegion.NZ:
                case API.Configuration.ComplianceRegion.MX:
                case API.Configuration.ComplianceRegion.CA:
                case API.Configuration.ComplianceRegion.US:
                    retVal.Add(new KeyValuePair<TaxCodeType, string>(TaxCodeType.Purchase, TaxCodeType.Purchase.GetLocalisedText(this.ProductProfile)));
                    break;
            }

            // NonTaxable is offered in NZ, CA, US and AU, but not in MX.
            switch (region)
            {
                case API.Configuration.ComplianceRegion.NZ:
                case API.Configuration.ComplianceRegion.CA:
                case API.Configuration.ComplianceRegion.US:
                case API.Configuration.ComplianceRegion.AU:
                    retVal.Add(new KeyValuePair<TaxCodeType, string>(TaxCodeType.NonTaxable, TaxCodeType.NonTaxable.GetLocalisedText(this.ProductProfile)));
                    break;
            }

            if (region == API.Configuration.ComplianceRegion.NZ)
            {
                retVal.Add(new KeyValuePair<TaxCodeType, string>(TaxCodeType.Expensable, TaxCodeType.Expensable.GetLocalisedText(this.ProductProfile)));
            }

            // CA's list ends GoodsAndServicesTax, Sales, Purchase, NonTaxable, TaxOnSales.
            if (region == API.Configuration.ComplianceRegion.CA)
            {
                retVal.Add(new KeyValuePair<TaxCodeType, string>(TaxCodeType.TaxOnSales, TaxCodeType.TaxOnSales.GetLocalisedText(this.ProductProfile)));
            }

            if (region == API.Configuration.ComplianceRegion.NZ)
            {
                retVal.Add(new KeyValuePair<TaxCodeType, string>(TaxCodeType.CreditBill, TaxCodeType.CreditBill.GetLocalisedText(this.ProductProfile)));
                retVal.Add(new KeyValuePair<TaxCodeType, string>(TaxCodeType.DebitBillWithholding, TaxCodeType.DebitBillWithholding.GetLocalisedText(this.ProductProfile)));
                retVal.Add(new KeyValuePair<TaxCodeType, string>(TaxCodeType.CreditBillWithholding, TaxCodeType.CreditBillWithholding.GetLocalisedText(this.ProductProfile)));
            }

            // US ends with Tax1 and Tax2, after Purchase and NonTaxable.
            if (region == API.Configuration.ComplianceRegion.US)
            {
                retVal.Add(new KeyValuePair<TaxCodeType, string>(TaxCodeType.Tax1, TaxCodeType.Tax1.GetLocalisedText(this.ProductProfile)));
                retVal.Add(new KeyValuePair<TaxCodeType, string>(TaxCodeType.Tax2, TaxCodeType.Tax2.GetLocalisedText(this.ProductProfile)));
            }
            return retVal;
        }

        public UITaxCodeList GetTaxCodeList()
        {
            // The parameterless overload gives the full list.
            return GetTaxCodeList(true);
        }

        public UITaxCodeList GetTaxCodeList(bool includeConsolidatedTaxCodes)
        {
            if (includeConsolidatedTaxCodes)
            {
                // The full list keeps the service's order, while the filtered list below is sorted
                // by Code and drops every Sales type code.
                var list = new UITaxCodeList(this.ObjectService.GetAllItems());
                list.SetContext(Context);
                return list;
            }
            var returnList = new UITaxCodeList(this.ObjectService.GetAllItems().OrderBy(taxCode => taxCode.Code).Where(taxCode => taxCode.CodeType != TaxCodeType.Sales));
            returnList.SetContext(Context);
            return returnList;
        }


        public bool ChangingType { get; set; }

        protected override void SetContainerWithObjectsToProcess(API.Core.IObjectContainer container, List<IUIValidationResult> results)
        {
            base.SetContainerWithObjectsToProcess(container, results);

            var tcContainer = container as ITaxCodeContainer;

            if (tcContainer == null)
            {
                return;
            }

            // A tax code already on the container is kept, and the record is neither written nor
            // validated here.
            if ((tcContainer.TaxCode != null))
            {
                return;
            }

            // A record that cannot save leaves the container without a tax code.
            if (!DataRecord.CanPerformSave)
                return;

            tcContainer.TaxCode = DataRecord.BusinessObject;

            var localValidatable = DataRecord as IUIValidatableLocal;

            // Local validation results are appended to the shared results list only after the tax
            // code has been set on the container.
            if (localValidatable != null)
                results.AddRange(localValidatable.ValidationResultsLocal());
        }

        protected override void OnProcessContainerSuccess()
        {
            base.OnProcessContainerSuccess();
            // After the base success handling, clearing the dirty flag makes the saved values the
            // new baseline.
            DataRecord.ResetIsDirty();
        }

        public bool IsTaxCodeExist(UITaxCode uiTaxCode)
        {
            // Refetches by id from the service instead of trusting the UI record, so a null result
            // means the code is gone.
            var latestTaxCode = this.ObjectService.GetItemById(uiTaxCode.Id);

            return latestTaxCode != null;
        }
    }
}
