/*
 * Merges two accounts through the combine accounts service, working on a UI account pair. A new
 * pair can be pre-filled with a primary account whose id arrives as the first entry parameter.
 * Saving calls CombineAccounts and, on success, clears the context's cached account set.
 * Validation results are reordered so that a same-account error appears on the secondary account.
 * The controller also reports whether online backup and restore is enabled, using either an
 * injected helper or one built from the context on first use.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Combine;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Services.Combine;
using VALNEVIK.Huxley.UI.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Controllers.OnlineBackupRestore;
using VALNEVIK.Huxley.UI.Framework.BusinessRules;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNEVIK.Huxley.UI.Controllers.Accounts
{
	public class CombineAccountsController : BaseControllerBusinessObject<ICombineAccountsService, IAccountPair, UIAccountPair>, IOnlineBackupRestoreEnabled
	{

        private IOnlineBackupRestoreHelper _onlineBackupRestoreHelper;

        public CombineAccountsController()
        {
        }

        /// <summary>
        /// Rejects a null helper. The parameterless constructor leaves the helper unset, and
        /// IsOnlineBackupRestoreEnabled creates it when first needed.
        /// </summary>
        public CombineAccountsController(IOnlineBackupRestoreHelper onlineBackupRestoreHelper)
        {
            _onlineBackupRestoreHelper = onlineBackupRestoreHelper ?? throw new ArgumentNullException(nameof(onlineBackupRestoreHelper));
        }

		protected override object SaveChangesPerformSave(object objectToSave)
		{
			var o = objectToSave as IAccountPair;
			if (o == null)
				return null;
			
			return this.ObjectService.CombineAccounts(o);
		}

		protected override void SaveChangesOnAfterSaveSuccess()
		{
			base.SaveChangesOnAfterSaveSuccess();
			// Runs after the base success step, so cached accounts from before the merge are
			// dropped.
			this.Context.ClearCache(SetType.Account);
		}

		public override IAccountPair GetNewItem()
		{
			return this.ObjectService.GetNewAccountPair();
		}

		/// <summary>
		/// Does nothing unless the first entry parameter is an int. The id is first looked up in
		/// the context's reference objects and is fetched from the account service only if that
		/// lookup leaves the account null. The result is wrapped as a UIAccount and set up as the
		/// pair's primary account.
		/// </summary>
		protected override void OnAfterDataRecordCreated(UIAccountPair dataRecord)
		{
			if (EntInfo.Parameters == null
				|| EntInfo.Parameters.Length == 0)
				return;

			if ((EntInfo.Parameters[0] is int) == false)
				return;

			int primaryAccountId = (int)EntInfo.Parameters[0];
			IAccount primaryAccount = null;
			Context.TryGetReferenceObject(primaryAccountId, out primaryAccount);

			if (primaryAccount == null)
				primaryAccount = Context.CreateService<IAccountService>().GetItemById(primaryAccountId);

			dataRecord.PrimaryAccount = this.ConstructUIModel<IAccount, UIAccount>(primaryAccount);
			SetupUIModel(dataRecord.PrimaryAccount);
		}

        public override IEnumerable<IUIValidationResult> ReorderUiResults(IEnumerable<IUIValidationResult> uiResults)
        {
            // The move happens only when a same-account result is attached to PrimaryAccount. In
            // that case every result with that code is dropped, whatever its property, and one
            // copy is added against SecondaryAccount. Other results keep their order. Otherwise
            // the base ordering applies.
            var shouldMove = uiResults.FirstOrDefault(s => s.SecondaryCode == CombineAccountsService.SameAccountCode &&
                                                           s.PropertyName == nameof(UIAccountPair.PrimaryAccount));
            if (shouldMove != null)
            {
                var list = new List<IUIValidationResult>();
                list.AddRange(uiResults.Where(s => s.SecondaryCode != CombineAccountsService.SameAccountCode));
                
                var newItem = new UIValidationResult(DataRecord,nameof(UIAccountPair.SecondaryAccount), shouldMove);
                list.Add(newItem);
                return list;
            }
            return base.ReorderUiResults(uiResults);
        }

        public bool IsOnlineBackupRestoreEnabled()
		{
		    if (_onlineBackupRestoreHelper == null)
            {
                _onlineBackupRestoreHelper = new OnlineBackupRestoreHelper(Context);
            }
		    return _onlineBackupRestoreHelper.IsOnlineBackupRestoreEnabled();
		}
    }
}
