/*
 * Drives the mailing label print screen: builds a filter from defaults and stored values, loads
 * card summaries that match it, and keeps the user's ticks across reloads. Any filter property
 * change reloads DataList through GetDataObjectList, then re-ticks rows whose Id is in the
 * snapshot last taken by CheckedItems. The chosen form template is remembered as the last used
 * mailing label form through the company default form service. That value is read when the filter
 * is first built and written by UpdateFilter. The constructor switches data loading onto a
 * background worker.
 */
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Controller;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Setup.Preferences;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Context.LayoutPanes;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Reporting;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.RF.Framework;
using VALNEVIK.Huxley.RF.API.FormTemplates;
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.UI.Controllers.Reporting;
using VALNEVIK.Huxley.UI.Model.Facades.Common;


namespace VALNEVIK.Huxley.UI.Controllers.Cards
{
    public class PrintMailingLabelsController : BaseControllerBusinessObject<IPresentationCardFileService, ICardSummary, UICreateMailingLabelSummary>, ICompanyDefaultFormController
    {
        private UIPrintMailingLabelsFilter _searchCriteriaFilter;
        private ICompanyDefaultFormClientService _companyDefaultFormClientService;
        /// <summary>
        /// This snapshot is refreshed only when CheckedItems is read. Ticks made since the last
        /// read are therefore not re-applied after a reload.
        /// </summary>
        private IList<UICreateMailingLabelSummary> _checkedItems = new List<UICreateMailingLabelSummary>();

        public PrintMailingLabelsController()
        {
            LoadDataOnBackgroundWorker = true;
        }

        public UIPrintMailingLabelsFilter SearchCriteriaFilter
        {
            get
            {
                if (_searchCriteriaFilter == null)
                {

                    // Set the defaults for any filters here                   
                    _searchCriteriaFilter = new UIPrintMailingLabelsFilter()
                    {
                        CardType = CardSearchType.CustomersAndSuppliers,
                        PrintNumber = 1
                    };

                    // Call GetUpdatedIUIObject<>() <-- to update the filter to stored values
                    _searchCriteriaFilter = SessionStore.GetUpdatedIUIObject(StoreKeys.PrintMailingLabelsFilter, _searchCriteriaFilter);
                    // The handler goes on the filter the store hands back.
                    _searchCriteriaFilter.UIPropertyChanged += SearchCriteriaFilter_PropertyChanged;
                    _searchCriteriaFilter.SetContext(Context);
                    var allFormTemplates = RFFactory.GetFormsFactory().GetFormTemplateDefinitions(FormCategories.MailingLabels);
                    // If the stored name matches none of the mailing label templates, the first
                    // template is used instead.
                    var lastUsedForm =
                        allFormTemplates.FirstOrDefault(t => t.FormTemplateName == LastUsedForm) ??
                        allFormTemplates.FirstOrDefault();
                    _searchCriteriaFilter.FormTemplateDefinition =
                        ConstructUIModel<VALNEVIK.Huxley.RF.API.FormTemplates.FormTemplateDefinition, UIFormTemplateDefinition>(
                            lastUsedForm);

                }
                return _searchCriteriaFilter;
            }
            set
            {
                // The handler is attached only when a filter replaces null. A filter swapped in
                // over an existing one gets no handler from here.
                if (_searchCriteriaFilter != value)
                {
                    // This test is required as the create label print form uses the search criteria filter object of the create letter controller
                    // Caused an infinite loop in the controller -> create letter window -> this property -> controller -> create letter window -> this property ..
                    if (_searchCriteriaFilter == null && value != null)
                    {
                        value.UIPropertyChanged += SearchCriteriaFilter_PropertyChanged;
                    }
                    _searchCriteriaFilter = value;
                }
            }
        }

        /// <summary>
        /// Releases the filter before the base cleanup runs.
        /// </summary>
        protected override void Cleanup()
        {
            if (_searchCriteriaFilter != null)
            {
                _searchCriteriaFilter.Cleanup();
            }

            base.Cleanup();
        }

        /// <summary>
        /// Offers the same card types as the letters search, dropping CstEmployee, CstPersonal and
        /// TaxAgency.
        /// </summary>
        public List<KeyValuePair<CardSearchType, string>> GetCardSearchTypesList()
        {
            var retVal = new List<KeyValuePair<CardSearchType, string>>();
            foreach (var type in Enum.GetValues(typeof(CardSearchType)))
            {
                if ((CardSearchType) type != CardSearchType.CstEmployee && (CardSearchType) type != CardSearchType.CstPersonal && (CardSearchType) type != CardSearchType.TaxAgency)
                {
                    retVal.Add(new KeyValuePair<CardSearchType, string>((CardSearchType) type,
                        ((CardSearchType) type).GetLocalisedText(ProductProfile)));
                }
            }
            return retVal;
        }

