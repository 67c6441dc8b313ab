/*
 * Builds a result that tells whether a local company file may be uploaded and, if not, which
 * single reason to show. Callers get instances only through Success, MulticurrencyDisabled and
 * ScanFailure. All three route through one private constructor, which rejects contradictory flags
 * and picks exactly one CheckFailReason.
 */
using System;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;

namespace VALNEVIK.Huxley.UI.Controllers.Migrator
{
    /// <summary>
    /// Outcome of a multicurrency validation check on a local company file.
    /// </summary>
    public class MulticurrencyFileValidationResult
    {
        public bool CanUpload { get; private set; }
        public CheckFailReason CheckFailReason { get; private set; }
        public string MismatchedCurrencyCodes { get; private set; }

        /// <summary>
        /// Flags other than canUpload only matter on failure. The order of the checks below makes a
        /// disabled migration win over any scan findings, and mismatched codes win over unsupported
        /// features alone.
        /// </summary>
        private MulticurrencyFileValidationResult(bool canUpload, bool isMultiCurrencyMigrationEnabled = false,
            bool hasUnsupportedTransactions = false, bool hasMismatchedCurrencyCodes = false,
            string mismatchedCurrencyCodes = null)
        {
            // A passing result must carry no failure flags, so building Success with any of them
            // set throws here.
            if (canUpload && (isMultiCurrencyMigrationEnabled | hasUnsupportedTransactions | hasMismatchedCurrencyCodes))
            {
                throw new ArgumentException("Invalid combination of unsupported features arguments");
            }

            if (hasMismatchedCurrencyCodes && string.IsNullOrEmpty(mismatchedCurrencyCodes))
            {
                throw new ArgumentException("Invalid combination of mismatched currency codes arguments");
            }

            CanUpload = canUpload;

            if (canUpload)
            {
                CheckFailReason = CheckFailReason.Unknown;
            }
            else if (!isMultiCurrencyMigrationEnabled)
            {
                CheckFailReason = CheckFailReason.MultiCurrencyMigrationDisabled;
            }
            else if (hasMismatchedCurrencyCodes)
            {
                // Codes are stored upper-cased only on this path, and every other result leaves
                // MismatchedCurrencyCodes null. Example: ScanFailure(true, true, "aud,nzd") gives
                // "AUD,NZD" and MismatchedCurrencyCodesAndUnsupportedFeatures.
                MismatchedCurrencyCodes = mismatchedCurrencyCodes.ToUpper();
                CheckFailReason = hasUnsupportedTransactions
                    ? CheckFailReason.MismatchedCurrencyCodesAndUnsupportedFeatures
                    : CheckFailReason.MismatchedCurrencyCodes;
            }
            else
            {
                // Reached by ScanFailure whenever mismatched codes is false, including when
                // unsupported features is false too.
                CheckFailReason = CheckFailReason.UnsupportedFeatures;
            }
        }

        /// <summary>Pass: upload is allowed; nothing else to surface.</summary>
        public static MulticurrencyFileValidationResult Success
        {
            get
            {
                // Each get builds a new instance, as does the MulticurrencyDisabled property.
                return new MulticurrencyFileValidationResult(true);
            }
        }

        /// <summary>Fail: multicurrency migration is disabled.</summary>
        public static MulticurrencyFileValidationResult MulticurrencyDisabled
        {
            get
            {
                return new MulticurrencyFileValidationResult(false);
            }
        }

        /// <summary>
        /// Fail: multicurrency migration is enabled but the scan found unsupported features and/or mismatched
        /// currency codes. Caller must supply the failure-surface flags so the user sees an actionable message.
        /// </summary>
        public static MulticurrencyFileValidationResult ScanFailure(
            bool hasUnsupportedTransactionsFeatures, bool hasMismatchedCurrencyCodes,
            string mismatchedCurrencyCodes = null)
        {
            return new MulticurrencyFileValidationResult(
                false,
                isMultiCurrencyMigrationEnabled: true,
                hasUnsupportedTransactionsFeatures,
                hasMismatchedCurrencyCodes,
                mismatchedCurrencyCodes);
        }
    }
}
