/*
 * Names toggleable features. Members are numbered implicitly from zero in declaration order, so
 * any code that stores their numeric values depends on this order.
 */
namespace VALNEVIK.Huxley.UI.API.Enums
{
    /// <summary>Features that are switched on or off by the program's settings.</summary>
    public enum Features
    {
        AR_9835_AnnouncementFeatureToggle,
        ARLPayrollFinalPayLSL,
        AccountingBackup,
        AllowForIRIS,
        ArlPayrollFinalPayLSLMigration,
        CommandCentreToDoList,
        EmailReceipts,
        FeatureTapToPayOnAndroid,
        IntregratedElectronicPayment,
        LoadCardInTray,
        MerchantFees,
        NzSystemAdministratorEntitlements,
        OnlinePayments,
        RbaSurchargeRemoval,
        ReconCompliance,
        OIPEnabledWorkflow,
        PayrollFunctionality,
        ReplaceOutlookInvoiceEmailLinkWithTemplate,
        TaxAndSuperAmendments,
        /// <summary>
        /// ToString on a member gives its name exactly as spelled, with prefixes and underscores
        /// included.
        /// </summary>
        VALNEVIKUpdatedTransactionalEmail,
    }
}
