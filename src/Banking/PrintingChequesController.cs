/*
 * Drives the list of cheques waiting to be printed. A filter is built lazily from the context, the
 * default cheque account, the session store and an account passed as an entity parameter. Changes
 * to the filter revalidate it and reload the list, except for two print settings. Reloads remember
 * which rows were checked and check them again afterwards. The last used cheque form name is kept
 * through a company default form service and picks the form template. On saving, only checked rows
 * go to the printing container, with the record's and filter's validation results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.RF.API.FormTemplates;
using VALNEVIK.Huxley.RF.Framework;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Setup.Preferences;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Reporting;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Banking;
/// <summary>
/// Controller for the Printing cheque summary list
/// </summary>
public class PrintingChequesController : BaseControllerBusinessObject<IPresentationPrintEmailService, IPrintingChequeSummary, UIPrintingChequesSummary>, ICompanyDefaultFormController
{
    /// <summary>
    /// Created on the first read of PrintChequesFilter; the setter replaces it without subscribing
    /// the change handler.
    /// </summary>
    private UIPrintChequesFilter _printChequesFilter;
    /// <summary>
    /// Ids of the rows checked before a reset, held only until the next list load restores them.
    /// </summary>
    private List<int> _oldCheckedItemsId;
    private IUIDefaultAccount _initialDefaultAccount;
    /// <summary>
    /// Starts empty so GetDrillDownState answers false before the first load; each data fetch
    /// replaces it with the map it returns.
    /// </summary>
    private Dictionary<int, bool> _drillDownStateList = new Dictionary<int, bool>();

    /// <summary>
    /// Initiate a new controller 
    /// </summary>
    public PrintingChequesController()
    {
        // Load data when opening screen (ie. on background worker)
        LoadDataOnBackgroundWorker = true;
    }

    /// <summary>
    /// Hides the base Context behind the cheque printing context type, so the cast throws if the
    /// base context is of another type.
    /// </summary>
    public PrintingChequesContext Context => (PrintingChequesContext)base.Context;
    /// <summary>
    /// The Printing Cheque Filter
    /// </summary>
    public UIPrintChequesFilter PrintChequesFilter
    {
        get
        {
            if (_printChequesFilter == null)
            {
                // The build order matters: the context and default account are set first, then the
                // session store returns the object to keep. An account passed as an entity
                // parameter overrides whatever account that leaves.
                _printChequesFilter = new UIPrintChequesFilter();
                _printChequesFilter.SetContext(Context);
                _printChequesFilter.SetAccount(GetDefaultAccount());
                _printChequesFilter = SessionStore.GetUpdatedIUIObject(StoreKeys.ChequesFilter, _printChequesFilter);

                if (InitialDefaultAccount != null)
                {
                    _printChequesFilter.SetAccount(InitialDefaultAccount);
                }

                // The handler is attached to the object returned by the store, which is the one
                // the controller keeps.
                _printChequesFilter.UIPropertyChanged += Filter_PropertyChanged;
            }
            return _printChequesFilter;
        }
        set => _printChequesFilter = value;
    }

    public void SetFormTemplate()
    {
        // Cheques can only be printed to preprinted stationery which shouldn't be dependent on company templates
        try
        {
            // Suppressing change events stops the form selection below from reloading the list.
            // The finally block turns them back on, even after the early returns.
            PrintChequesFilter.SuppressUIPropertyChanged = true;
            var formName = LastUsedForm;
            // There is nothing to do when the selected form already has the stored last used name.
            if (PrintChequesFilter.SelectedFormforCheque != null && PrintChequesFilter.SelectedFormforCheque.FormTemplateName == formName)
            {
                return;
            }

            var formsDefinitions = RFFactory.GetFormsFactory()
                            .GetFormTemplateDefinitions(FormCategories.Cheques)
                            .ToList();

            if (!formsDefinitions.Any()) // Admin Only chances are we need a form defined 
            {
                return;
            }

            // Prefers the definition whose name equals the stored name exactly (case-sensitive);
            // with no match, the first definition is used.
            var uiFormTemplateDefinition = ConstructUIModel<FormTemplateDefinition, UIFormTemplateDefinition>(
                formsDefinitions.FirstOrDefault(f => string.Equals(f.FormTemplateName, formName)) ??
                formsDefinitions.FirstOrDefault());

            PrintChequesFilter.SelectedFormforCheque = uiFormTemplateDefinition;
        }
        finally
        {
            PrintChequesFilter.SuppressUIPropertyChanged = false;
        }
    }

    /// <summary>
    /// Set the settings in the BO Filter to that of the passed in Printing Cheque Filter.
    /// </summary>
    /// <param name="filter">Filter to copy settings from</param>
    public void UpdateFilter(UIPrintChequesFilter filter)
    {
        PrintChequesFilter.UpdateFilter(filter);
        // The last used form is stored before the comparison, when a form is selected after the
        // update.
        if (PrintChequesFilter.SelectedFormforCheque != null)
            LastUsedForm = PrintChequesFilter.SelectedFormforCheque.FormTemplateName;

        // Reference comparison: if the update left no form, or a different form object than the one passed in,
        // the selection is resolved again from the stored name.
        if (PrintChequesFilter.SelectedFormforCheque == null || PrintChequesFilter.SelectedFormforCheque != filter.SelectedFormforCheque)
        {
            SetFormTemplate();
        }
    }

    /// <summary>
    /// The checked items in the cheque list view
    /// </summary>
    public IEnumerable<UIPrintingChequesSummary> CheckedItems => DataList.Where(s => s.Checked);

    /// <summary>
    /// Filter center changed - reset list and data
    /// </summary>
    /// <param name="sender"> </param>
    /// <param name="e"> </param>
    private void Filter_PropertyChanged(object sender, UIPropertyChangedEventArgs e)
    {
        // Validation runs on every property change, including the two that return early.
        Validate(_printChequesFilter);
        // Changes to these two properties skip the reload, so the current list and its checked
        // rows stay as they are.
        if (e.PropertyName == "FirstChequeNumberInPrinter" || e.PropertyName == "PrintNCopiesOfEach")
        {
            return;
        }

        // Reloads the list for the new filter values.
        ResetData(true);
    }

    public IUIDefaultAccount GetDefaultAccount()
    {
        // Takes the first default account with the ChequeAccount1 setting, or null when the
        // context has none.
        var account = Context.DefaultAccounts.FirstOrDefault(x => x.SettingType == DefaultAccountSettingType.ChequeAccount1);
        if (account == null)
            return null;
        return account;
    }

    public bool ChangeableTransactions => CompanyPreferences != null && CompanyPreferences.ChangeableTransactions;

    protected override void OnResetData(bool repopulateOnly)
    {
        // For example, if rows 4 and 9 are checked before a filter change, both ids are kept.
        // After the reload, whichever of them is still listed is checked again.
        if (IsDataListLoaded)
        {
            _oldCheckedItemsId = DataList
                .Where(x => x.Checked)
                .Select(x => x.Id)
                .ToList();
        }

        base.OnResetData(repopulateOnly);
    }

    protected override void OnAfterDataListLoaded(UIModelList<UIPrintingChequesSummary, IPrintingChequeSummary> list)
    {
        base.OnAfterDataListLoaded(list);

        // Check the any previously checked items
        if (_oldCheckedItemsId != null)
        {
            foreach (var item in list)
            {
                if (_oldCheckedItemsId.Contains(item.Id))
                {
                    item.Checked = true;
                }
            }

            // Cleared so that a later load does not check rows again from an older selection.
            _oldCheckedItemsId = null;
        }
    }
    protected override IEnumerable<IPrintingChequeSummary> GetDataObjectList()
    {
        // A filter with no account gets the account passed in, or else the default cheque account,
        // before the fetch.
        if (PrintChequesFilter.Account == null)
        {
            PrintChequesFilter.SetAccount(InitialDefaultAccount ?? GetDefaultAccount()); //needed for foreign visits to show data in the current company. ARM-2294
        }

        // All filter values go to the context in one call, and a null container gives a null list.
        var printingChequesContainer = Context.GetPrintingChequeSummaries(PrintChequesFilter.AccountId, PrintChequesFilter.ChequeFromId,
            PrintChequesFilter.ChequeToId, PrintChequesFilter.ChequeType, PrintChequesFilter.FromDate,
            PrintChequesFilter.ToDate, PrintChequesFilter.SelectUnprintedOnly);

        if (printingChequesContainer == null)
            return null;

        // A form name stored earlier wins; the container's form name only fills an empty store.
        if (LastUsedForm == null)
        {
            LastUsedForm = printingChequesContainer.FormName;
        }

        // The drill-down flags, keyed by row id, are replaced on each fetch.
        _drillDownStateList = printingChequesContainer.DrillDownStateList;
        return printingChequesContainer.PrintingCheques;
    }

    protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
    {
        base.SetContainerWithObjectsToProcess(container, results);
        var cheqCont = container as IPrintingChequesContainer;
        if (cheqCont == null)
            return;

        // Only checked rows are sent, as their business objects.
        var checkedItemsBo = new List<IPrintingChequeSummary>();
        CheckedItems.ForEach(x => checkedItemsBo.Add(x.BusinessObject));
        cheqCont.PrintingCheques = checkedItemsBo;

        // The current DataRecord adds its local validation results when one is set; the filter's
        // results are always added.
        var validationResultsLocal = DataRecord;
        if (validationResultsLocal != null)
        {
            results.AddRange(validationResultsLocal.ValidationResultsLocal());
        }
        results.AddRange(PrintChequesFilter.ValidationResults());
    }

    public bool GetDrillDownState(UIPrintingChequesSummary summary)
    {
        // Returns false whenever transactions are not changeable. Otherwise it returns the row's
        // flag from the last fetch, or false for ids that fetch did not include.
        return Context.CompanyPreferences.ChangeableTransactions is false
            ? false
            : _drillDownStateList.ContainsKey(summary.Id) && _drillDownStateList[summary.Id];
    }

    public ChequeTypeFilter InitialChequeType
    {
        get
        {
            var chequeType = PrintChequesFilter.ChequeType;
            // In the entity parameters, index 0 may carry a cheque type, index 1 a date and index
            // 2 an account id. Anything missing or of another type falls back to the filter's own
            // value.
            if (EntInfo.Parameters != null && EntInfo.Parameters.Count() > 0)
            {
                if (EntInfo.Parameters[0] is ChequeTypeFilter)
                {
                    chequeType = (ChequeTypeFilter)EntInfo.Parameters[0];
                }
            }
            return chequeType;
        }
    }

    public DateTime? InitialSelectedFromDate
    {
        get
        {
            DateTime? fromDate = PrintChequesFilter.FromDate;
            if (EntInfo.Parameters != null && EntInfo.Parameters.Count() > 1)
            {
                if (EntInfo.Parameters[1] is DateTime)
                {
                    // The from date is cut to midnight, while InitialSelectedToDate uses the same
                    // parameter with its time kept.
                    fromDate = ((DateTime)EntInfo.Parameters[1]).Date;
                }
            }
            return fromDate;
        }
    }

    public DateTime? InitialSelectedToDate
    {
        get
        {
            DateTime? toDate = PrintChequesFilter.ToDate;
            if (EntInfo.Parameters != null && EntInfo.Parameters.Count() > 1)
            {
                if (EntInfo.Parameters[1] is DateTime)
                {
                    toDate = ((DateTime)EntInfo.Parameters[1]);
                }
            }
            return toDate;
        }
    }

    public IUIDefaultAccount InitialDefaultAccount
    {
        get
        {
            // Only a found account is cached; when none matches, the lookup runs again on the next
            // read.
            if (_initialDefaultAccount == null)
            {
                if (EntInfo.Parameters != null && EntInfo.Parameters.Count() > 2)
                {
                    // A boxed int matches int? here, so a plain int parameter is accepted too.
                    if (EntInfo.Parameters[2] is int?)
                    {
                        var accountId = (int?)EntInfo.Parameters[2];
                        _initialDefaultAccount = Context.DefaultAccounts.FirstOrDefault(x => x.AccountId == accountId);
                    }
                }
            }
            return _initialDefaultAccount;
        }
    }

    private string LastUsedForm
    {
        // The value is stored per company under the cheque form type, and reading passes null as
        // the form name argument.
        get => CompanyDefaultFormClientService.GetStoredLastUsedFormsValue(CompanyDefaultFormType.Cheque, null);
        set => CompanyDefaultFormClientService.SetStoredLastUsedFormsValue(CompanyDefaultFormType.Cheque, value);
    }

    public ICompanyDefaultFormClientService CompanyDefaultFormClientService
    {
        // Created on first use with the current context, unless a service was assigned through the
        // setter.
        get => _peferencesCustomFormClientService ?? (_peferencesCustomFormClientService = new CompanyDefaultFormClientService(Context));
        set => _peferencesCustomFormClientService = value;
    }
    private ICompanyDefaultFormClientService _peferencesCustomFormClientService;

    /// <summary>
    /// These forward to the same service that LastUsedForm uses, with the form type chosen by the
    /// caller.
    /// </summary>
    public string GetStoredLastUsedFormsValue(CompanyDefaultFormType formType, string formName) =>
        CompanyDefaultFormClientService.GetStoredLastUsedFormsValue(formType, formName);

    public void SetStoredLastUsedFormsValue(CompanyDefaultFormType formType, string formName) =>
        CompanyDefaultFormClientService.SetStoredLastUsedFormsValue(formType, formName);
}
