/*
 * Wrapper for one employee's pay in a pay run. On first read it builds typed line wrappers from
 * the pay's lines, gives each the shared context and pay run reference data, and forwards their UI
 * property changes. SetReferenceDataContainer supplies the reference data and also discards the
 * built lines and the cached linked categories, so both are rebuilt against it. The employee card
 * and the paying account are looked up through the context on every read, and both are null
 * without a context.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive
{
    /// <summary>One employee's pay in the pay run, as the pay employee screen edits it.</summary>
    public class UIEmployeePaymentTemplate : UIObject<IEmployeePaymentTemplate>
    {
        private IPayRunReferenceDataContainer _referenceData;
        /// <summary>
        /// Built on the first read of PaymentTemplateLines; setting it to null forces a rebuild.
        /// </summary>
        private UIEmployeePaymentTemplateLineBaseList _lines;
        private List<int> _linkedToEntitlementLines;

        public UIEmployeePaymentTemplate()
        {
        }

        public UIEmployeePaymentTemplate(IEmployeePaymentTemplate template) : base(template)
        {
        }

        /// <summary>
        /// This is the employee's id, not an id of the pay itself.
        /// </summary>
        public int Id => BusinessObject.EmployeeId;

        public UICard Employee
        {
            get
            {
                ICard card;
                // Null without a context, or when the employee is not among the context's
                // reference objects. The lookup and the BuildUIObject call repeat on every read.
                return Context != null && Context.TryGetReferenceObject(BusinessObject.EmployeeId, out card) ? BuildUIObject<ICard, UICard>(card) : null;
            }
        }

        /// <summary>The account the pay is paid from: the payroll cheque account (else the bank account) linked.</summary>
        public IAccount Account
        {
            get
            {
                // Takes the first FlexibleAccountWithNameOption1 default that has an account id,
                // else the first Bank default's id, which may itself be null.
                var id = Context?.DefaultAccounts.FirstOrDefault(d => d.SettingType == DefaultAccountSettingType.FlexibleAccountWithNameOption1 && d.AccountId.HasValue)?.AccountId
                    ?? Context?.DefaultAccounts.FirstOrDefault(d => d.SettingType == DefaultAccountSettingType.Bank)?.AccountId;
                IAccount account;
                // With no context the id is already null, so the short-circuit never dereferences
                // the null Context.
                return id.HasValue && Context.TryGetReferenceObject(id.Value, out account) ? account : null;
            }
        }

        public PaymentMethodEmployee PaymentMethod
        {
            get { return BusinessObject.PaymentMethod; }
            set { BusinessObject.PaymentMethod = value; OnPropertyChanged(nameof(PaymentMethod)); }
        }

        public string StatementText
        {
            get { return BusinessObject.StatementText; }
            set { BusinessObject.StatementText = value; OnPropertyChanged(nameof(StatementText)); }
        }

        public string Address
        {
            get { return BusinessObject.Address; }
            set { BusinessObject.Address = value; OnPropertyChanged(nameof(Address)); }
        }

        /// <summary>
        /// Each built line keeps the container it was handed, so the lines are rebuilt whenever the
        /// container changes.
        /// </summary>
        public void SetReferenceDataContainer(IPayRunReferenceDataContainer referenceData)
        {
            _referenceData = referenceData;
            ResetPaymentTemplateLines();
        }

        public UIEmployeePaymentTemplateLineBaseList PaymentTemplateLines => _lines ?? (_lines = BuildLines());

        /// <summary>The lines shown again from the pay's lines, each kept as a record of the company file.</summary>
        public void ResetPaymentTemplateLines()
        {
            EmployeePayLine.Records(BusinessObject);
            _lines = null;
            // The linked list is also computed from the reference data, so it is cleared along
            // with the lines.
            ResetLinkedPayrollCategoriesToEntitlementLines();
            // Bound views re-read the property, and that read builds the lines anew.
            OnPropertyChanged(nameof(PaymentTemplateLines));
        }

        /// <summary>The hourly wages categories linked to the leave the pay accrues.</summary>
        public List<int> LinkedPayrollCategoriesToEntitlementLines => _linkedToEntitlementLines ?? (_linkedToEntitlementLines = LinkedToEntitlementLines());

        public void ResetLinkedPayrollCategoriesToEntitlementLines()
        {
            _linkedToEntitlementLines = null;
        }

        /// <summary>
        /// Collects the entitlement category ids of the pay's entitlement lines. It then returns
        /// the linked hourly wages id of every map entry whose parent is one of those ids. For
        /// example, entitlement lines for categories 7 and 9 with map entries 7→12, 8→13 and 9→14
        /// give [12, 14].
        /// </summary>
        private List<int> LinkedToEntitlementLines()
        {
            var entitlements = BusinessObject.Lines.OfType<IEmployeePaymentTemplateEntitlementLine>().Select(l => l.EntitlementPayrollCategoryId).ToList();
            // Without reference data the result is an empty list, not null.
            return _referenceData == null
                ? new List<int>()
                : _referenceData.LinkedPayrollCategoryMap.Values.Where(m => entitlements.Contains(m.ParentPayrollCategoryId)).Select(m => m.LinkedHourlyWagesPayrollCategoryId).ToList();
        }

        private UIEmployeePaymentTemplateLineBaseList BuildLines()
        {
            var lines = new UIEmployeePaymentTemplateLineBaseList();
            foreach (var line in BusinessObject.Lines)
            {
                var uiLine = NewLine(line);
                uiLine.SetContext(Context);
                uiLine.ReferenceData = _referenceData;
                // A change raised on a line is then seen as a change on this template.
                uiLine.UIPropertyChanged += ForwardUIPropertyChanged;
                lines.Add(uiLine);
            }
            return lines;
        }

        private static UIEmployeePaymentTemplateLineBase NewLine(IEmployeePaymentTemplateLineBase line)
        {
            // The interface test runs before the Type switch, so an hourly wages line gets its own
            // wrapper whatever its category type. Any type not listed falls to the
            // financial-and-hourly wrapper.
            if (line is IEmployeePaymentTemplateHourlyWagesLine)
            {
                return new UIEmployeePaymentTemplateHourlyWagesLine(line);
            }
            switch (line.Type)
            {
                case PayrollCategoryType.Entitlements: return new UIEmployeePaymentTemplateEntitlementLine(line);
                case PayrollCategoryType.Deduction: return new UIEmployeePaymentTemplateDeductionLine(line);
                case PayrollCategoryType.Tax: return new UIEmployeePaymentTemplateTaxLine(line);
                case PayrollCategoryType.SuperannuationDeductionBeforeTax: return new UIEmployeePaymentTemplateSuperannuationDeductionBeforeTaxLine(line);
                case PayrollCategoryType.SuperannuationDeductionAfterTax: return new UIEmployeePaymentTemplateSuperannuationDeductionAfterTaxLine(line);
                case PayrollCategoryType.Superannuation: return new UIEmployeePaymentTemplateSuperannuationExpenseLineGenerated(line);
                case PayrollCategoryType.Expense: return new UIEmployeePaymentTemplateExpenseLineGenerated(line);
                default: return new UIEmployeePaymentTemplateFinancialAndHourlyLine(line);
            }
        }
    }
}
