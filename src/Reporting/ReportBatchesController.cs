/*
 * Backs the screen for editing one report batch by converting between UI batch lines and stored
 * batch entities. GetReportsTree flattens the group, sub-group and report-type tables from the
 * reports factory into one selectable line per report. The write paths turn each UI line into a
 * composite key and look it up in the line-id map to get the stored report type name. GetItemById
 * goes the other way, using the batch-line map keyed by that stored name. Lines missing from
 * either map are dropped silently, so a batch can come back shorter than it was saved.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Reporting
{
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using Huxley.API.Entities;
    using Huxley.API.Enums;
    using Huxley.API.Services.Core;
    using Huxley.RF.API.Reports;
    using Huxley.UI.Controllers.Base;
    using Huxley.UI.Model.Facades.Reporting;
    using VALNEVIK.Huxley.API.Core;
    using VALNEVIK.Huxley.API.Services.Entities;
    using VALNEVIK.Huxley.UI.API.Base;

    public class ReportBatchesController : BaseControllerRootEntity<IReportBatchService, IReportBatch, UIReportBatchDetail>
    {
        #region Private Fields

        /// <summary>
        /// Maps "Group_ReportTypeNumber" keys to stored report type names; taken from UIReportBatch
        /// when the controller is built.
        /// </summary>
        private Dictionary<string, string> _lineIdDictionary;
        /// <summary>
        /// Reverse map from stored report type name to the UI batch line shown for it.
        /// </summary>
        private Dictionary<string, IRptBatchLine> _batchReportDictionary;

        private IReportBatchService _reportBatchService;

        #endregion

        public ReportBatchesController()
            : base()
        {
            _lineIdDictionary = UIReportBatch.LineIdDictionary;
            _batchReportDictionary = UIReportBatch.BatchLineDictionary;
        }

        #region Protected

        /// <summary>
        /// Created on first use and then reused for the life of this controller.
        /// </summary>
        protected IReportBatchService ReportBatchService
        {
            get
            {
                if (_reportBatchService == null)
                {
                    _reportBatchService = Context.CreateService<IReportBatchService>(false);
                }
                return _reportBatchService;
            }
        }

        #endregion

        public IList<UIReportBatchLine> GetReportsTree(IReportsFactory reportsFactory)
        {
            // The returned data set must contain ReportGroup, ReportSubGroup and ReportType tables
            // with the column names read below, or the lookups fail.
            var rm = reportsFactory.GetReportTrees();
            var groups = rm.Tables["ReportGroup"].AsEnumerable().ToList();
            var subGroups = rm.Tables["ReportSubGroup"].AsEnumerable().ToList();
            var reports = rm.Tables["ReportType"].AsEnumerable().ToList();

            // Joins each sub-group to its parent group by GrpId, then each report to its sub-group
            // by subGrpId, so reports without a matching sub-group and group are left out.
            var reportGroups =
                from subGrp in subGroups
                join grp in groups on subGrp.Field<int>("GrpId") equals grp.Field<int>("Id")
                select new { subGroup = subGrp, @group = grp }
                into a
                join rpt in reports on new { subGrpId = a.subGroup.Field<int>("Id") }.subGrpId equals rpt.Field<int>("subGrpId")
                select new UIReportBatchLine
                           {
                               ReportType = rpt.Field<ReportTypes>("ReportType"),
                               Group = a.@group.Field<string>("Name"),
                               SubGroup = a.subGroup.Field<string>("Name"),
                               Name = rpt.Field<string>("Name")
                           };

            // Collapses duplicates by concatenating group name and report type number, keeping the
            // first line found; a report under "Sales" with type 3 gets the key "Sales3".
            return reportGroups.GroupBy(i => i.Group + (int)i.ReportType, (key, group) => group.First()).ToList();

        }

        /// <summary>
        /// Replaces the lines of the record being edited in memory; the service is not called here,
        /// so nothing is saved.
        /// </summary>
        public void UpdateDataRecord(List<IRptBatchLine> list)
        {
            var dict = _lineIdDictionary;
            var reportBatch = DataRecord.BusinessObject;
            reportBatch.Lines.Clear();
            foreach (var line in list)
            {
                // The key is the group name, an underscore and the numeric report type, e.g. group
                // "Sales" with type 3 gives "Sales_3".
                string key = line.Group + "_" + ((int)line.ReportType).ToString();
                if (dict.ContainsKey(key))
                {
                    var newReportBatchLine = ReportBatchService.GetNewReportBatchLine();
                    newReportBatchLine.ReportTypeName = dict[key];
                    reportBatch.Lines.Add(newReportBatchLine);
                }
            }
        }

        #region ReportBatch Manipulation

        /// <summary>
        /// Builds a fresh batch entity from the UI model and inserts it; the UI Id is not copied,
        /// only the name and lines.
        /// </summary>
        public void InsertItem(UIReportBatch reportBatch)
        {
            var dict = _lineIdDictionary;
            var newReportBatch = ReportBatchService.GetNewItem();
            newReportBatch.BatchName = reportBatch.Name;

            foreach (var line in reportBatch.BatchLines)
            {
                string key = line.Group + "_" + ((int)line.ReportType).ToString();
                if (dict.ContainsKey(key))
                {
                    var newReportBatchLine = ReportBatchService.GetNewReportBatchLine();
                    newReportBatchLine.ReportTypeName = dict[key];
                    newReportBatch.Lines.Add(newReportBatchLine);
                }
            }

            ReportBatchService.InsertItem(newReportBatch);

        }

        public void UpdateItem(UIReportBatch reportBatch)
        {
            var dict = _lineIdDictionary;
            // Loads the stored batch and rebuilds all its lines from the UI model rather than
            // merging, so removed lines disappear on save.
            var reportBatchToUpdate = ReportBatchService.GetItemById(reportBatch.Id);
            reportBatchToUpdate.BatchName = reportBatch.Name;

            reportBatchToUpdate.Lines.Clear();
            foreach (var line in reportBatch.BatchLines)
            {
                string key = line.Group + "_" + ((int)line.ReportType).ToString();
                if (dict.ContainsKey(key))
                {
                    var newReportBatchLine = ReportBatchService.GetNewReportBatchLine();
                    newReportBatchLine.ReportTypeName = dict[key];
                    reportBatchToUpdate.Lines.Add(newReportBatchLine);
                }
            }

            ReportBatchService.UpdateItem(reportBatchToUpdate);
        }

        /// <summary>
        /// Stored lines whose report type name is not in the batch-line map are skipped, so they do
        /// not reach the UI model.
        /// </summary>
        public UIReportBatch GetItemById(int id)
        {
            var dict = _batchReportDictionary;
            var reportBatch = ReportBatchService.GetItemById(id);
            UIReportBatch newReportBatch = new UIReportBatch();
            newReportBatch.Id = reportBatch.Id;
            newReportBatch.Name = reportBatch.BatchName;
            foreach (var line in reportBatch.Lines.ToList())
            {
                if (dict.ContainsKey(line.ReportTypeName))
                {
                    newReportBatch.BatchLines.Add(dict[line.ReportTypeName]);
                }
            }
            return newReportBatch;
        }

        #endregion

    }
}
