using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.API.Services.TimeBilling;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The session of preparing a time billing invoice: reads a customer's slips of chargeable
    /// activities with what is billed of each so far, and saves the adjustments made to them and
    /// the slips billed now as one activity slip transaction.
    /// </summary>
    public class TimeBillingInvoiceContext : ContainerProcessContext<TimeBillingInvoiceContainer>
    {
        public TimeBillingInvoiceContext(IUIContext session) : base(session)
        {
        }

        /// <summary>The slips billed by the last save.</summary>
        public IActivitySlipTransaction ReturnActivitySlipTransaction { get; private set; }

        public IDictionary<int, T> GetCachedItemMap<T>() where T : class, IBusinessObject
        {
            return Database.FindAll<T>().ToDictionary(i => i.Id, Database.Copy);
        }

        /// <summary>
        /// The customer's slips of chargeable activities, of one provider unless all employees are
        /// asked for and of one job unless all jobs are, that have something left to bill (their
        /// value and adjustment less what is billed): the slips either invoice type lists to bill.
        /// </summary>
        public ITimeBillingInvoiceContainer GetFilteredActivitySummaries(int customerId, int? cardId, int? jobId, bool allJobs, bool allEmployees)
        {
            var activities = Database.Table<Activity>().Where(a => a.IsChargeable).ToDictionary(a => a.Id);
            var taxCodes = Database.Table<TaxCode>();
            var customer = Database.Table<Card>().FirstOrDefault(c => c.Id == customerId);
            var billed = Database.Table<ActivitySlipTransaction>().SelectMany(t => t.TransactionLines).ToList();
            var summaries = Database.Table<ActivitySlip>()
                .Where(s => s.CardId == customerId && activities.ContainsKey(s.ActivityId)
                            && (allEmployees || s.ProviderCardId == cardId) && (allJobs || s.JobId == jobId))
                .OrderBy(s => s.Date).ThenBy(s => s.Id)
                .Select(s =>
                {
                    var activity = activities[s.ActivityId];
                    var lines = billed.Where(l => l.ActivitySlipId == s.Id).ToList();
                    return new ActivitySlipCustomerSummary
                    {
                        Id = s.Id,
                        CustomerId = customerId,
                        CustomerName = customer == null ? null : ((ICardSummary)customer).CardName,
                        Units = s.UnitCount,
                        Amount = Math.Round(s.UnitCount * s.Rate, 2),
                        ActivityUnitType = activity.UnitType,
                        ActivityId = s.ActivityId,
                        JobId = s.JobId,
                        Date = s.Date,
                        Notes = s.Notes,
                        Rate = s.Rate,
                        TaxCode = taxCodes.FirstOrDefault(t => t.Id == activity.SoldTaxCodeId),
                        Actual = Math.Round(s.UnitCount * s.Rate, 2),
                        ActualinUnits = s.UnitCount,
                        AdjustmentAmount = s.AdjustmentAmount,
                        AdjustmentUnits = s.AdjustmentCount,
                        Billed = lines.Sum(l => l.Amount),
                        BilledinUnits = lines.Sum(l => l.Units)
                    };
                })
                .ToList();
            var toBill = summaries.Where(s => s.Actual + s.AdjustmentAmount - s.Billed != 0).ToList<IActivitySlipSummary>();
            Container = new TimeBillingInvoiceContainer
            {
                WorkInProgressActivitySlips = toBill,
                CompletedActivitySlips = toBill
            };
            return Container;
        }

        /// <summary>
        /// Bills the slips to invoice (by job when asked) as one transaction, which refuses a slip
        /// billed for more units than it has, then adds each slip's adjustment to it.
        /// </summary>
        protected override object SaveContainer(TimeBillingInvoiceContainer container)
        {
            var toInvoice = (container.ActivitySlipsToInvoice ?? new List<TimeBillingInvoiceActivitySlipsContainer>()).Where(s => s.BillInDollar != 0 || s.TemporaryUnit != 0).ToList();
            if (container.CheckJob)
            {
                toInvoice = toInvoice.OrderBy(s => s.ActivitySlip.JobId).ToList();
            }
            if (toInvoice.Any())
            {
                var service = CreateService<IActivitySlipTransactionService>();
                var transaction = service.GetNewItem();
                transaction.CustomerId = toInvoice[0].ActivitySlip.CustomerId;
                transaction.ActivitySlipTransactionDate = DateTime.Today;
                foreach (var slip in toInvoice)
                {
                    transaction.Lines.Add(service.GetNewLine(slip.ActivitySlip.Id, slip.BillInDollar, slip.TemporaryUnit));
                }
                ReturnActivitySlipTransaction = service.InsertItem(transaction);
            }
            var slips = Database.Table<ActivitySlip>();
            foreach (var adjusted in container.ActivitySlipsToSave ?? new List<TimeBillingInvoiceActivitySlipsContainer>())
            {
                var slip = slips.FirstOrDefault(s => s.Id == adjusted.ActivitySlip.Id);
                if (slip != null)
                {
                    slip.AdjustmentAmount += adjusted.CalculatedAdjustmentAmount;
                    slip.AdjustmentCount += adjusted.CalculatedAdjustmentCount;
                }
            }
            Database.Save();
            return ReturnActivitySlipTransaction;
        }
    }
}
