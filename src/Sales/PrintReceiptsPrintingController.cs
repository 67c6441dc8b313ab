/*
 * Drives the print side of a receipt-printing screen: it loads receipt summaries using the print
 * filter stored in the session together with the email tab's stored filter, and lets the user
 * check rows. The checked, saveable rows are then handed to a container marked for printing.
 * Checked rows survive a data reset: OnResetData saves their ids and OnAfterDataListLoaded
 * rechecks them, then clears the saved ids. Filter changes are written back to the session under
 * the print key, which InitializeFilter reads.
 */
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.RF.API.FormTemplates;
using VALNEVIK.Huxley.RF.Framework;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Banking;
using VALNEVIK.Huxley.UI.Controllers.Compliance;
using VALNEVIK.Huxley.UI.Controllers.Setup.Preferences;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.Compliance;
using VALNEVIK.Huxley.UI.Model.Facades.Reporting;
using VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases;
using System.Collections.Generic;
using System.Linq;

namespace VALNEVIK.Huxley.UI.Controllers.Sales
{
    public class PrintReceiptsPrintingController : PrintReceiptsControllerBase<IPresentationPrintEmailService, IPrintReceiptsSummary, UIPrintReceiptsSummary>, ICompanyDefaultFormController, ICheckedItemController
    {


        /// <summary>
        /// Ids of rows that were checked before a reset; null when there is nothing to restore.
        /// </summary>
        private List<int> _oldCheckedItemsId;

        public PrintReceiptsPrintingController()
        {
        }

        public bool IsDuplicateReceiptNumber()
        {
            // True when an unchecked row already carries the filter's starting receipt number,
            // compared as text.
            return DataList.Where(x => !x.Checked && x.ReceiptNumber == PrintReceiptsFilter.StartingReceiptNumber.ToString()).Any();
        }

        protected override void OnResetData(bool repopulateOnly)
        {
            if (IsDataListLoaded)
            {
                // Ids are saved only when a list is loaded; otherwise any earlier saved ids are
                // left as they are.
                _oldCheckedItemsId = DataList.Where(x => x.Checked).Select(x => x.Id).ToList();
            }
            base.OnResetData(repopulateOnly);
        }

        protected override void OnAfterDataListLoaded(Model.Facades.Base.UIModelList<UIPrintReceiptsSummary, IPrintReceiptsSummary> list)
        {

            base.OnAfterDataListLoaded(list);

            if (_oldCheckedItemsId != null)
            {
                // Rows whose ids were saved are checked again, and saved ids missing from the new
                // list are ignored: with saved ids {3, 7} and new ids {3, 5}, only row 3 ends up
                // checked.
                foreach (var oldItemsId in list.Where(x => _oldCheckedItemsId.Contains(x.Id)))
                {
                    oldItemsId.Checked = true;
                }
                // Cleared so that a later load not preceded by a reset does not recheck rows.
                _oldCheckedItemsId = null;
            }
        }

        protected override IEnumerable<IPrintReceiptsSummary> GetDataObjectList()
        {
            // Both this tab's filter and the other tab's filter are passed as DTOs; a null
            // container gives a null list.
            var container = Context.GetPrintReceiptContainer(PrintReceiptsFilter.ConvertToDTO(), GetAnotherTabFilter().ConvertToDTO());
            if (container == null)
            {
                return null;
            }

            return container.PrintSummaryList;
        }

        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            // Outside a print-receipt context the base step is skipped as well, so the container
            // gets nothing.
            if (!Context.IsPrintReceiptContext)
            {
                return;
            }
            base.SetContainerWithObjectsToProcess(container, results);

            var receiptContainer = container as IPrintReceiptContainer;

            if (receiptContainer == null)
            {
                return;
            }

            receiptContainer.CurrentDocumentAction = DocumentAction.Print;
            // A new list replaces whatever summaries the container already held.
            receiptContainer.PrintSummaryList = new List<IPrintReceiptsSummary>();

            // Only rows that are both checked and saveable are sent, and each row's local
            // validation results are added to the shared results list.
            foreach (var currentItem in DataList.Where(x => x.Checked && x.CanPerformSave))
            {
                receiptContainer.PrintSummaryList.Add(currentItem.BusinessObject);

                var validatableLocal = currentItem.BusinessObject as IUIValidatableLocal;

                if (validatableLocal != null)
                {
                    results.AddRange(validatableLocal.ValidationResultsLocal());
                }
            }
        }

        protected override void OnProcessContainerSuccess()
        {
            base.OnProcessContainerSuccess();
            foreach (var currentItem in DataList)
            {
                // After a successful run every row's dirty flag is reset, whether or not the row
                // was checked.
                currentItem.ResetIsDirty();
            }
        }

        public override UIPrintReceiptsFilter InitializeFilter()
        {
            var filter = new UIPrintReceiptsFilter();
            filter.IsPrinting = true;
            filter = SessionStore.GetUpdatedIUIObject(StoreKeys.ReceiptsPrintFilter, filter);

            var formTemplateDefs = RFFactory.GetFormsFactory()
                .GetFormTemplateDefinitions(FormCategories.CustomerTransactionsReceipt);

            var formname = LastUsedForm;
            // Uses the last-used form when its name matches, otherwise the first definition; with
            // no definitions the selection is null.
            var selectedDef =
                formTemplateDefs.FirstOrDefault(t => t.FormTemplateName == formname) ??
                formTemplateDefs.FirstOrDefault();

            var selectedFormDef = ConstructUIModel<FormTemplateDefinition, UIFormTemplateDefinition>(selectedDef);
            filter.SelectedFormforReceipt = selectedFormDef;

            return filter;
        }

        public override UIPrintReceiptsFilter GetAnotherTabFilter()
        {
            var anotherfilter = new UIPrintReceiptsFilter();
            var filter = SessionStore.GetUpdatedIUIObject(StoreKeys.ReceiptsEmailFilter, anotherfilter);
            return filter;
        }

        public override void UpdateFilter(UIPrintReceiptsFilter filter)
        {
            base.UpdateFilter(filter);
            // Saves the current print filter under the print key.
            Context.SessionStore.SetIUIObjectViaListOfProperties(PrintReceiptsFilter, StoreKeys.ReceiptsPrintFilter);
        }

        public override void SetFilterFromCache()
        {
            base.SetFilterFromCache();
            // IsPrinting is set again after the cache restore.
            PrintReceiptsFilter.IsPrinting = true;
        }
    }
}
