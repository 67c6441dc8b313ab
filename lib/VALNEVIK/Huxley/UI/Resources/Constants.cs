/*
 * String constants used by the screens: sign-in fault parsing, help pages and links, per-user
 * setting keys, and member names looked up by name. Because they are const, each value is copied
 * into every assembly that uses it at compile time. A change therefore takes effect only once
 * those assemblies are rebuilt.
 */
namespace VALNEVIK.Huxley.UI.Resources
{
    /// <summary>Fixed values the screens use: fault paths and markers of the online sign-in, and help links.</summary>
    public static class Constants
    {
        /// <summary>
        /// Includes the leading dot, the form System.IO.Path.GetExtension returns.
        /// </summary>
        public const string ActivationConfirmationWizard_ByPhone_LicenceFileExtension = ".lok";
        public const string BusinessInsight_UserSetting_Constant = "BusinessInsightsCustomise";
        /// <summary>
        /// Marker compared against sign-in replies. The XPath values below start with //, which
        /// selects the element at any depth of the reply document.
        /// </summary>
        public const string CloudSignIn_AccountLocked = "accountlocked";
        public const string CloudSignIn_AccountStatus_XPath = "//AccountStatus";
        /// <summary>
        /// XML names are case-sensitive, so these must match the reply's attributes exactly.
        /// </summary>
        public const string CloudSignIn_Attribute_Locked = "Locked";
        public const string CloudSignIn_Attribute_LockedDuration = "LockedDuration";
        public const string CloudSignIn_FailureCode_XPath = "//FailureCode";
        /// <summary>
        /// Host name of the loopback interface.
        /// </summary>
        public const string HuxleyServer_Name_Local = "localhost";
        /// <summary>
        /// Regional variants are separate constants, so the choice between them is made where they
        /// are used.
        /// </summary>
        public const string BankFeedsMatchTransactionController_LearnMoreHyperlink_AU = "https://help.valnevik.com/bank-feeds";
        public const string BankFeedsMatchTransactionController_LearnMoreHyperlink_NZ = "https://help.valnevik.com/bank-feeds-nz";
        public const string BankFeedsMatchTransactionController_LearnMoreMessage_Learn_More = "Learn more";
        public const string Cloud_InternetError_NoInternetLink = "https://help.valnevik.com/no-internet-connection";
        /// <summary>
        /// Bare help file names, not full links.
        /// </summary>
        public const string HelpFile_ActivationConfirmationError = "ActivationConfirmationError.htm";
        public const string HelpFile_ActivationConfirmationFAQ = "ActivationConfirmationFAQ.htm";
        public const string HelpFile_SerialNumber = "SerialNumber.htm";
        public const string LiveSuper_LearnMore = "https://help.valnevik.com/paying-super";
        public const string OutdatedTaxTablesHelp = "https://help.valnevik.com/outdated-tax-tables";
        public const string ProcessPayrollMessaging_OldPayRunSupportNoteWebsite = "https://help.valnevik.com/saved-pay-run-from-an-earlier-version";
        /// <summary>
        /// Keys for per-user settings. Values are found by these exact strings, so values saved
        /// under an old key are not found after a rename.
        /// </summary>
        public const string OutlookSync_ExportInactiveCardUserProperty_Constant = "OutlookSyncExportInactiveCards";
        public const string OutlookSync_UpdateRulesUserProperty_Constant = "OutlookSyncUpdateRule";
        public const string PromptAssignUserRoles_UserProperty = "PromptAssignUserRoles";
        public const string SelectPayPeriod_FinalPayCheck_OfflineFile_LearnMoreUrl = "https://help.valnevik.com/online-files";
        public const string SelectPayPeriod_FinalPayCheck_ProcessFinalPayUrl = "https://help.valnevik.com/process-a-final-pay";
        public const string Services_MyValnevikSelfService_AU_Website = "https://my.valnevik.com.au";
        public const string Services_MyValnevikSelfService_NZ_Website = "https://my.valnevik.co.nz";
        public const string SingleTouchPayroll_Payrun_AdjustmentHelpFile = "stp_adjustments.htm";
        public const string SingleTouchPayroll_SendPayEvent_ReportLater_LearnHow_Website = "https://help.valnevik.com/report-pays-later";
        public const string MSuperService_InactiveEsa_LearnMore_Website = "https://help.valnevik.example/super/inactive-esa";
        public const string SingleTouchPayroll_MSuperLodgement_Error_LearnMore_Website = "https://help.valnevik.example/super/smsf";
        /// <summary>
        /// A bare file name with no folder.
        /// </summary>
        public const string SoftwareUpdate_Defer_UserSettingsFileName = "SoftwareUpdateDefer.json";
        public const string User_Administrator = "Administrator";

        public const string VALNEVIK_ContactUs_Website = "https://www.valnevik.com/contact-us";

        public const string VerifyBankAccount_LearnMoreUrl = "https://help.valnevik.com/verify-bank-account";
        /// <summary>Names under which forms find controller members.</summary>
        public static class FormActionMethodNames
        {
            /// <summary>
            /// Must equal the name of the controller member it stands for, because the lookup is by
            /// name. Renaming the member without changing this string breaks the link at run time.
            /// </summary>
            public const string IsPriceLevelApplicable = "IsPriceLevelApplicable";
        }

        /// <summary>The names under which the balances screens offer their members to their views.</summary>
        public static class UIContextMethodNames
        {
            /// <summary>
            /// The same rule applies here: each value must equal a member name, so rename both
            /// together.
            /// </summary>
            public const string CardId = "CardId";
            public const string GetDetail = "GetDetail";
            public const string GetSummary = "GetSummary";
            public const string IsSummary = "IsSummary";
            public const string LinkedAccountBalance = "LinkedAccountBalance";
            public const string TotalPurchasesBalance = "TotalPurchasesBalance";
            public const string TransactionsCantBeChanged = "TransactionsCantBeChanged";
        }
    }
}
