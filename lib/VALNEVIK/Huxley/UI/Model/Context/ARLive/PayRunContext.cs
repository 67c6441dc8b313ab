using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.DTO;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Entities;
using VALNEVIK.Huxley.Services.PayrollAU;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive;

namespace VALNEVIK.Huxley.UI.Model.Context.ARLive
{
    /// <summary>
    /// The pay run screens' session. The pay run in progress is kept in the company file (the
    /// payroll settings' active pay run), so each step of the pay run reads the same one (its payments step, the one just recorded): starting it
    /// works out each employee's pay of the period, recording it keeps a pay for each employee,
    /// posted to the accounts, and ends the pay run.
    /// </summary>
    public class PayRunContext : UIContext, IPayRunContext
    {
        private PayRunContainer _container;
        private IList<IEmployeePaymentTemplate> _templates;

        public PayRunContext(IUIContext session) : base(session)
        {
        }

        public bool IsStpRegistered => CreateService<ICompanyPropertyService>(false).GetProperty(KnownCompanyProperty.StpRegistered)?.Value ?? false;

        public bool HasActivePayRun => GetContainerObject().HasActivePayrun;

        /// <summary>The pays of the pay run recorded last, by payment method.</summary>
        public IEnumerable<ProcessPayrollResults> PayRunSummary
        {
            get
            {
                var payments = Database.FindAll<EmployeePaymentEvent>();
                var last = payments.OrderByDescending(p => p.Id).FirstOrDefault();
                return last == null
                    ? Enumerable.Empty<ProcessPayrollResults>()
                    : payments.Where(p => p.PayRunId == last.PayRunId).GroupBy(p => p.PaymentMethod)
                        .Select(g => new ProcessPayrollResults(g.Key, g.Count(), g.Sum(p => p.Amount)) { AccountId = g.First().AccountId }).ToList();
            }
        }

        public IPayRunContainer GetContainerObject()
        {
            if (_container == null)
            {
                var parameters = ARLiveDynamicType<IPayRunParameters>.NewInstance();
                parameters.Filter = ARLiveDynamicType<IPayRunFilter>.NewInstance();
                parameters.LeaveInAdvance = ARLiveDynamicType<IPayRunLeaveInAdvance>.NewInstance();
                parameters.PaymentDate = parameters.PayPeriodEnd = DateTime.Today;
                parameters.PayPeriodStart = DateTime.Today.AddDays(-6);
                InitiatePayRun(parameters);
            }
            return _container;
        }

        /// <summary>The pay run in progress when there is one (its parameters replace those given), else a new one of the parameters.</summary>
        public IPayRunContainer InitiatePayRun(IPayRunParameters parameters)
        {
            var active = ActivePayRun();
            var settings = Database.Table<PayrollSettings>().FirstOrDefault();
            if (active != null)
            {
                parameters.PaymentDate = active.PaymentDate;
                parameters.PayPeriodStart = active.PayPeriodStart;
                parameters.PayPeriodEnd = active.PayPeriodEnd;
                parameters.Filter.PaymentFrequency = active.PaymentFrequency;
                parameters.Filter.EmployeeId = active.EmployeeId;
                parameters.Filter.ProcessEmployeeOption = (int)(active.EmployeeId.HasValue ? ProcessEmployeeOption.Filtered : ProcessEmployeeOption.All);
                parameters.LeaveInAdvance.LeaveInAdvancePeriod = active.LeaveInAdvancePeriod;
                parameters.LeaveInAdvance.StandardPayPeriod = active.StandardPayPeriod;
            }
            parameters.TaxTableRevisionDate = Database.Table<TaxTableData>().FirstOrDefault()?.RevisionDate;
            _container = new PayRunContainer
            {
                PayRun = active ?? LastRecorded() ?? NewPayRun(parameters),
                PayRunParameters = parameters,
                HasActivePayrun = active != null && !active.IsSaved,
                EmployeePaymentTemplates = _templates ?? (_templates = (active?.Templates ?? new List<EmployeePaymentTemplate>()).Select(t => (IEmployeePaymentTemplate)Database.Copy(t)).ToList()),
                CheckedEmployeeIds = active?.CheckedEmployeeIds ?? new List<int>(),
                ReferenceDataContainer = ReferenceData(),
                NeedCheckSGAmountForUnderEighteenEmployee = (active?.Templates ?? new List<EmployeePaymentTemplate>()).Any(t => IsUnderEighteen(t.EmployeeId, active.PaymentDate)),
                PayrollSetupStatus = GetPayrollSetupStatus(),
                SavedPayRunDocumentParameters = active != null && active.IsSaved ? active : null,
                IsLaunchSuperRateChangeAssistant = settings != null && settings.SuperRateAssistantExecutionState == SuperRateAssistantState.NotRun
                    && Database.Table<SuperannuationExpensePayrollCategory>().Any(c => c.CalculationBasis == SuperannuationCalculationBasis.PercentageOfPayrollCategory && c.CalculationBasisPercentage < 12),
                PayrollTimesheetSummaries = new List<IPayrollTimesheetSummary>(),
            };
            return _container;
        }

