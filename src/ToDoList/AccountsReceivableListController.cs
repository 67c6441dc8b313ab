using VALNEVIK.Huxley.MsOffice.Integration;
using VALNEVIK.Huxley.MsOffice.Integration.MailMerge;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.FacadeModel;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.ToDoList;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNEVIK.Huxley.UI.Controllers.ToDoList
{
    public class AccountsReceivableListController : BaseControllerBusinessObject<IPresentationService, IOpenSaleList, UIOpenSaleItem>
    {
        public AccountsReceivableListController()
        {
            LoadDataOnBackgroundWorker = true;
            // Runs after each data load so that states saved by OnResetData are put back onto the
            // rows of the new load.
            OnDataListLoadCompleted += AccountsReceivableListController_OnDataListLoadCompleted;
            TransactionCheckStates = new Dictionary<int, bool>();
        }

        void AccountsReceivableListController_OnDataListLoadCompleted(object sender, EventArgs e)
        {
            // With IsResetData set, no saved state is applied, so the reloaded rows keep the
            // Checked value they were loaded with.
            if (!IsResetData)
            {
                RestoreCheckStates();
            }
        }

        protected override IEnumerable<IOpenSaleList> GetDataObjectList()
        {
            return (Context as ToDoListContext).GetContainerObject().OpenSales;
        }

        protected override void OnResetData(bool repopulateOnly)
        {
            if (!IsResetData)
            {
                // Cleared first so states from an earlier reset can't carry over; SaveCheckStates
                // uses Dictionary.Add, which throws ArgumentException on an Id already present.
                TransactionCheckStates.Clear();
                SaveCheckStates();
            }
            // Saving runs before the base reset so it reads the check marks as they stand before
            // the reset.
            base.OnResetData(repopulateOnly);
        }

        /// <summary>
        /// Maps a row Id to its check state; only checked rows are ever saved, so every stored
        /// value is true.
        /// </summary>
        public Dictionary<int, bool> TransactionCheckStates { get; set; }
        public bool IsResetData { get; set; }

        public void SaveCheckStates()
        {
            foreach (UIOpenSaleItem transaction in CheckedTransactions)
            {
                // Two checked rows sharing one Id would make Add throw ArgumentException.
                TransactionCheckStates.Add(transaction.Id, transaction.Checked);
            }
        }

        public void RestoreCheckStates()
        {
            if (TransactionCheckStates.Count == 0)
            {
                return;
            }
            foreach (KeyValuePair<int, bool> transaction in TransactionCheckStates)
            {
                int transactionKey = transaction.Key;
                // Saved Ids with no matching row in the new list are skipped. Each lookup scans
                // DataList, so restoring n states over m rows costs up to n×m comparisons.
                UIOpenSaleItem facadeEntity = DataList.FirstOrDefault(x => x.Id == transactionKey);
                if (facadeEntity != null)
                {
                    facadeEntity.Checked = transaction.Value;
                }
            }
        }

        public IEnumerable<UIOpenSaleItem> CheckedTransactions
        {
            // Deferred query: it is re-evaluated against the current DataList on each enumeration,
            // so CheckedTransactionCount counts the check marks as they are at that moment.
            get { return DataList.Where(x => x.Checked); }
        }

        public int CheckedTransactionCount
        {
            get { return CheckedTransactions.Count(); }
        }

        public void ExportSelectedRecords(string fileName, string selectedFormat)
        {
            IEnumerable<UIOpenSaleItem> selectedRecords = DataList.Where(s => s.Checked);
            // Format names match case-insensitively, and any unrecognised name falls back to
            // comma-separated. For example "tab" becomes TabDelimited, while "xml" stays
            // CommaSeperated.
            DataExportType exportType = DataExportType.CommaSeperated;
            if (selectedFormat.ToUpperInvariant().Equals("TAB"))
            {
                exportType = DataExportType.TabDelimited;
            }
            else if (selectedFormat.ToUpperInvariant().Equals("HTML"))
            {
                exportType = DataExportType.HTML;
            }
            else if (selectedFormat.ToUpperInvariant().Equals("FIXED"))
            {
                exportType = DataExportType.FixedWidth;
            }
            // Rows are exported as card merge summaries rather than as sale rows, so the file
            // holds one record per summary the service returns.
            var cReportHelper = OfficeAutomationFactory.CreateDataExtractor(exportType, GetMergeListAsUIObject(selectedRecords).Cast<IMailMergeData>());
            cReportHelper.ExportToDataFile(fileName);
        }

        public IEnumerable<string> GetMailMergeTemplateExcludeList()
        {
            return new List<string> { MailMergeSetting.Default.SuperchoiceFormTemplate };
        }

        public bool CreateMailMergeLetter(string selectedTemplateFile, IEnumerable<UIOpenSaleItem> selectedRecords)
        {
            IMailMergeProvider mailMerge = OfficeAutomationFactory.CreateMailMergeProvider();
            // Returns false instead of throwing when no provider or no job settings are available,
            // so callers read false as "letter not created".
            if (mailMerge == null)
            {
                return false;
            }

            IMailMergeJobSetting settings = mailMerge.GetMailMergeJobSetting();
            if (settings == null)
            {
                return false;
            }
            // The merge goes to a new document that is shown to the user and is not saved.
            settings.DestinationDocType = MailMergeDocType.Document;
            settings.DestinationTargetType = MailMergeDestinationTarget.New;
            settings.TemplateName = selectedTemplateFile;
            settings.ShowMergeDocument = true;
            settings.SaveMergeDocument = false;
            return mailMerge.PerformMailMerge(GetMergeListAsUIObject(selectedRecords).Cast<IMailMergeData>(), settings);
        }

        private IEnumerable<UICreatePersonalisedLettersMergeSummary> GetMergeListAsUIObject(IEnumerable<UIOpenSaleItem> selectedRecords)
        {
            // One card Id per selected sale. A card selected on several sales appears once per
            // sale, and the list goes to the service unchanged.
            IEnumerable<int> cardIds = selectedRecords.Select(summary => summary.CardId);
            IEnumerable<IPersonalisedLettersCardMergeSummary> mergeList = MailService.GetPersonalisedLettersCardMergeSummary(cardIds.ToArray());

            // Wraps each service summary in its UI object so the export and mail-merge paths can
            // cast the results to IMailMergeData.
            return ConstructUIModelList<IPersonalisedLettersCardMergeSummary, UIObjectList<UICreatePersonalisedLettersMergeSummary, IPersonalisedLettersCardMergeSummary>, UICreatePersonalisedLettersMergeSummary>(mergeList);
        }

        private IPresentationCardFileService _mailService;
        private IPresentationCardFileService MailService
        {
            get
            {
                // Created on first access and then reused for the controller's lifetime.
                if (_mailService == null)
                {
                    _mailService = Context.CreateService<IPresentationCardFileService>();
                }
                return _mailService;
            }
        }
    }
}
