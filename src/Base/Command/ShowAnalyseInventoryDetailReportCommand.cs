/*
 * Runs the inventory detail report for one item. Execute(int) stores the item id, then the
 * parameterless Execute builds a SELECTEDITEMS parameter from it, records a view with the report
 * tracker and has a reports factory run the report.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.RF.API.Core.ViewModels;
using VALNEVIK.Huxley.RF.API.Reports;
using VALNEVIK.Huxley.RF.Framework.Utilities.Logging;
using VALNEVIK.Huxley.UI.Controllers.Base.Command;
using VALNEVIK.Huxley.UI.Framework.Utilities.Logging;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.RF.Framework;
namespace VALNEVIK.Huxley.UI.Controllers.Base.Command
{
    public class ShowAnalyseInventoryDetailReportCommand : ShowReportCommand, IShowAnalyseInventoryDetailReportCommand
    {
        public ShowAnalyseInventoryDetailReportCommand(ItemContext context) : base(context)
        {
        }

        /// <summary>
        /// Read only by Execute(), so it holds its default of 0 until Execute(int) has been called.
        /// </summary>
        private int _itemId;

        public void Execute(int itemId)
        {
            this._itemId = itemId;
            Execute();
        }
        public override void Execute()
        {
            using (IReportsFactory reportFactory = RFFactory.GetReportsFactory())
            {
                var reportParameters = new RFDataParameterCollection {
                    {"SELECTEDITEMS", new List<int>() { _itemId }}
                };

                // Tracking comes before the run, so a view is recorded even if RunReport then
                // throws.
                ReportTracker.Track(ReportTypes.InventoryDetail.ToString(), ReportInvokeAction.View.ToString());
                reportFactory.RunReport(ReportTypes.InventoryDetail, reportParameters);
            }
        }
    }
}