        /// <summary>Each employee's unprocessed timesheet lines of the pay period, for the employees the pay run pays.</summary>
        public void LoadTimeSheets(IPayRunParameters parameters)
        {
            var employees = Employees(parameters).Select(d => d.EmployeeId).ToList();
            GetContainerObject().PayrollTimesheetSummaries = Database.Table<TimesheetEntry>()
                .Where(t => !t.IsProcessed && employees.Contains(t.EmployeeId) && t.Date.Date >= parameters.PayPeriodStart.Date && t.Date.Date <= parameters.PayPeriodEnd.Date)
                .GroupBy(t => t.EmployeeId)
                .Select(g => (IPayrollTimesheetSummary)new PayrollTimesheetSummary { EmployeeId = g.Key, StartDate = g.Min(t => t.Date), Lines = g.Cast<ITimesheetEntryCalculationProjection>().ToList() })
                .ToList();
        }

        /// <summary>
        /// Works out the pay of each employee the parameters pay, from the standard pay (hourly
        /// wages take the hours of the timesheet lines chosen), and keeps the pay run as the one in
        /// progress. There must be someone to pay; an employee without a tax file number is warned of.
        /// </summary>
        public PayRunStartResult StartPayRun(IPayRunParameters parameters, List<ITimesheetEntryCalculationProjection> timesheets)
        {
            var results = new List<IValidationResult>();
            var employees = Employees(parameters);
            if (!employees.Any())
            {
                results.Add(new ValidationResult(Severity.Error, nameof(IPayRunFilter.PaymentFrequency), "There are no employees to pay for this pay frequency."));
                return new PayRunStartResult { ValidationResults = results };
            }
            if (parameters.PayPeriodEnd.Date < parameters.PayPeriodStart.Date)
            {
                results.Add(new ValidationResult(Severity.Error, nameof(IPayRunParameters.PayPeriodEnd), "The pay period ends before it starts."));
                return new PayRunStartResult { ValidationResults = results };
            }
            var payRun = NewPayRun(parameters);
            foreach (var details in employees)
            {
                var card = Database.FindById<Card>(details.EmployeeId);
                if (string.IsNullOrWhiteSpace(details.TaxFileNumber))
                {
                    results.Add(new ValidationResult(Severity.Warning, nameof(details.TaxFileNumber), string.Format("{0} has no tax file number; tax is withheld at the top rate.", card?.Name)));
                }
                var withHours = Database.Copy(details);
                foreach (var group in (timesheets ?? new List<ITimesheetEntryCalculationProjection>()).Where(t => t.EmployeeId == details.EmployeeId).GroupBy(t => t.PayrollCategoryId))
                {
                    var line = withHours.StandardPay.FirstOrDefault(l => l.PayrollCategoryId == group.Key);
                    if (line != null)
                    {
                        line.Hours = group.Sum(t => t.Hours);
                    }
                }
                var lines = PayCalculator.Calculate(Database, withHours, payRun);
                // An employee paid by transfer into the bank accounts the card gives is paid into them in the card's split.
                var transfer = card?.PaymentMethod == PayMethod.DebitTransfer && card.PayAllocations.Any();
                payRun.Templates.Add(new EmployeePaymentTemplate
                {
                    EmployeeId = details.EmployeeId,
                    PaymentMethod = card?.PaymentMethod == PayMethod.Cash ? PaymentMethodEmployee.Cash : transfer ? PaymentMethodEmployee.ElectronicPayment : PaymentMethodEmployee.Cheque,
                    Lines = lines.Cast<IEmployeePaymentTemplateLineBase>().ToList(),
                    EmployeePaymentTemplateAllocations = (transfer ? card.PayAllocations : new Dictionary<int, IEmployeePayAllocation>()).ToDictionary(a => a.Key, a => (IEmployeePaymentTemplateAllocation)new EmployeePaymentTemplateAllocation
                    {
                        AllocationAmount = a.Value.AllocationAmount,
                        AllocationType = a.Value.AllocationType,
                        BankingDetails = new BankingDetails { BankNumber = a.Value.BankingDetails.BankNumber, AccountNumber = a.Value.BankingDetails.AccountNumber, AccountName = a.Value.BankingDetails.AccountName, ABAAccountNumber = a.Value.BankingDetails.ABAAccountNumber },
                    }),
                });
            }
            foreach (var entry in Database.Table<TimesheetEntry>().Where(t => timesheets != null && timesheets.Contains(t)))
            {
                entry.IsProcessed = true;
            }
            DeletePayRunDocument();
            payRun.Id = Database.NextId<PayRun>();
            Database.Table<PayRun>().Add(payRun);
            Database.Single<PayrollSettings>().ActivePayRunId = payRun.Id;
            Database.Save();
            InitiatePayRun(parameters);
            return new PayRunStartResult { ValidationResults = results };
        }

