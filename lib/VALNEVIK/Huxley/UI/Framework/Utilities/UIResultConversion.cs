/*
 * Rebinds validation results for the default linked accounts screen. A result whose UI object
 * wraps a default account setting is reissued against the row of accounts with the same setting
 * type. Every other result passes through unchanged. The list is built at once, so each lookup
 * runs only once.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Setup;

namespace VALNEVIK.Huxley.UI.Framework.Utilities
{
    public static class UIResultConversion
    {
        /// <summary>Binds each result about a linked account to the screen's row of the same purpose.</summary>
        public static IEnumerable<IUIValidationResult> ConvertUIResultsByType(UIDefaultAccountsFlat accounts, IEnumerable<IUIValidationResult> results)
        {
            // With either input null, the results come back as given, which may itself be null.
            if (accounts == null || results == null)
            {
                return results;
            }
            return results.Select(r =>
            {
                var setting = (r.UIObject as IUIObject)?.BusinessObject as IDefaultAccountSetting;
                var row = setting == null ? null : accounts[setting.SettingType];
                // When the accounts indexer gives no row for the setting type, the original result
                // is kept.
                return row == null ? r : new UIValidationResult(row, r.PropertyName, r);
            }).ToList();
        }
    }
}
