/*
 * Lists employees' superannuation fund summaries using a filter restored from the session store.
 * Checked employees are tracked by Id in a list kept apart from the rows. The chosen summaries can
 * be exported to a Word mail merge built on the superchoice template. Before the merge, each row
 * is given the employer name and the default superannuation fund. That default fund is looked up
 * through payroll settings, except in the AUGeneral compliance region, where none is used.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.MsOffice.Integration;
using VALNEVIK.Huxley.MsOffice.Integration.MailMerge;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.NotificationService;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll;
using VALNEVIK.Huxley.UI.Controllers.Utils.Controller;
using VALNEVIK.Huxley.UI.Controllers.FacadeModel;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll
{
    public class PrintSuperannuationChoiceController : BaseControllerObjects<IPresentationPayrollService, IEmployeeSuperFundSummary, UIEmployeeSuperFundSummary>
    {
        /// <summary>
        /// Checked Ids are kept separately from the row objects. SetCheckState can then reapply the
        /// check state to rows loaded later.
        /// </summary>
        private List<int> CheckedItemsList = new List<int>();
        private UIPrintSuperChoiceFilter _printSuperChoiceFilter;

        protected override IEnumerable<IEmployeeSuperFundSummary> GetDataObjectList()
        {
            int? customListAValueId = null;
            int? customListBValueId = null;
            int? customListCValueId = null;

            if (PrintSuperChoiceFilter.CustomList1Value != null)
            {
                customListAValueId = PrintSuperChoiceFilter.CustomList1Value.Id;
            }
            if (PrintSuperChoiceFilter.CustomList2Value != null)
            {
                customListBValueId = PrintSuperChoiceFilter.CustomList2Value.Id;
            }
            if (PrintSuperChoiceFilter.CustomList3Value != null)
            {
                customListCValueId = PrintSuperChoiceFilter.CustomList3Value.Id;
            }

            // The custom-list values are passed as Ids or null. The inactive-employee flag decides
            // whether inactive employees are included.
            return ObjectService.GetEmployeeSuperFundSummary(PrintSuperChoiceFilter.CardId, customListAValueId, customListBValueId, customListCValueId, PrintSuperChoiceFilter.Identifiers, PrintSuperChoiceFilter.IncludeInactiveEmployees);
        }

        public string GetTemplateFilePath()
        {
            // The template file name comes from the mail-merge settings and is joined to the
            // mail-merge template folder.
            return Path.Combine(this.GetMailMergeTemplatePath(null), MailMergeSetting.Default.SuperchoiceFormTemplate);
        }

        public void ExportMailMergeDocument(string employerName, IEnumerable<UIEmployeeSuperFundSummary> employeeSuperFunds)
        {
            // Fetched once and shared by every row. In AUGeneral, or when no default is
            // configured, it is null.
            ISuperannuationFund superannuationFund = GetDefaultSuperannuationFund();

            // The rows passed in are changed in place, and those same objects are the data source
            // for the merge.
            foreach (var uiEmployeeSuperFundSummary in employeeSuperFunds)
            {
                uiEmployeeSuperFundSummary.CompanyName = employerName;
                uiEmployeeSuperFundSummary.DefaultSuperFund = superannuationFund;
            }

            var eqProvider = OfficeAutomationFactory.CreateMailMergeProvider();
            var setting = eqProvider.GetMailMergeJobSetting();
            // The merge produces a Word document targeted at a file. It is shown to the user and
            // not saved.
            setting.DestinationDocType = MailMergeDocType.Word;
            setting.DestinationTargetType = MailMergeDestinationTarget.File;
            setting.TemplateName = GetTemplateFilePath();
            setting.ShowMergeDocument = true;
            setting.SaveMergeDocument = false;

            eqProvider.PerformMailMerge(employeeSuperFunds, setting);
        }

        public UIPrintSuperChoiceFilter PrintSuperChoiceFilter
        {
            get
            {
                if (_printSuperChoiceFilter == null)
                {
                    _printSuperChoiceFilter = new UIPrintSuperChoiceFilter();
                    // The filter is restored under the same session key, PrintPaySlipsFilter, that
                    // the pay-slip controller uses for its filter.
                    _printSuperChoiceFilter = Context.SessionStore.GetUpdatedIUIObject(StoreKeys.PrintPaySlipsFilter, _printSuperChoiceFilter);
                    _printSuperChoiceFilter.UIPropertyChanged += Filter_PropertyChanged;
                }
                return _printSuperChoiceFilter;
            }
            set { _printSuperChoiceFilter = value; }
        }

        private void Filter_PropertyChanged(object sender, UIPropertyChangedEventArgs e)
        {
            // Any filter property change reloads the list.
            ResetData(true);
        }

        public void SetSelectedEmployee(int cardId)
        {
            // Preselects the given card in the filter and pre-checks it, so it appears checked
            // once the rows load.
            PrintSuperChoiceFilter.InitialCardId = cardId;
            CheckedItemsList.Add(cardId);
        }

        public void UpdateCheckState(UIEmployeeSuperFundSummary uiEmployeeSuperFundSummary)
        {
            // Brings the tracked list in line with the row's Checked flag. The Contains checks
            // keep the row's Id from being added twice.
            if (!uiEmployeeSuperFundSummary.Checked && CheckedItemsList.Contains(uiEmployeeSuperFundSummary.Id))
            {
                CheckedItemsList.Remove(uiEmployeeSuperFundSummary.Id);
            }

            if (uiEmployeeSuperFundSummary.Checked && !CheckedItemsList.Contains(uiEmployeeSuperFundSummary.Id))
            {
                CheckedItemsList.Add(uiEmployeeSuperFundSummary.Id);
            }
        }

        public void SetCheckState(UIEmployeeSuperFundSummary uiEmployeeSuperFundSummary)
        {
            // A row is checked only when its Id is in the tracked list.
            uiEmployeeSuperFundSummary.Checked = CheckedItemsList.Contains(uiEmployeeSuperFundSummary.Id);
        }

        protected ISuperannuationFund GetDefaultSuperannuationFund()
        {
            // In AUGeneral, no fund is looked up and no service is called.
            if (Context.ProductProfile.ComplianceRegion == Huxley.API.Configuration.ComplianceRegion.AUGeneral)
            {
                return null;
            }

            ISuperannuationFund superannuationFund = null;
            var defaultSuperannuationFundId = GetDefaultSuperannuationFundId();
            // An Id of 0 means no default fund is configured, so no lookup is made and null is
            // returned.
            if (defaultSuperannuationFundId != 0)
            {
                var superannuationFundService = Context.CreateService<ISuperannuationFundService>(false);
                superannuationFund = superannuationFundService.GetItemById(defaultSuperannuationFundId);
            }
            return superannuationFund;
        }

        protected int GetDefaultSuperannuationFundId()
        {
            if (Context.ProductProfile.ComplianceRegion == Huxley.API.Configuration.ComplianceRegion.AUGeneral)
            {
                return 0;
            }

            var service = Context.CreateService<IPayrollSettingsService>(false);
            var payrollSettings = service.GetPayrollSettings();
            // Both missing settings and a null DefaultSuperannuationFundId give 0.
            return payrollSettings != null ? payrollSettings.DefaultSuperannuationFundId.GetValueOrDefault() : 0;
        }
    }
}