        /// <summary>
        /// Records a pay for each employee's pay given, paid from the payroll cheque account (a pay by transfer into the electronic
        /// clearing account, where one is linked, with its bank accounts and what each takes), and ends the pay run once a pay is
        /// recorded; nothing is recorded when a pay is refused.
        /// </summary>
        public IEnumerable<IValidationResult> ExecutePayRun(IEnumerable<IEmployeePaymentTemplate> templates, DateTime recordedAt, string memo, Guid payRunId, bool isNotAdjustment)
        {
            var payRun = ActivePayRun();
            var accountId = Linked(DefaultAccountSettingType.FlexibleAccountWithNameOption1) ?? Linked(DefaultAccountSettingType.Bank);
            var clearingId = Linked(DefaultAccountSettingType.Electronic) ?? accountId;
            if (payRun == null || accountId == null)
            {
                return new[] { new ValidationResult(Severity.Error, "AccountId", payRun == null ? "No pay run is in progress." : "No payroll cheque account is linked.") };
            }
            var service = new EmployeePaymentEventService(Database);
            var recorded = new List<int>();
            try
            {
                foreach (var template in templates)
                {
                    var payment = new EmployeePaymentEvent
                    {
                        EmployeeId = template.EmployeeId,
                        AccountId = (template.PaymentMethod == PaymentMethodEmployee.ElectronicPayment ? clearingId : accountId).Value,
                        PaymentDate = payRun.PaymentDate,
                        PayPeriodStart = payRun.PayPeriodStart,
                        PayPeriodEnd = payRun.PayPeriodEnd,
                        PayRunId = payRun.Uid,
                        PaymentMethod = template.PaymentMethod,
                        Memo = string.IsNullOrEmpty(memo) ? "Pay; " + Database.FindById<Card>(template.EmployeeId)?.Name : memo,
                        Lines = template.Lines.Cast<EmployeePayLine>().ToList(),
                        EmployeePaymentEventAllocations = Split(template.EmployeePaymentTemplateAllocations, PayCalculator.NetPay(template.Lines)),
                    };
                    recorded.Add(service.InsertItem(payment).Id);
                }
            }
            catch (HuxleyValidationException e)
            {
                recorded.ForEach(service.DeleteItem);
                return e.ValidationResults;
            }
            if (recorded.Count > 0)
            {
                DeletePayRunDocument();
            }
            return Enumerable.Empty<IValidationResult>();
        }

