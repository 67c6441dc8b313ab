/*
 * Groups the enums whose member names become telemetry text: the tracker calls ToString on them,
 * so LendingHubAction.OpenLoansAndFinance is recorded as "OpenLoansAndFinance" and
 * TransactionAction.Save as "Save". Renaming a member therefore changes the string recorded for
 * every later event.
 */
namespace VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics
{
    /// <summary>The fixed values telemetry events carry.</summary>
    public static class TrackableMetricValue
    {
        public enum TransactionAction
        {
            SaveTransaction,
            Recorded,
            Quick,
            Recur,
            Save,
            Imported
        }

        public enum LendingHubAction
        {
            OpenLoansAndFinance
        }

        public enum WizardPage
        {
            None
        }

        public enum WizardAction
        {
        }

        public enum CommandCentrePage
        {
            HomePage,
            Purchases,
            CardsAndActivities
        }

        public enum CommandCentreTile
        {
            BankAccountsTile,
            OverdueBillsTile,
            OverdueInvoicesTile,
            InTrayInboxTile,
            UnallocatedTransactionsTile
        }
    }
}
