/*
 * Backs the payroll general settings screen: it loads the stored payroll settings, or builds a new
 * record for the current payroll year, and on save inserts settings plus system payroll categories
 * when none exist yet, otherwise saving through the base controller. When Flare is enabled, the
 * Fair Work information statement opt-in and ESO option are read after initialization into private
 * baselines and the UI record. SendFairWorkInfoSetting later writes them back only if either
 * differs from that baseline.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Setup;

using System;
using System.Linq;
using System.Transactions;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Domain.Payroll;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.Collaboration.Utilities.Core;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll;
using VALNEVIK.Huxley.Utilities;

public class PayrollGeneralInfoController : BaseControllerRootEntity<IIntPayrollSettingsService,
                                                                     IPayrollSettings,
                                                                     UIPayrollSettings>
{
    #region Fields

    /// <summary>
    /// Set in GetDataObject from whichever entity is returned, so it keeps the default
    /// superannuation fund as it was before the user edits it.
    /// </summary>
    public int? ExistingSettingSuperannuationFundId;

    /// <summary>
    /// Baseline for change detection; stays false when Flare is disabled because
    /// RetrieveFairWorkInfoSetting is then never called.
    /// </summary>
    private bool _hasFwisSetting;

    private string _esoOptionsSetting = "Always, send every time";

    #endregion

    #region Public Methods and Operators

    public override IPayrollSettings GetDataObject()
    {
        var entity = ObjectService.GetPayrollSettings();

        if (entity is null)
        {
            entity = ObjectService.GetNewItem();
            // A new record gets the payroll year that contains the client's current date.
            entity.CurrentYear = DateUtility.GetPayrollYear(DateUtility.TodayForClient());
        }

        this.ExistingSettingSuperannuationFundId = entity.DefaultSuperannuationFundId;
        return entity;
    }

    public bool HasPayrollSetting()
    {
        return ObjectService.GetPayrollSettings() is not null;
    }

    protected override void OnAfterInitializedController()
    {
        base.OnAfterInitializedController();

        if (FlareHelper.FlareEnabled)
        {
            this.RetrieveFairWorkInfoSetting();
        }
    }

    private void RetrieveFairWorkInfoSetting()
    {
        var fwisResult = FlareHelper.RetrieveFairWorkInformationStatementSettingResult();
        this._hasFwisSetting = fwisResult.IsFwisOptedIn;
        this._esoOptionsSetting = fwisResult.IsInviteOnlyOnboardingEnabled ? "Always, send every time" : "Optional, ask me every time";

        if (this.GetDataRecord() is UIPayrollSettings uiPayrollSettings)
        {
            uiPayrollSettings.HasFairWorkInformationStatementSetting = this._hasFwisSetting;
            uiPayrollSettings.EsoOptionsSettings = this._esoOptionsSetting;
        }
    }

    public void SendFairWorkInfoSetting()
    {
        if (this.GetDataRecord() is UIPayrollSettings uiPayrollSettings)
        {
            // Compares the edited record with the values read at initialization, so an unchanged
            // form makes no save call.
            var fwisChanged = uiPayrollSettings.HasFairWorkInformationStatementSetting != this._hasFwisSetting;
            var esoChanged = uiPayrollSettings.EsoOptionsSettings != this._esoOptionsSetting;

            if (fwisChanged || esoChanged)
            {
                var esoValue = uiPayrollSettings.EsoOptionsSettings == "Always, send every time";
                FlareHelper.SaveFairWorkInformationStatementSetting(uiPayrollSettings.HasFairWorkInformationStatementSetting, esoValue);
            }
        }
    }

    public IPayrollSettings InsertDefaultPayrollSetting()
    {
        return this.ObjectService.InsertDefaultPayrollSettings();
    }

    public void InsertPayrollSettingsAndSystemPayrollCategories()
    {
        this.ObjectService.InsertPayrollSettingsAndSystemPayrollCategories(this.DataRecord.BusinessObject);
    }

    /// <summary>
    /// On the first save no settings exist, so the record is inserted together with the system
    /// payroll categories and DataRecord is returned instead of the base save result.
    /// </summary>
    protected override object SaveChangesPerformSave(object objectToSave)
    {
        if (!this.HasPayrollSetting())
        {
            this.InsertPayrollSettingsAndSystemPayrollCategories();
            return this.DataRecord;
        }

        return base.SaveChangesPerformSave(objectToSave);
    }

    public bool IsLinkedAccountSetup()
    {
        var defaultAccount = this.Context.DefaultAccounts.Where(
                                                                x => x.SettingType == DefaultAccountSettingType.SuperAnnuationExpense ||
                                                                     x.SettingType == DefaultAccountSettingType.SuperAnnuationPayable ||
                                                                     x.SettingType == DefaultAccountSettingType.WagesExpense ||
                                                                     x.SettingType == DefaultAccountSettingType.WagesPayable ||
                                                                     x.SettingType == DefaultAccountSettingType.PayadviceSuffix ||
                                                                     x.SettingType == DefaultAccountSettingType.SuperannuationPayableSuffix);

        // Only exactly six matching rows count as set up, and each must have an AccountId; for
        // example, five rows, or six with one AccountId null, return false.
        if (defaultAccount.Count() == 6)
        {
            return !defaultAccount.Any(x => !x.AccountId.HasValue);
        }

        return false;
    }

    #endregion
}
