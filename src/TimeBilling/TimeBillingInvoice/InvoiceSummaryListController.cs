/*
 * Drives a list of activity slip summaries for one customer, used either to review completed
 * service slips or to prepare a work-in-progress invoice. GetDataObjectList pulls filtered
 * summaries from the time billing context and picks the work-in-progress or completed set by
 * InvoiceType. OnAfterDataListLoaded then either totals the rows by hour and non-hour unit types
 * or, for work in progress, restores edits kept by SaveData and ties each row to a line of a local
 * sale event, so tax is recomputed whenever a row's billed dollar amount changes. Before saving,
 * rows with a nonzero bill are forced to checked, and the checked and adjusted rows are packed
 * into the invoice container. Other methods turn rows into activity slip transaction lines, write
 * adjustments back to the slips and print a slip detail report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Cache;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Factory.Common;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.Configuration;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.TimeBilling;
using VALNEVIK.Huxley.Library.API.Enums;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Presentation.API.Reporting.Reports.TimeBilling;
using VALNEVIK.Huxley.RF.API.Core.ViewModels;
using VALNEVIK.Huxley.UI.API;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.API.Services.TimeBilling;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Framework.ApplicationManager;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry;
using VALNEVIK.Huxley.UI.Model;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.TimeBilling;
using VALNEVIK.Huxley.UI.Model.Presentation.Extensions;
using VALNEVIK.Huxley.Library.API.Interfaces;
using VALNEVIK.Huxley.API.Entities.IntegratedCall;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.ApplicationServices.Container.Common.EntityHandling;
using VALNEVIK.Huxley.Core.BusinessLayer.DecimalScale;
using VALNEVIK.Huxley.Core.Factory.Globalisation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.API.Services.Core.Settings;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Controllers.TimeBilling.TimeBillingInvoice
{
    public class InvoiceSummaryListController : BaseControllerBusinessObject<IPresentationTimeBillingService, IActivitySlipSummary, UIActivitySlipSummary>
    {
        private UIActivitySlipTransaction _activitySlipTransaction;
        /// <summary>
        /// Scratch sale event used only for local tax calculation, rebuilt on each work-in-progress
        /// load with one line per list row in list order.
        /// </summary>
        private ISaleEvent _auxSaleEvent;

        public UIInvoiceList InvoiceType { get; set; }
        public InvoiceSummaryFilter ListFilter { get; set; }

        /// <summary>
        /// Calls Context.CreateService on every access rather than holding an instance.
        /// </summary>
        private IActivitySlipService ActivitySlipService
        {
            get
            {
                return Context.CreateService<IIntActivitySlipService>(false);
            }
        }
        private IActivitySlipTransactionService ActivitySlipTransactionService
        {
            get
            {
                return Context.CreateService<IActivitySlipTransactionService>(false);
            }
        }
        public IEnumerable<UIActivitySlipSummary> SetBillCachedList { get; set; }

        private IEnumerable<UIActivitySlipSummary> CachedList { get; set; }
        /// <summary>
        /// Created lazily on first access from a new transaction item and then reused for the
        /// controller's lifetime, so every later caller sees the same transaction object.
        /// </summary>
        private UIActivitySlipTransaction ActivitySlipTransaction
        {
            get
            {
                if (_activitySlipTransaction == null)
                {
                    _activitySlipTransaction = ConstructUIModel<IActivitySlipTransaction, UIActivitySlipTransaction>(ActivitySlipTransactionService.GetNewItem());
                }

               
                return _activitySlipTransaction;
            }
        }

        public decimal ActuaHourTotal { get; set; }
        public decimal ActualNonHourTotal { get; set; }
        public decimal AdjustmentHourTotal { get; set; }
        public decimal AdjustmentNonHourTotal { get; set; }
        public decimal BilledHourTotal { get; set; }
        public decimal BilledNonHourTotal { get; set; }

        public decimal ActualHourTotalinUnits { get; set; }
        public decimal AdjustmentHourTotalinUnits { get; set; }
        public decimal BilledHourTotalinUnits { get; set; }

        public decimal ActualNonHourTotalinUnits { get; set; }
        public decimal AdjustmentNonHourTotalinUnits { get; set; }
        public decimal BilledNonHourTotalinUnits { get; set; }

        public InvoiceSummaryListController()
        {
            // The filter defaults to completed slips, and the base class is asked to load the list
            // on a background worker.
            ListFilter = new InvoiceSummaryFilter{ SlipStatus = SlipStatus.Completed };
            LoadDataOnBackgroundWorker = true;
        }

        public void SaveData()
        {
            // Keeps the current rows so that the next work-in-progress load can restore each row's
            // bill and adjustment values by matching Id.
            CachedList = DataList;
        }

        protected override void OnAfterDataListLoaded(UIModelList<UIActivitySlipSummary, IActivitySlipSummary> list)
        {
            // Dollar totals are rounded to 2 places with decimal banker's rounding, so hour slips
            // with Actual 10.125 and 5.004 sum to 15.129 and give 15.13, while a sum of exactly
            // 2.345 would give 2.34.
            if (InvoiceType == UIInvoiceList.Service)
            {
                ActuaHourTotal = Math.Round(list.Where(x => x.ActivityUnitType == ActivityUnit.Hour).Sum(x => x.Actual), 2);
                AdjustmentHourTotal = Math.Round(list.Where(x => x.ActivityUnitType == ActivityUnit.Hour).Sum(x => x.AdjustmentAmount), 2);
                BilledHourTotal = Math.Round(list.Where(x => x.ActivityUnitType == ActivityUnit.Hour).Sum(x => x.Billed), 2);

                ActualNonHourTotal = Math.Round(list.Where(x => x.ActivityUnitType == ActivityUnit.NonHour).Sum(x => x.Actual), 2);
                AdjustmentNonHourTotal = Math.Round(list.Where(x => x.ActivityUnitType == ActivityUnit.NonHour).Sum(x => x.AdjustmentAmount), 2);
                BilledNonHourTotal = Math.Round(list.Where(x => x.ActivityUnitType == ActivityUnit.NonHour).Sum(x => x.Billed), 2);

                // Unit totals are summed without rounding, and only hour-type slips contribute to
                // them.
                ActualHourTotalinUnits = list.Where(x => x.ActivityUnitType == ActivityUnit.Hour).Sum(x => x.ActualinUnits);
                AdjustmentHourTotalinUnits = list.Where(x => x.ActivityUnitType == ActivityUnit.Hour).Sum(x => x.AdjustmentUnits);
                BilledHourTotalinUnits = list.Where(x => x.ActivityUnitType == ActivityUnit.Hour).Sum(x => x.BilledinUnits);

                // Non-hour slips have no unit totals in service mode, so these are reset to zero
                // on each load.
                ActualNonHourTotalinUnits = 0.0M;
                AdjustmentNonHourTotalinUnits = 0.0M;
                BilledNonHourTotalinUnits = 0.0M;
            }

            if (InvoiceType == UIInvoiceList.WorkInProgress)
            {
                var index = 0;
                // A fresh sale event is taken on every load so that its line count matches the new
                // list exactly.
                _auxSaleEvent = TaxLocalService.GetNewItem();
                foreach (var line in list)
                {
                    // Rows whose Id is not in the cached list keep their loaded values, and cached
                    // rows with no matching Id are ignored.
                    var thisCachedItem = CachedList == null ? null : CachedList.FirstOrDefault(x => x.Id == line.Id);
                    if (thisCachedItem != null)
                    {
                        line.BillInDollar = thisCachedItem.BillInDollar;
                        line.AdjustmentInDollar = thisCachedItem.AdjustmentInDollar;
                        line.BillInUnits = thisCachedItem.BillInUnits;
                    }
                    //Used for Calculate taxes in loop
                    var newSaleEventLine = TaxLocalService.GetNewLine();
                    // The row's Index is the position of its sale event line, which is how
                    // SetTaxTransaction finds the line for a row.
                    _auxSaleEvent.Lines.Add(newSaleEventLine);
                    line.Index = index;
                    // Hooks the row so that a change to BillInDollar reprices its tax through
                    // SetTaxTransaction.
                    line.UIPropertyChanged += line_UIPropertyChanged;
                    index++;
                }
            }
        }


        public UIActivitySlipTransaction GetReturnedActivitySlipTransaction(IEnumerable<UIActivitySlipSummary> dataList)
        {
            // Starts from the context's returned transaction and only refreshes lines that already
            // exist for the given slips; summaries with no matching line are skipped and unmatched
            // lines stay as they were.
            var activitySlipTransaction = ConstructUIModel<IActivitySlipTransaction, UIActivitySlipTransaction>(Context.ReturnActivitySlipTransaction);

            // With CheckJob set, rows are visited in JobId order so that lines are updated grouped
            // by job.
            var dataListFilter = ListFilter.CheckJob ? dataList.OrderBy(x => x.JobId) : dataList;

            
            foreach (UIActivitySlipSummary slipSummary in dataListFilter)
            {


                UIActivitySlipTransactionLine item = activitySlipTransaction.TransactionLines.FirstOrDefault(s => s.ActivitySlipId == slipSummary.Id);
                if (item != null)
                {
                    item.ActivityId = slipSummary.ActivityId;
                    item.JobId = slipSummary.JobId;
                    item.ActivitySlipDate = slipSummary.Date;
                    item.Notes = slipSummary.Notes;
                    item.Rate = slipSummary.Rate;
                    SetupUIModel(item);
                }
            }
            return activitySlipTransaction;
        }

        /// <summary>
        /// Appends one transaction line per summary to the lazily created ActivitySlipTransaction,
        /// so a second call adds to the same transaction instead of starting a new one.
        /// </summary>
        public UIActivitySlipTransaction GetActivitySlipTranscation(IEnumerable<UIActivitySlipSummary> dataList)
        {
            var dataListFilter = ListFilter.CheckJob ? dataList.OrderBy(x => x.JobId).AsEnumerable() : dataList.AsEnumerable();

            if (dataListFilter != null)
            {
                foreach (UIActivitySlipSummary slipSummary in dataListFilter)
                {
                    // Each new line is seeded from the slip's Id, its dollar bill and its unit
                    // bill, then the display fields are copied across.
                    var line = ConstructUIModel<IActivitySlipTransactionLine, UIActivitySlipTransactionLine>(ActivitySlipTransactionService.GetNewLine(slipSummary.Id, slipSummary.BillInDollar, slipSummary.BillInUnits));
                    line.ActivityId = slipSummary.ActivityId;
                    line.JobId = slipSummary.JobId;
                    line.ActivitySlipDate = slipSummary.Date;
                    line.Notes = slipSummary.Notes;
                    line.Rate = slipSummary.Rate;
                    ActivitySlipTransaction.TransactionLines.Add(line);
                    SetupUIModel(line);
                }
                // Customer and transaction date come from the first row after ordering; with
                // CheckJob set, that is the slip with the lowest JobId.
                var firstSlip = dataListFilter.FirstOrDefault();
                if (firstSlip != null)
                {
                    ActivitySlipTransaction.CustomerId = firstSlip.CustomerId;
                    ActivitySlipTransaction.ActivitySlipTransactionDate = firstSlip.Date;
                }
            }
            return ActivitySlipTransaction;
        }



        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            // Only work-in-progress invoices send slips to the container; for other list types the
            // container is left untouched.
            if (InvoiceType != UIInvoiceList.WorkInProgress) { return; }
            var context = container as ITimeBillingInvoiceContainer;
            (container as ITimeBillingInvoiceContainer).ActivitySlipsToSave = GetActivitySlipsToSave().Select(d => new TimeBillingInvoiceActivitySlipsContainer
            {
                ActivitySlip = d.BusinessObject,
                TemporaryUnit = d.TemporaryUnit,
                BillInDollar = d.BillInDollar,
                CalculatedAdjustmentCount = d.AdjustmentInUnits,
                CalculatedAdjustmentAmount = d.AdjustmentInDollar
            }).ToList();
            context.ActivitySlipsToInvoice = GetActivitySlipsToInvoice().Select(d => new TimeBillingInvoiceActivitySlipsContainer
            {
                ActivitySlip = d.BusinessObject,
                TemporaryUnit = d.TemporaryUnit,
                BillInDollar = d.BillInDollar,
                CalculatedAdjustmentCount = d.AdjustmentInUnits,
                CalculatedAdjustmentAmount = d.AdjustmentInDollar
            }).ToList();
            // The job-ordering and dollar-mode flags travel with the container so processing can
            // apply the same rules as the list.
            context.CheckJob = ListFilter.CheckJob;
            context.WorkinDollar = ListFilter.WorkinDollar;
        }

        //Update activities before creating invoice
        public void UpdateActivitySlipList(IEnumerable<UIActivitySlipSummary> dataList)
        {
            var activityList = new List<IActivitySlip>();
            // Only rows with a nonzero dollar adjustment are written back, even when work is
            // entered in units.
            var adjustmentList = dataList.Where(x => x.AdjustmentInDollar != 0).AsEnumerable();
            foreach (UIActivitySlipSummary slipSummary in adjustmentList)
            {              
                var activity = ActivitySlipService.GetItemById(slipSummary.Id);
                if (activity != null)
                {
                    if (ListFilter.WorkinDollar)
                    {
                        // The stored value is rounded to 2 places before the new adjustment is
                        // added, so an AdjustmentAmount of 12.345 becomes 12.34 and an adjustment
                        // of 5.00 gives 17.34.
                        activity.AdjustmentAmount = (decimal.Round(activity.AdjustmentAmount, 2) + slipSummary.AdjustmentInDollar);
                        activity.AdjustmentCount = decimal.Round(activity.AdjustmentCount, 2) + slipSummary.CalculatedAdjustmentCount;
                    }
                    else
                    {
                        // In unit mode the unit adjustment entered on the row is added, whereas
                        // dollar mode adds the calculated count.
                        activity.AdjustmentCount = (decimal.Round(activity.AdjustmentCount, 2) + slipSummary.AdjustmentInUnits);
                        activity.AdjustmentAmount = decimal.Round(activity.AdjustmentAmount, 2) + slipSummary.AdjustmentInDollar;
                    }
                   
                }
                activityList.Add(activity);
            }
            // All changed slips are sent in one batch update after the loop.
            ActivitySlipService.UpdateItems(activityList);
        }

        private void line_UIPropertyChanged(object sender, UIPropertyChangedEventArgs e)
        {
            // Other property changes on a row leave its tax alone.
            if (e.PropertyName == "BillInDollar")
            {
                SetTaxTransaction(sender as UIActivitySlipSummary);
            }
        }

        public void SetTaxTransaction(UIActivitySlipSummary line)
        {
            // The Index check keeps rows that were not numbered against the current sale event
            // from reading a line that is not there.
            if (_auxSaleEvent != null && line != null && line.Index < _auxSaleEvent.Lines.Count)
            {
                var taxCodes = Context.GetCachedItemMap<ITaxCode>();
                var saleEventLine = _auxSaleEvent.Lines[line.Index];
                // The row's bill becomes the line amount, and tax is then worked out for that line
                // alone using the cached tax code map.
                saleEventLine.Amount.Value = line.BillInDollar;
                _auxSaleEvent = TaxLocalService.SetTaxLocally(_auxSaleEvent, line.Index, line.TaxCode, taxCodes);
                // The line is read again from the returned event, since SetTaxLocally hands back
                // the event that holds the updated tax transaction.
                saleEventLine = _auxSaleEvent.Lines[line.Index];
                line.TaxTransaction = saleEventLine.TaxTransaction;
            }
        }

        private ISaleEventServiceLocalTax TaxLocalService
        {
            get
            {
                return Context.CreateService<ISaleEventServiceLocalTax>(false);
            }
        }

        protected override void Cleanup()
        {
            // Dropping the saved rows keeps restored values from carrying into a later session.
            CachedList = null;
            base.Cleanup();
        }

        protected override IEnumerable<IActivitySlipSummary> GetDataObjectList()
        {
            // The first parameter may be a summary row or a plain customer id; a row with no
            // customer gives customer id 0.
            UIActivitySlipSummary uiSummary = EntInfo.Parameters[0] as UIActivitySlipSummary;

            int customerId = uiSummary != null ? uiSummary.CustomerId.GetValueOrDefault() : (int)EntInfo.Parameters[0];
            // Card and job filters are passed as null when none is chosen, which leaves those
            // filters unset in the query.
            ITimeBillingInvoiceContainer containerList = Context.GetFilteredActivitySummaries(customerId, ListFilter.Card == null ? null : (int?)ListFilter.Card.Id, ListFilter.Job == null ? null : (int?)ListFilter.Job.Id, ListFilter.AllJobs, ListFilter.AllEmployees);
                
            // Both slip sets come back from one query, and InvoiceType decides which one the list
            // shows.
            return InvoiceType ==UIInvoiceList.WorkInProgress ?     containerList.WorkInProgressActivitySlips : containerList.CompletedActivitySlips;
        }

        /// <summary>
        /// Hides the base Context with the time billing context type; the explicit cast requires
        /// the base context to be a TimeBillingInvoiceContext.
        /// </summary>
        private new TimeBillingInvoiceContext Context
        {
            get
            {
                return (TimeBillingInvoiceContext)base.Context;
            }
        }

        public void PrintCustomerSlipDetail(RF.API.Reports.IReportsFactory reportsFactory)
        {
           // Report parameters narrow the slip detail report to the job unless all jobs are
           // chosen, to the customer when one is set, to time activities and to the filter's slip
           // status.
           var parameters = new RFDataParameterCollection();
            
            //1. Where -->all job per customer or job id per customer
            if(!ListFilter.AllJobs)
            parameters.Add("JOBS", new List<int> { ListFilter.Job.Id });

            var selectedActivitySlip = (UIActivitySlipSummary)EntInfo.Parameters[0];
            if(selectedActivitySlip.CustomerId != null)
            parameters.Add("CUSTOMERS", new List<int> { selectedActivitySlip.CustomerId.Value });

            //2. Activity type filter (Time filter)
            parameters.Add("ACTIVITYTYPE", ActivityType.Time);

            //3. Status (draft/final)
            parameters.Add("SLIPSTATUS", ListFilter.SlipStatus);
            // The preview is recorded for telemetry before the report is run.
            ReportTracker.Track(ReportTypes.CustomerJobSlipDetail.ToString(), ReportInvokeAction.PreviewReport.ToString(), false, 0);
            reportsFactory.RunReport(ReportTypes.CustomerJobSlipDetail, parameters, false,
                                                                       false);
            }

        public IEnumerable<UIActivitySlipSummary> GetActivitySlipsToSave()
        {
            // Rows with a nonzero bill are marked checked first, so they are always saved even if
            // the user unchecked them.
            EnsureNonZeroBilledLinesAreSelected();
            return DataList.Where(a => a.AdjustmentInDollar != 0 || a.Checked);
        }

        public IEnumerable<UIActivitySlipSummary> GetActivitySlipsToInvoice()
        {
            EnsureNonZeroBilledLinesAreSelected();
            // Rows with a nonzero bill are always invoiced, because the step before marks them
            // checked.
            return DataList.Where(a => a.Checked);
        }

        /// <summary>
        /// Only ever sets Checked to true; a row with a zero bill keeps whatever selection the user
        /// gave it.
        /// </summary>
        private void EnsureNonZeroBilledLinesAreSelected()
        {
            DataList.ToList().ForEach(activitySlip => {
                if (activitySlip.BillInDollar != 0) { activitySlip.Checked = true; }
            });
        }
    }
}