        /// <summary>
        /// Ignores which property changed, so every change triggers a full reload from the service.
        /// </summary>
        private void SearchCriteriaFilter_PropertyChanged(object sender, UIPropertyChangedEventArgs args)
        {
            DataList.ReloadItems(GetDataObjectList());

            foreach (var item in _checkedItems)
            {
                // Rows whose Id dropped out of the new results are skipped rather than re-added.
                if (DataList.Any(x => x.Id == item.Id))
                {
                    DataList.First(x => x.Id == item.Id).Checked = true;
                }
            }
        }

        /// <summary>
        /// Turns each custom list selection into its Id, or null when nothing is chosen, casts the
        /// card type to short and always passes null as the third argument. Returns null only when
        /// there is no filter.
        /// </summary>
        protected override IEnumerable<ICardSummary> GetDataObjectList()
        {

            if (SearchCriteriaFilter != null)
            {
                int? customListID1 = SearchCriteriaFilter.CustomList1Value == null ? (int?) null : SearchCriteriaFilter.CustomList1Value.Id;
                int? customListID2 = SearchCriteriaFilter.CustomList2Value == null ? (int?) null : SearchCriteriaFilter.CustomList2Value.Id;
                int? customListID3 = SearchCriteriaFilter.CustomList3Value == null ? (int?) null : SearchCriteriaFilter.CustomList3Value.Id;

                // Both branches make the same query. A set CardId only narrows the results to that
                // one card, which can leave an empty sequence.
                if (SearchCriteriaFilter.CardId == null)
                {
                    return ObjectService.GetCardSummary((short) SearchCriteriaFilter.CardType,
                        SearchCriteriaFilter.Postcode,
                        null,
                        SearchCriteriaFilter.LastContactBefore,
                        SearchCriteriaFilter.RecontactOnOrBefore,
                        SearchCriteriaFilter.Identifiers, customListID1, customListID2, customListID3);
                }
                else
                {
                    return ObjectService.GetCardSummary((short) SearchCriteriaFilter.CardType,
                        SearchCriteriaFilter.Postcode, null,
                        SearchCriteriaFilter.LastContactBefore,
                        SearchCriteriaFilter.RecontactOnOrBefore,
                            SearchCriteriaFilter.Identifiers, customListID1, customListID2, customListID3).Where(s => s.Id == SearchCriteriaFilter.CardId.Value);
                }
            }
            return null;
        }

        /// <summary>
        /// Stores a fixed list of ticked rows for the reload handler but returns a deferred query.
        /// What callers get reflects the ticks at the moment they enumerate it.
        /// </summary>
        public IEnumerable<UICreateMailingLabelSummary> CheckedItems
        {
            get
            {
                _checkedItems = DataList.Where(s => s.Checked).ToList();
                return DataList.Where(s => s.Checked);
            }
        }


        /// <summary>
        /// Copies values into the existing filter object, so its change handler stays attached, and
        /// then stores the template name. A null FormTemplateDefinition after the update throws
        /// here.
        /// </summary>
        public void UpdateFilter(UIPrintMailingLabelsFilter filter)
        {
            SearchCriteriaFilter.UpdateFilter(filter);

            LastUsedForm = SearchCriteriaFilter.FormTemplateDefinition.FormTemplateName;
        }

        /// <summary>
        /// Stored under the FSMailingLabel key, so the choice is kept apart from other form types.
        /// </summary>
        private string LastUsedForm
        {
            get { return CompanyDefaultFormClientService.GetStoredLastUsedFormsValue(CompanyDefaultFormType.FSMailingLabel); }
            set { CompanyDefaultFormClientService.SetStoredLastUsedFormsValue(CompanyDefaultFormType.FSMailingLabel, value); }
        }

        public ICompanyDefaultFormClientService CompanyDefaultFormClientService
        {
            // Created lazily with the current Context. The setter lets another implementation be
            // supplied instead.
            get { return _companyDefaultFormClientService ?? (_companyDefaultFormClientService = new CompanyDefaultFormClientService(Context)); }
            set { _companyDefaultFormClientService = value; }
        }
    }
}
