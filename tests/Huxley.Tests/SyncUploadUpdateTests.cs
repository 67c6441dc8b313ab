using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.RF.Framework;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Reporting;
using VALNEVIK.Huxley.UI.Model.Facades.Reporting;
using Xunit;

namespace Huxley.Tests
{
    [Collection("Company file")]
    public class SyncUploadUpdateTests
    {
        private static void WaitFor(Func<bool> done)
        {
            for (var i = 0; i < 500 && !done(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        private static UIReportBatch Batch(ReportBatchesController editor, string name, params ReportTypes[] reports)
        {
            var batch = new UIReportBatch { Name = name };
            foreach (var line in editor.GetReportsTree(RFFactory.GetReportsFactory()).Where(l => reports.Contains(l.ReportType)))
            {
                batch.BatchLines.Add(line);
            }
            return batch;
        }

        [Fact]
        public void A_report_batch_made_from_the_report_tree_is_listed_after_reopening_and_can_be_changed_and_deleted()
        {
            using (var file = new OpenCompanyFile())
            {
                var editor = file.Open<ReportBatchesController>(UIViewType.ReportBatches, new EntityInfo(EditMode.New));
                editor.InsertItem(Batch(editor, "Month end", ReportTypes.BalanceSheet, ReportTypes.ProfitAndLoss));

                file.Reopen();
                var list = file.Open<ReportBatchesListController>(UIViewType.ReportBatchesList);
                WaitFor(() => list.DataList != null && list.DataList.Count == 1);
                var row = list.DataList.Single();
                Assert.Equal("Month end", row.BatchName);
                var stored = list.GetReportBatch(row.Id);
                Assert.Equal(new[] { ReportTypes.BalanceSheet, ReportTypes.ProfitAndLoss }, stored.BatchLines.Select(l => l.ReportType).ToArray());
                Assert.Equal(ReportBatchPeriod.LastYear, list.GetReportBatchPrintPeriodList().Last().Key);

                editor = file.Open<ReportBatchesController>(UIViewType.ReportBatches, new EntityInfo(EditMode.New));
                var changed = Batch(editor, "Month end", ReportTypes.TrialBalance);
                changed.Id = row.Id;
                editor.UpdateItem(changed);
                file.Reopen();
                list = file.Open<ReportBatchesListController>(UIViewType.ReportBatchesList);
                WaitFor(() => list.DataList != null && list.DataList.Count == 1);
                Assert.Equal(new[] { ReportTypes.TrialBalance }, list.GetReportBatch(row.Id).BatchLines.Select(l => l.ReportType).ToArray());

                list.DeleteItem(list.DataList.Single());
                file.Reopen();
                list = file.Open<ReportBatchesListController>(UIViewType.ReportBatchesList);
                WaitFor(() => list.DataList != null);
                Assert.Empty(list.DataList);
            }
        }

        [Fact]
        public void A_report_batch_needs_a_name_of_its_own()
        {
            using (var file = new OpenCompanyFile())
            {
                var editor = file.Open<ReportBatchesController>(UIViewType.ReportBatches, new EntityInfo(EditMode.New));
                Assert.Throws<HuxleyValidationException>(() => editor.InsertItem(Batch(editor, " ", ReportTypes.BalanceSheet)));
                editor.InsertItem(Batch(editor, "Tax time", ReportTypes.BalanceSheet));
                Assert.Throws<HuxleyValidationException>(() => editor.InsertItem(Batch(editor, "Tax time", ReportTypes.TrialBalance)));
            }
        }
    }
}
