/*
 * Combines one tax code into another through the combine service, starting from a primary code
 * passed as the first entry parameter. A new record comes from the service's new tax code pair,
 * and the primary code is filled in after the record is created. Saving hands the pair to
 * CombineTaxCodes and then clears the cached tax code set. Validation results saying the primary
 * code is already being combined are moved onto the secondary code field. Online backup checks go
 * through a helper that is created on first use when none was injected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Combine;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Controllers.OnlineBackupRestore;
using VALNEVIK.Huxley.UI.Framework.BusinessRules;
using VALNEVIK.Huxley.UI.Framework.TaxCodeHelper;
using VALNEVIK.Huxley.UI.Model.Facades.TaxCodes;

namespace VALNEVIK.Huxley.UI.Controllers.TaxCodes
{
    using API = VALNEVIK.Huxley.API;
    public class CombineTaxCodesController : BaseControllerBusinessObject<ICombineTaxCodesService, ITaxCodePair, UITaxCodePair>, IOnlineBackupRestoreEnabled
    {
        /// <summary>
        /// Stays null after the parameterless constructor until IsOnlineBackupRestoreEnabled
        /// creates one from the context.
        /// </summary>
        private IOnlineBackupRestoreHelper _onlineBackupRestoreHelper;

        public CombineTaxCodesController()
        {
        }

        public CombineTaxCodesController(IOnlineBackupRestoreHelper onlineBackupRestoreHelper)
        {
            if (onlineBackupRestoreHelper == null)
            {
                throw new ArgumentNullException(nameof(onlineBackupRestoreHelper));
            }
            _onlineBackupRestoreHelper = onlineBackupRestoreHelper;
        }

        protected override object SaveChangesPerformSave(object objectToSave)
        {
            ITaxCodePair taxCodePair = objectToSave as ITaxCodePair;

            if (taxCodePair == null)
            {
                // Anything other than a tax code pair is not saved and yields null.
                return null;
            }
            return ObjectService.CombineTaxCodes(taxCodePair);
        }

        protected override void SaveChangesOnAfterSaveSuccess()
        {
            base.SaveChangesOnAfterSaveSuccess();
            // Runs only after a successful save, so cached tax codes are dropped once the combined
            // result exists.
            Context.ClearCache(API.Enums.SetType.TaxCode);
        }

        public override ITaxCodePair GetNewItem()
        {
            return ObjectService.GetNewTaxCodePair();
        }

        protected override void OnAfterDataRecordCreated(UITaxCodePair dataRecord)
        {
            // The primary code is only filled in when the first parameter is an int id; otherwise
            // the record keeps what GetNewItem produced.
            if (EntInfo.Parameters == null || EntInfo.Parameters.Length == 0)
                return;

            if (!(EntInfo.Parameters[0] is int))
            {
                return;
            }

            var mainTaxCodeId = (int)EntInfo.Parameters[0];

            ITaxCode mainTaxCode = null;

            Context.TryGetReferenceObject(mainTaxCodeId, out mainTaxCode);

            // Looks in the context's reference objects first and asks the tax code service only
            // when nothing is found there.
            if (mainTaxCode == null)
                mainTaxCode = Context.CreateService<API.Services.Entities.ITaxCodeService>().GetItemById(mainTaxCodeId);

            dataRecord.PrimaryTaxCode = this.ConstructUIModel<ITaxCode, UITaxCode>(mainTaxCode);
            // The primary code is built as its own UI model and then set up, so it can be shown
            // like any other tax code record.
            SetupUIModel(dataRecord.PrimaryTaxCode);
        }

        public override IEnumerable<IUIValidationResult> ReorderUiResults(IEnumerable<IUIValidationResult> uiResults)
        {
            var firstItem = uiResults.FirstOrDefault(s => s.SecondaryCode == TaxCodesValidationMessages.MAIN_TAXCODE_ISALREADY_BEING_COMBINED && s.PropertyName == "PrimaryTaxCode");
            if (firstItem != null)
            {
                var retVal = new List<IUIValidationResult>();
                // Every result with this code is dropped, whatever its property, and one copy
                // retargeted to SecondaryTaxCode is appended; for [A, X on PrimaryTaxCode, X on
                // another field] the output is [A, X on SecondaryTaxCode].
                retVal.AddRange(uiResults.Where(s => s.SecondaryCode != TaxCodesValidationMessages.MAIN_TAXCODE_ISALREADY_BEING_COMBINED));

                var resultForMainTaxCode = new UIValidationResult(DataRecord, "SecondaryTaxCode", firstItem);

                retVal.Add(resultForMainTaxCode);
                return retVal;
            }

            // Without a match on PrimaryTaxCode, the results go through the base ordering
            // unchanged.
            return base.ReorderUiResults(uiResults);
        }

        public bool IsOnlineBackupRestoreEnabled()
        {
            if (this._onlineBackupRestoreHelper == null)
                this._onlineBackupRestoreHelper = new OnlineBackupRestoreHelper(this.Context);
            
            return this._onlineBackupRestoreHelper.IsOnlineBackupRestoreEnabled();
        }
    }
}
