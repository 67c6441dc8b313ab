/*
 * Controller for the advanced filter screen used when printing superannuation choice forms. The
 * filter object is taken from parameter slot 0 the first time PrintSuperChoiceFilter is read. That
 * first read also subscribes so each property change validates that property. Saving validates the
 * whole filter first. The controller also builds custom-list labels and runs a mail merge of the
 * choice form template with one blank record, so the template opens with empty fields.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Payroll
{
    using Huxley.API.Container;
    using Huxley.API.Entities;
    using Huxley.API.Services.Entities;
    using ApplicationServices.Container.API;
    using Base;
    using MsOffice.Integration;
    using MsOffice.Integration.MailMerge;
    using Model.Context;
    using Model.Facades.Base;
    using Model.Facades.Common;
    using Model.Facades.Payroll;
    using Model.Interfaces;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Huxley.UI.API.Base;
    using Huxley.UI.Controllers.Utils.Controller;

    public class PrintSuperannuationChoiceAdvancedFiltersController : BaseControllerBusinessObject<IUIPrintSuperChoiceFilter, UIPrintSuperChoiceFilter>
    {
        /// <summary>
        /// Backing field filled lazily by the PrintSuperChoiceFilter getter; the setter stores a
        /// value without subscribing to its changes.
        /// </summary>
        private UIPrintSuperChoiceFilter _PrintSuperChoiceFilter;

        public new PrintSuperannuationChoiceContext Context
        {
            get
            {
                return (PrintSuperannuationChoiceContext) base.Context;
            }
        }

        public UIPrintSuperChoiceFilter PrintSuperChoiceFilter
        {
            get
            {
                if (_PrintSuperChoiceFilter == null)
                {
                    if (EntInfo.Parameters != null)
                    {
                        if (EntInfo.Parameters.Count() > 0)
                        {
                            _PrintSuperChoiceFilter = EntInfo.Parameters[0] as UIPrintSuperChoiceFilter;

                            if (_PrintSuperChoiceFilter != null)
                            {
                                // Subscribes only while the field is still null, so one filter
                                // taken from the parameters gets a single handler.
                                _PrintSuperChoiceFilter.UIPropertyChanged += _advicesFilter_UIPropertyChanged;
                            }
                        }
                    }
                }
                return _PrintSuperChoiceFilter;
            }
            set { _PrintSuperChoiceFilter = value; }
        }

        private void _advicesFilter_UIPropertyChanged(object sender, UIPropertyChangedEventArgs e)
        {
            // Validates only the property that changed.
            Validate(_PrintSuperChoiceFilter, e.PropertyName);
        }

        protected override IEnumerable<IUIValidationResult> SaveChangesPreValidateObjectsToSave(IEnumerable<IUIObject> uiObjects)
        {
            // Reads the field, not the property, so the filter must already have been loaded
            // through PrintSuperChoiceFilter before saving.
            Validate(_PrintSuperChoiceFilter);
            return _PrintSuperChoiceFilter.ValidationResults();
        }

        public string GetCustomText(int index)
        {
            IPrintSuperannuationChoiceFormContainer container = Context.GetContainerObject();
            if (container is null)
                return string.Empty;
            // Callers pass a 1-based index while ListIndex is 0-based; for example,
            // GetCustomText(1) looks up ListIndex 0 and returns that list's name followed by a
            // colon.
            index -= 1;

            // SingleOrDefault yields null when no list matches, and that case returns an empty
            // string.
            ICustomList customList = container.CustomList.SingleOrDefault(c => c.ListIndex == index);
            if (customList is null)
                return string.Empty;
            return customList.Name + ":";
        }

        private ICustomListService _customLServ;
        public ICustomListService CustomLServ
        {
            get
            {
                // Created on first use and then reused for the controller's lifetime.
                if (_customLServ == null)
                    _customLServ = Context.CreateService<ICustomListService>();
                return _customLServ;
            }
        }
        public void ExportMailMergeDocument()
        {
            IMailMergeProvider mailMergeProvider = OfficeAutomationFactory.CreateMailMergeProvider();

            var emptyMailMergeJobSetting = mailMergeProvider.GetMailMergeJobSetting();
            emptyMailMergeJobSetting.DestinationDocType = MailMergeDocType.FormLetters;
            emptyMailMergeJobSetting.DestinationTargetType = MailMergeDestinationTarget.NewDocument;
            emptyMailMergeJobSetting.TemplateName = GetTemplateFilePath();
            emptyMailMergeJobSetting.ShowMergeDocument = true;
            // The merged document is shown to the user but not saved.
            emptyMailMergeJobSetting.SaveMergeDocument = false;

            List<EmployeeSuperFundEmpty> emptyEmployeeSuperfunds = new List<EmployeeSuperFundEmpty>();
            // A single empty record produces one form letter whose merge fields are all blank.
            emptyEmployeeSuperfunds.Add(new EmployeeSuperFundEmpty());

            IEnumerable<IMailMergeData> transactionData = Enumerable.Cast<IMailMergeData>(emptyEmployeeSuperfunds);

            mailMergeProvider.PerformMailMerge(transactionData, emptyMailMergeJobSetting);
        }

        public string GetTemplateFilePath()
        {
            // Joins the mail merge template folder with the configured superchoice form template
            // file name.
            return Path.Combine(this.GetMailMergeTemplatePath(), MailMergeSetting.Default.SuperchoiceFormTemplate);
        }
    }

    /// <summary>
    /// Mail merge record with every field empty or zero. Each MailMergeFieldFormat attribute pairs
    /// a property with a merge field name and a number; TFN has no attribute.
    /// </summary>
    public class EmployeeSuperFundEmpty : IMailMergeData
    {
        private string _companyName;

        public int Id => 0;

        [MailMergeFieldFormat("Name", 50)]
        public string EmployeeName => string.Empty;

        [MailMergeFieldFormat("X", 15)]
        public string CardId => string.Empty;

        public string TFN => string.Empty;

        [MailMergeFieldFormat("Company", 40)]
        public string CompanyName
        {
            // A null name is replaced by an empty string and stored, so the getter never returns
            // null.
            get { return _companyName ?? (_companyName = string.Empty); }
            set { _companyName = value; }
        }

        [MailMergeFieldFormat("CID", 20)]
        public string ABN => string.Empty;

        public int SuperFundId => 0;

        [MailMergeFieldFormat("DefaultSuper", 50)]
        public string SuperFundName => string.Empty;

        [MailMergeFieldFormat("SuperFundNo", 20)]
        public string SuperFundNum => string.Empty;

        [MailMergeFieldFormat("SuperContactPhone", 20)]
        public string SuperFundContactPhone => string.Empty;

        [MailMergeFieldFormat("SuperFundWWW", 50)]
        public string SuperFundWWW => string.Empty;

        public bool Checked { get; set; }
    }
}
