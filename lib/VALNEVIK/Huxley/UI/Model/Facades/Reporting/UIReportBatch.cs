/*
 * Keeps a static catalogue of the reports that can be batched, and shapes it into two lookup
 * dictionaries for the current compliance region. The static constructor sets the region to AU
 * before any use, so both dictionaries always exist. Each later SetRegion call replaces both
 * dictionaries for every instance. An instance holds only the batch being edited: its id, name and
 * chosen lines.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.UI.Model.Facades.Reporting
{
    /// <summary>
    /// A report batch as edited: its name and picked reports. Holds the reports that can be batched
    /// in the region set, by "Group_ReportTypeNumber" key and by the report type name a batch keeps.
    /// </summary>
    public class UIReportBatch
    {
        private const string PayrollGroup = "Payroll";

        /// <summary>
        /// Group, SubGroup and Name are display values, and ReportType gives both dictionaries
        /// their keys.
        /// </summary>
        private static readonly UIReportBatchLine[] Reports =
        {
            new UIReportBatchLine { Group = "Accounts", SubGroup = "Financial statements", ReportType = ReportTypes.BalanceSheet, Name = "Balance Sheet" },
            new UIReportBatchLine { Group = "Accounts", SubGroup = "Financial statements", ReportType = ReportTypes.ProfitAndLoss, Name = "Profit & Loss" },
            new UIReportBatchLine { Group = "Accounts", SubGroup = "Ledger", ReportType = ReportTypes.TrialBalance, Name = "Trial Balance" },
            new UIReportBatchLine { Group = "Banking", SubGroup = "Reconciliation", ReportType = ReportTypes.AccountReconciliationRequest, Name = "Account Reconciliation" },
            new UIReportBatchLine { Group = "Sales", SubGroup = "Analysis", ReportType = ReportTypes.AnalyseSalesDesignCard, Name = "Sales Analysis" },
            new UIReportBatchLine { Group = "Purchases", SubGroup = "Analysis", ReportType = ReportTypes.AnalysePurchasesDesignCard, Name = "Purchases Analysis" },
            new UIReportBatchLine { Group = "Inventory", SubGroup = "Items", ReportType = ReportTypes.InventoryDetail, Name = "Inventory Detail" },
            new UIReportBatchLine { Group = PayrollGroup, SubGroup = "Employees", ReportType = ReportTypes.AnalyseEmployeeDesignCard, Name = "Employee Analysis" }
        };

        static UIReportBatch()
        {
            SetRegion(ComplianceRegion.AU);
        }

        /// <summary>
        /// Maps "Group_" plus the numeric report type to the report type's enum name, for example
        /// "Accounts_" plus (int)BalanceSheet to "BalanceSheet".
        /// </summary>
        public static Dictionary<string, string> LineIdDictionary { get; private set; }

        /// <summary>
        /// Keyed by the enum name, which lets the names from LineIdDictionary resolve back to their
        /// lines.
        /// </summary>
        public static Dictionary<string, IRptBatchLine> BatchLineDictionary { get; private set; }

        /// <summary>Payroll reports are batched only where payroll is kept, in Australian files.</summary>
        public static void SetRegion(ComplianceRegion region)
        {
            // For any region other than AU, the Payroll line is dropped, which leaves seven of the
            // eight reports.
            var reports = Reports.Where(r => r.Group != PayrollGroup || region == ComplianceRegion.AU).ToList();
            LineIdDictionary = reports.ToDictionary(r => r.Group + "_" + (int)r.ReportType, r => r.ReportType.ToString());
            // ToDictionary throws on a duplicate key, so each ReportType may appear only once in
            // Reports.
            BatchLineDictionary = reports.ToDictionary(r => r.ReportType.ToString(), r => (IRptBatchLine)r);
        }

        public int Id { get; set; }

        public string Name { get; set; }

        public IList<IRptBatchLine> BatchLines { get; } = new List<IRptBatchLine>();
    }
}