        /// <summary>The pay's bank accounts in order, each taking its amount, or its percentage of the net pay, of what is left; the last takes the rest.</summary>
        private static IDictionary<int, IEmployeePaymentEventAllocation> Split(IDictionary<int, IEmployeePaymentTemplateAllocation> allocations, decimal net)
        {
            var left = net;
            var split = new Dictionary<int, IEmployeePaymentEventAllocation>();
            foreach (var a in allocations.OrderBy(a => a.Key))
            {
                var share = a.Key == allocations.Keys.Max() ? left : Math.Min(left, RoundingUtility.Round(a.Value.AllocationType == AllocationType.Percentage ? net / 100 * a.Value.AllocationAmount : a.Value.AllocationAmount, 2));
                left -= Math.Max(share, 0);
                split.Add(a.Key, new EmployeePaymentEventAllocation { AllocationAmount = a.Value.AllocationAmount, AllocationType = a.Value.AllocationType, CalculatedAmount = share, BankingDetails = a.Value.BankingDetails });
            }
            return split;
        }

        /// <summary>Links the payroll categories to the employee's card: each gets a line on the employee's standard pay.</summary>
        public void AddPayrollCategories(int employeePayrollDetailId, int[] payrollCategoryIds)
        {
            var service = new EmployeePayrollDetailsService(Database);
            var employeeIds = new List<int> { Database.FindById<EmployeePayrollDetails>(employeePayrollDetailId).EmployeeId };
            foreach (var id in payrollCategoryIds)
            {
                service.UpdateEmployeesWithPayrollDetailLine(service.GetNewBasicPayrollCategoryRefVO(id, Database.FindById<PayrollCategory>(id).Type), new List<int>(), employeeIds);
            }
        }

        /// <summary>Reads the employees' pays of the pay run in progress afresh from the company file.</summary>
        public void RebuildEmployeePayrollTemplates()
        {
            var parameters = GetContainerObject().PayRunParameters;
            _templates = null;
            InitiatePayRun(parameters);
        }

        /// <summary>Keeps the pay run with the employees' pays as they stand, to be carried on with later, and which employees were ticked.</summary>
        public void SavePayRunDocument(int[] employeeIds)
        {
            var active = ActivePayRun();
            if (active == null)
            {
                return;
            }
            active.Templates = GetContainerObject().EmployeePaymentTemplates.Select(t => new EmployeePaymentTemplate { EmployeeId = t.EmployeeId, PaymentMethod = t.PaymentMethod, StatementText = t.StatementText, Address = t.Address, Lines = t.Lines.ToList(), EmployeePaymentTemplateAllocations = t.EmployeePaymentTemplateAllocations }).ToList();
            active.CheckedEmployeeIds = employeeIds.ToList();
            active.IsSaved = true;
            Database.Save();
        }

        /// <summary>A pay run is an adjustment when pays have been recorded on its payment date already.</summary>
        public bool CheckAdjustmentRequired()
        {
            var paymentDate = GetContainerObject().PayRun.PaymentDate.Date;
            return Database.FindAll<EmployeePaymentEvent>().Any(e => e.PaymentDate.Date == paymentDate);
        }

        /// <summary>The payroll reporting server's check of the pays before they are recorded.</summary>
        public IEnumerable<IPayrunValidationError> PayrunDataValidationForStp(IEnumerable<IEmployeePaymentTemplate> templates, IPayRunContainer container, DateTime dateOccurred, string authToken, Guid payRunId, bool isAdjustment)
        {
            return SingleTouchPayrollReportingServer.ValidatePayEvent(authToken, payRunId, templates.Select(t => t.EmployeeId).ToList());
        }

        public void DeletePayRunDocument()
        {
            var settings = Database.Table<PayrollSettings>().FirstOrDefault();
            var active = ActivePayRun();
            if (active != null)
            {
                Database.Table<PayRun>().Remove(active);
            }
            if (settings != null)
            {
                settings.ActivePayRunId = null;
            }
            Database.Save();
            _container = null;
            _templates = null;
        }

        public void LoadPayRunDocument()
        {
            var active = ActivePayRun();
            if (active != null)
            {
                active.IsSaved = false;
                Database.Save();
            }
            _container = null;
            _templates = null;
        }

