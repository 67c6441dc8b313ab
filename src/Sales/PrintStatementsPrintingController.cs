/*
 * Loads statement summaries for printing and tracks which rows are checked. A filter is built
 * lazily, restored from the session store, given the context's stored statement type, and may be
 * given a card from the entry parameters. GetDataObjectList queries the context with that filter
 * and sorts the results by payee. Each filter change validates the filter and reloads the list;
 * ids checked before a reload are captured in OnResetData and re-applied in OnAfterDataListLoaded.
 * ResetFormTemplateType sets the form subcategory that SetPrintStatementsFilter searches, and the
 * last used form name is stored per statement type through the company default form service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.Utilities;

using VALNEVIK.Huxley.UI.Controllers.Banking;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Setup.Cards;
using VALNEVIK.Huxley.UI.Controllers.Setup.Preferences;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Reporting;
using VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.RF.EmailSender;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.RF.API.FormTemplates;
using VALNEVIK.Huxley.RF.Framework;

namespace VALNEVIK.Huxley.UI.Controllers.Sales
{
	public class PrintStatementsPrintingController : BaseControllerBusinessObject<IPresentationPrintEmailService, IPrintStatementsSummary, UIPrintStatementsSummary>,
		ICheckedItemController, ICompanyDefaultFormController
	{
		/// <summary>
		/// Null until the first get of PrintStatementsFilter; the setter replaces it without
		/// attaching the change handler.
		/// </summary>
		private UIPrintStatementsFilter _printStatementsFilter;
		/// <summary>
		/// Ids to re-check after the next list load, from a card entry or a reset; cleared once
		/// applied.
		/// </summary>
		private List<int> _oldCheckedItemsId;
		/// <summary>
		/// Set only by ResetFormTemplateType, so that call must come before
		/// SetPrintStatementsFilter for the intended subcategory to be searched.
		/// </summary>
		private FormSubCategories _subcat;
		private ICompanyDefaultFormClientService _companyDefaultFormClientService;
		/// <summary>
		/// While false, SetContainerWithObjectsToProcess adds nothing to the container.
		/// </summary>
		public bool isTabActivated { get; set; } = false;
		public UIPrintStatementsFilter PrintStatementsFilter
		{
			get
			{
				// Only the first get builds, restores and wires the filter; later gets clear
				// IsBlankType and return the cached instance.
				if (_printStatementsFilter == null)
				{
					_printStatementsFilter = new UIPrintStatementsFilter();
					_printStatementsFilter.SetContext(Context);

                    // The object returned from the session store replaces the fresh instance and
                    // is the one used from here on.
                    _printStatementsFilter = SessionStore.GetUpdatedIUIObject(StoreKeys.PrintStatementsFilter, _printStatementsFilter);
					// Both filters stay marked blank while their DTOs are built for the context
					// query, and are unmarked afterwards.
					_printStatementsFilter.IsBlankType = true;

                    var emailFilter = GetEmailFilter();
                    emailFilter.IsBlankType = true;

                    var sessionsContainer = Context.GetPrintEmailStatement(_printStatementsFilter.ConvertToDTO(),
                        emailFilter.ConvertToDTO());

                    if (sessionsContainer != null)
					{
						// A null stored type is cast from 0.
						_printStatementsFilter.StatementType = (StatementTypeFilter)(sessionsContainer.CurrentPrintStatementType ?? 0);
					}

                    emailFilter.IsBlankType = false;

					// Attached once, because this block runs only on the first get.
					_printStatementsFilter.UIPropertyChanged += FilterPropertyChanged;

					if (EntInfo.Parameters != null)
					{
						// A single int parameter is read as a card id: for parameters {42} with a
						// found lookup, the filter's card is set, id 42 is checked after the first
						// load and OpenFromCards becomes true.
						var param = (object[])EntInfo.Parameters;
						if (param.Length == 1) // cards
						{
							if (param[0] is int)
							{
								var cardId = Convert.ToInt32(param[0]);
								ICardLookup cardLooukup;
								if (Context.TryGetLookupObject(cardId, out cardLooukup))
								{
									var uiCard = ConstructUIModel<ICardLookup, UICardLookup>(cardLooukup);
									SetupUIModel(uiCard);
									_printStatementsFilter.Card = uiCard;

									_oldCheckedItemsId = new List<int> {cardId};
									OpenFromCards = true;
								}
							}
						}
					}

				}
				_printStatementsFilter.IsBlankType = false;
				return _printStatementsFilter;
			}

			set { _printStatementsFilter = value; }
		}

		public bool OpenFromCards { get; private set; }

		public IEnumerable<IUICheckable> CheckedItems => DataList.Cast<IUICheckable>().Where(s => s.Checked);

		protected override void OnResetData(bool repopulateOnly)
		{
			// Checked ids are captured before the base reset so the reload can restore them; with
			// no list loaded, earlier ids such as a card id are left in place.
			if (IsDataListLoaded)
			{
                if (IsDataListLoaded)
                {
                    _oldCheckedItemsId =
                        DataList.Where(x => x.Checked).Select(x => x.Id).ToList();
                }
			}

			base.OnResetData(repopulateOnly);
		}

		private void FilterPropertyChanged(object sender, UIPropertyChangedEventArgs e)
		{
			// Any property change of the filter validates it and repopulates the list.
			Validate(PrintStatementsFilter);
			ResetData(true);
		}
		public IPrintStatementContext Context => base.Context as IPrintStatementContext;
		protected override void OnAfterDataListLoaded(UIModelList<UIPrintStatementsSummary, IPrintStatementsSummary> list)
		{
			base.OnAfterDataListLoaded(list);

			if (_oldCheckedItemsId != null)
			{
				// Ids missing from the new list are ignored; clearing to null stops later loads
				// from re-checking them.
				foreach (var item in list.Where(a => _oldCheckedItemsId.Contains(a.Id)))
				{
					item.Checked = true;
				}
				_oldCheckedItemsId = null;
			}
		}

        protected override IEnumerable<IPrintStatementsSummary> GetDataObjectList()
        {
            var sc = Context.GetPrintEmailStatement(PrintStatementsFilter.ConvertToDTO(), GetEmailFilter().ConvertToDTO());
            // A null container from the context gives null rather than an empty sequence.
            return sc?.PrintStatementList.OrderBy(ps => ps.Payee);
		}

        /// <summary>
        /// One pair per StatementTypeFilter value with its localised text, for binding a selection
        /// list.
        /// </summary>
        public object GetStatementTypeList()
		{
            var list = new List<KeyValuePair<StatementTypeFilter, string>>();

            foreach (StatementTypeFilter value in Enum.GetValues(typeof(StatementTypeFilter)))
            {
                list.Add(new KeyValuePair<StatementTypeFilter, string >(value, value.GetLocalisedText(ProductProfile)));
			}

			return list;
		}

        protected override IEnumerable<IUIValidationResult> SaveChangesPreValidateObjectsToSave(IEnumerable<IUIObject> uiObjects)
        {
			// The filter is the only object validated before saving; its results are returned as
			// the pre-save outcome.
			Validate(_printStatementsFilter);

            return _printStatementsFilter.ValidationResults();
        }

		public void ResetFormTemplateType()
		{
            // Only OverDue and Brief map to a subcategory; any other type throws and leaves
            // _subcat unchanged.
            switch (PrintStatementsFilter.StatementType)
            {
                case StatementTypeFilter.OverDue:
                    _subcat = FormSubCategories.PrintOverDueStatements;
                    break;
                case StatementTypeFilter.Brief:
                    _subcat = FormSubCategories.PrintBriefStatements;
                    break;
                default:
                    throw new Exception("NotAvailable");
            }
        }

		public void SetPrintStatementsFilter()
		{
		    try
		    {
                // Suppressing change events keeps the form assignment from triggering validation
                // and a reload; the finally block restores them even on the early returns.
                PrintStatementsFilter.SuppressUIPropertyChanged = true;
                var formName = LastUsedForm;

                // The stored form is already selected, so nothing changes.
                if (PrintStatementsFilter.SelectedFormforCheque != null && PrintStatementsFilter.SelectedFormforCheque.FormTemplateName == formName)
                    return;

                var formTemplates =
                    RFFactory.GetFormsFactory().GetFormTemplateDefinitions(FormCategories.Sales, _subcat).ToList();

                if (!formTemplates.Any())
                    return;

                // The stored name wins, otherwise the first definition: stored "A" with
                // definitions B, A picks A; stored "C" picks B.
                var formTemplateDefinition = formTemplates.FirstOrDefault(t => t.FormTemplateName == formName)
                                             ?? formTemplates.FirstOrDefault();

                PrintStatementsFilter.SelectedFormforCheque =
                    this.ConstructUIModel<FormTemplateDefinition, UIFormTemplateDefinition>(
                        formTemplateDefinition);

            }
		    finally
		    {
                PrintStatementsFilter.SuppressUIPropertyChanged = false;
            }
        }

		public void UpdateFilter(UIPrintStatementsFilter filter)
		{
		    PrintStatementsFilter.UpdateFilter(filter);
		    // The form name is stored under the statement type of the updated filter, so the
		    // update must come first; only when a form is selected.
		    if (PrintStatementsFilter.SelectedFormforCheque != null)
		        LastUsedForm = PrintStatementsFilter.SelectedFormforCheque.FormTemplateName;

			// Reference comparison; no form, or a different instance, re-runs selection against the
			// stored name.
			if (PrintStatementsFilter.SelectedFormforCheque == null || PrintStatementsFilter.SelectedFormforCheque != filter.SelectedFormforCheque)
			{
				SetPrintStatementsFilter();
			}
		}
        
		protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
		{
		    // When the tab isn't active, it returns before the base call, so this controller
		    // contributes nothing to the container.
		    if (!isTabActivated)
		    {
		        isTabActivated = false;
		        return;
		    }

			base.SetContainerWithObjectsToProcess(container, results);
			var printStatementContainer = container as IPrintStatementContainer;
		    if (printStatementContainer == null)
		        return;

		    // The business object of each checked row is added to the print statement list.
		    DataList.Where(x => x.Checked)
		        .ForEach(x => printStatementContainer.PrintStatementList.Add(x.BusinessObject));
		}

        /// <summary>
        /// A new filter restored from the session under the email key on every call, never cached.
        /// </summary>
        private UIPrintStatementsFilter GetEmailFilter()
        {
            var filter = new UIPrintStatementsFilter();
            return SessionStore.GetUpdatedIUIObject(StoreKeys.PrintEmailStatementsFilter, filter);
        }

		private string LastUsedForm
		{
			// Both get and set use the current statement type, so changing the type changes which
			// stored name is read or written.
			get => GetStoredLastUsedFormByStatementType(PrintStatementsFilter.StatementType);
		    set { SetStoredLastUsedFormByStatementType(PrintStatementsFilter.StatementType, value); }
		}

	    public ICompanyDefaultFormClientService CompanyDefaultFormClientService
	    {
	        // Created from the current Context on first use; the setter can substitute another
	        // service.
	        get { return _companyDefaultFormClientService ?? (_companyDefaultFormClientService = new CompanyDefaultFormClientService(Context)); }
	        set { _companyDefaultFormClientService = value; }
	    }

	    public string GetStoredLastUsedForm(CompanyDefaultFormType CompanyDefaultFormType)
	    {
	        return CompanyDefaultFormClientService.GetStoredLastUsedFormsValue(CompanyDefaultFormType, null);
	    }

	    public void SetStoredLastUsedForm(CompanyDefaultFormType CompanyDefaultFormType, string value)
	    {
	        CompanyDefaultFormClientService.SetStoredLastUsedFormsValue(CompanyDefaultFormType, value);
	    }

	    public string GetStoredLastUsedFormByStatementType(StatementTypeFilter statementTypeFilter)
	    {
	        // Every type other than OverDue uses the brief statement slot, unlike
	        // ResetFormTemplateType, which throws for other types.
	        if (statementTypeFilter == StatementTypeFilter.OverDue)
	            return GetStoredLastUsedForm(CompanyDefaultFormType.OverDueStatement);
	        
	        return GetStoredLastUsedForm(CompanyDefaultFormType.BriefStatement);
        }

	    public void SetStoredLastUsedFormByStatementType(StatementTypeFilter statementTypeFilter, string value)
	    {
	        // Same mapping as the getter, so a stored name is read back under the slot it was
	        // written to.
	        if (statementTypeFilter == StatementTypeFilter.OverDue)
	            SetStoredLastUsedForm(CompanyDefaultFormType.OverDueStatement, value);
	        else
	            SetStoredLastUsedForm(CompanyDefaultFormType.BriefStatement, value);
	    }
    }
}