        public void ResetSavedPayRunDocumentParameters()
        {
            GetContainerObject().SavedPayRunDocumentParameters = null;
        }

        public void ResetHasActivePayrun()
        {
            var parameters = GetContainerObject().PayRunParameters;
            DeletePayRunDocument();
            InitiatePayRun(parameters);
        }

        /// <summary>What stops the pay run's pays being reported: the single touch payroll readiness check.</summary>
        public IEnumerable<IValidationResult> ValidatePayrunForStp(ISingleTouchPayrollReadinessCheckFilter filter)
        {
            return new SingleTouchPayrollContext(this).DoReadinessCheck();
        }

        public SendPayEventsResult SendAllPayEvents(string authToken)
        {
            SingleTouchPayrollReportingServer.Lodge(authToken, Database.Id, Database.FindAll<IEmployeePaymentEvent>().ToList());
            return new SendPayEventsResult { IsSuccess = true };
        }

        private PayRunReferenceDataContainer ReferenceData()
        {
            return new PayRunReferenceDataContainer
            {
                PayrollSettings = Database.Table<PayrollSettings>().FirstOrDefault() ?? new PayrollSettings(),
                EmployeePayrollCategoryRegisters = Database.Table<EmployeePayrollCategoryRegisters>().ToList(),
                EmployeePayrollDetails = Database.Table<EmployeePayrollDetails>().ToDictionary(d => d.Id, d => (IEmployeePayrollDetailProjection)d),
                PayrollCategories = Database.FindAll<PayrollCategory>().ToDictionary(c => c.Id, c => (IPayrollCategoryProjection)c),
                StpPhaseStatus = IsStpPhase2,
                Licence = CompanyLicence,
                EmployeePayrollDetailsEntitlementAccrual = LeaveBalances().Select((b, i) => new { b, i }).ToDictionary(x => x.i, x => x.b),
                LinkedPayrollCategoryMap = Database.Table<EntitlementPayrollCategory>().SelectMany(e => e.LinkedWagesCategoryIds.Select(w => (ILinkedPayrollCategoryMapProjection)new LinkedPayrollCategoryMapProjection { ParentPayrollCategoryId = e.Id, LinkedHourlyWagesPayrollCategoryId = w }))
                    .Select((m, i) => new { m, i }).ToDictionary(x => x.i, x => x.m),
            };
        }

        /// <summary>
        /// Each employee's leave of each category accrued this payroll year: the hours carried
        /// over, and the hours accrued by recorded pays less the hours taken as the wages the
        /// leave is taken as.
        /// </summary>
        private IEnumerable<IEmployeePayrollDetailsEntitlementAccrualProjection> LeaveBalances()
        {
            var year = DateUtility.GetPayrollYear(GetContainerPaymentDate());
            var leave = Database.Table<EntitlementPayrollCategory>().ToList();
            foreach (var details in Database.Table<EmployeePayrollDetails>())
            {
                var pays = Database.Table<EmployeePaymentEvent>().Where(p => p.EmployeeId == details.EmployeeId && DateUtility.GetPayrollYear(p.PaymentDate) == year).SelectMany(p => p.Lines).ToList();
                foreach (var category in leave.Where(c => details.PayrollCategoryIds.Contains(c.Id) || details.EntitlementAccruals.Any(a => a.PayrollCategoryId == c.Id)))
                {
                    yield return new EmployeePayrollDetailsEntitlementAccrualProjection
                    {
                        EmployeePayrollDetailsId = details.Id,
                        EntitlementPayrollCategoryId = category.Id,
                        PayrollYear = year,
                        CarryOver = details.EntitlementAccruals.Where(a => a.PayrollCategoryId == category.Id && a.PayrollYear == year).Sum(a => a.CarriedOverHours),
                        AsOfBalance = pays.Where(l => l.PayrollCategoryId == category.Id).Sum(l => l.Hours) - pays.Where(l => TakenFrom(l, category)).Sum(l => l.Hours),
                    };
                }
            }
        }

        /// <summary>Leave paid by a line is taken from the entitlement the line names, else from each entitlement linked to its wages category.</summary>
        private static bool TakenFrom(EmployeePayLine line, EntitlementPayrollCategory category)
        {
            var chosen = (line as EmployeePayHourlyWagesLine)?.EntitlementPayrollCategoryId ?? 0;
            return chosen != 0 ? chosen == category.Id : category.LinkedWagesCategoryIds.Contains(line.PayrollCategoryId);
        }

        private DateTime GetContainerPaymentDate()
        {
            return ActivePayRun()?.PaymentDate ?? DateTime.Today;
        }

        private bool IsUnderEighteen(int employeeId, DateTime paymentDate)
        {
            var born = Database.FindById<Card>(employeeId)?.DateOfBirth;
            return born.HasValue && born.Value.AddYears(18) > paymentDate;
        }

        private PayRun ActivePayRun()
        {
            var id = Database.Table<PayrollSettings>().FirstOrDefault()?.ActivePayRunId;
            return id == null ? null : Database.Table<PayRun>().FirstOrDefault(p => p.Id == id);
        }

        /// <summary>With no pay run in progress, the pay run whose pays were recorded last (whose payments its last step makes), read from its pays.</summary>
        private PayRun LastRecorded()
        {
            var last = Database.FindAll<EmployeePaymentEvent>().OrderByDescending(p => p.Id).FirstOrDefault();
            return last == null ? null : new PayRun { Uid = last.PayRunId, PaymentDate = last.PaymentDate, PayPeriodStart = last.PayPeriodStart, PayPeriodEnd = last.PayPeriodEnd };
        }

        private static PayRun NewPayRun(IPayRunParameters parameters)
        {
            return new PayRun
            {
                Uid = Guid.NewGuid(),
                PaymentDate = parameters.PaymentDate,
                PayPeriodStart = parameters.PayPeriodStart,
                PayPeriodEnd = parameters.PayPeriodEnd,
                PaymentFrequency = parameters.Filter.PaymentFrequency,
                EmployeeId = parameters.Filter.ProcessEmployeeOption == (int)ProcessEmployeeOption.Filtered ? parameters.Filter.EmployeeId : null,
                LeaveInAdvancePeriod = parameters.LeaveInAdvance?.LeaveInAdvancePeriod ?? 0,
                StandardPayPeriod = parameters.LeaveInAdvance?.StandardPayPeriod ?? 0,
            };
        }

        /// <summary>The payroll details of the employees paid: the one chosen, or every employee paid at the frequency who has not been terminated.</summary>
        private List<EmployeePayrollDetails> Employees(IPayRunParameters parameters)
        {
            var filtered = parameters.Filter.ProcessEmployeeOption == (int)ProcessEmployeeOption.Filtered;
            return Database.Table<EmployeePayrollDetails>()
                .Where(d => filtered ? d.EmployeeId == parameters.Filter.EmployeeId : (int)d.PayFrequency == (int)parameters.Filter.PaymentFrequency && d.TerminationDetailsId == null)
                .Where(d => InAdvancedFilters(parameters.Filter, d, Database.FindById<Card>(d.EmployeeId)))
                .ToList();
        }

        /// <summary>The employee has a card, and the basis, status and custom list values the filter chooses, when it chooses them.</summary>
        private static bool InAdvancedFilters(IPayRunFilter filter, EmployeePayrollDetails details, Card card)
        {
            return card != null
                && (filter.EmploymentBasis == PayrollEmploymentType.All || filter.EmploymentBasis.ToString() == details.StpEmploymentBasis.ToString())
                && (filter.EmploymentStatus == PayrollEmploymentStatus.All || filter.EmploymentStatus.ToString() == details.EmploymentStatus.ToString())
                && (filter.CustomList1ValueId == null || filter.CustomList1ValueId == card.CustomList1Id)
                && (filter.CustomList2ValueId == null || filter.CustomList2ValueId == card.CustomList2Id)
                && (filter.CustomList3ValueId == null || filter.CustomList3ValueId == card.CustomList3Id);
        }

        protected int? Linked(DefaultAccountSettingType type)
        {
            return Database.Table<DefaultAccount>().FirstOrDefault(d => d.SettingType == type)?.AccountId;
        }
    }
}
