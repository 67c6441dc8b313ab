/*
 * Lists cards that match a search filter kept in the session, lets the user tick rows, and turns
 * the ticked rows into mail-merge data for a document merge or a file export. Both outputs use
 * GetMergeListAsUIObject, which fetches merge records from the service by the selected ids. Any
 * change to the filter calls ResetData. OnResetData saves the ticked ids and OnAfterDataListLoaded
 * ticks matching rows again, so a selection survives a re-query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.MsOffice.Integration;
using VALNEVIK.Huxley.MsOffice.Integration.MailMerge;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Entities;
using VALNEVIK.Huxley.UI.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.FacadeModel;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Utilities;


namespace VALNEVIK.Huxley.UI.Controllers.Cards
{
	public class CreatePersonalisedLettersController : BaseControllerBusinessObject<IPresentationCardFileService, IPersonalisedLettersCardSummary, UICreatePersonalisedLettersSummary>
	{
		/// <summary>
		/// Created lazily by the SearchCriteriaFilter property, which also keeps the change handler
		/// attached.
		/// </summary>
		private UICreatePersonalisedLettersFilter _searchCriteriaFilter;
		/// <summary>
		/// Ids of ticked rows held between OnResetData and OnAfterDataListLoaded; null when there
		/// is nothing to restore.
		/// </summary>
		private List<int> _oldCheckedItemsId;

		public CreatePersonalisedLettersController() { LoadDataOnBackgroundWorker = false; }
		
		public void ExportSelectedRecords(IEnumerable<UICreatePersonalisedLettersSummary> selectedRecords, string exportToFile, string selectedFormat)
		{
			// Matching ignores case, so "tab", "Html" and "fixed" pick their types, and any other
			// string, such as "csv", falls back to Excel.
			var dataExportType = DataExportType.Excel;
			if (selectedFormat.ToUpperInvariant().Equals("TAB"))
			{
				dataExportType = DataExportType.Tab;
			}
			else if (selectedFormat.ToUpperInvariant().Equals("HTML"))
			{
				dataExportType = DataExportType.Html;
			}
			else if (selectedFormat.ToUpperInvariant().Equals("FIXED"))
			{ 
				dataExportType = DataExportType.FixedFileFormat;
			}

			// The export holds the merge records fetched by id, not the summary rows passed in.
			var dataForExport = GetMergeListAsUIObject(selectedRecords);
			OfficeAutomationFactory.CreateDataExtractor(dataExportType, dataForExport.Cast<IMailMergeData>()).ExportToDataFile(exportToFile);
		}

		public void CreateMailMergeLetter(string selectedTemplateFile, IEnumerable<UICreatePersonalisedLettersSummary> selectedRecords)
		{
			var mailMergeProvider = OfficeAutomationFactory.CreateMailMergeProvider();
			var mailMergeSettings = mailMergeProvider.GetMailMergeJobSetting();
			// The merge produces an e-mail-targeted document that is shown to the user and not
			// saved.
			mailMergeSettings.DestinationDocType = MailMergeDocType.Document;
			mailMergeSettings.DestinationTargetType = MailMergeDestinationTarget.EMail;
			mailMergeSettings.TemplateName = selectedTemplateFile;
			mailMergeSettings.ShowMergeDocument = true;
			mailMergeSettings.SaveMergeDocument = false;

			var dataForMerge = GetMergeListAsUIObject(selectedRecords);
			if (dataForMerge != null)
			{
				mailMergeProvider.PerformMailMerge(dataForMerge.Cast<IMailMergeData>(), mailMergeSettings);
			}
		}

		private IEnumerable<UICreatePersonalisedLettersMergeSummary> GetMergeListAsUIObject(IEnumerable<UICreatePersonalisedLettersSummary> selectedRecords)
		{
			// Only the Id of each selected row goes to the service, and ConstructUIModelList wraps
			// the returned merge records as UI merge summaries.
			var ids = selectedRecords.Select(summary => summary.Id);
			var mergeList = ObjectService.GetPersonalisedLettersCardMergeSummary(ids.ToArray());
			return ConstructUIModelList<IPersonalisedLettersCardMergeSummary, UIObjectList<UICreatePersonalisedLettersMergeSummary, IPersonalisedLettersCardMergeSummary>, UICreatePersonalisedLettersMergeSummary>(mergeList);
		}

		public UICreatePersonalisedLettersFilter SearchCriteriaFilter
		{
			get
			{
				// Built on first read, with Customer as the default card type; the handler is
				// attached after the stored filter is fetched.
				if (_searchCriteriaFilter == null)
				{
					_searchCriteriaFilter = new UICreatePersonalisedLettersFilter {CardType = CardSearchType.Customer};

					// The object returned by the session store for the FilterCriteria key replaces
					// the default, so the handler and context are attached to that returned
					// object.
					_searchCriteriaFilter = this.SessionStore.GetUpdatedIUIObject(StoreKeys.FilterCriteria, _searchCriteriaFilter);
					_searchCriteriaFilter.UIPropertyChanged += SearchCriteriaFilter_PropertyChanged;
					_searchCriteriaFilter.SetContext(Context);
				}
				return _searchCriteriaFilter;
			}
			set
			{
				// Assigning the same instance does nothing, so the handler is never attached
				// twice.
				if (_searchCriteriaFilter != value)
				{
					// The handler is moved from the old filter to the new one.
					if (_searchCriteriaFilter != null)
					{
						_searchCriteriaFilter.UIPropertyChanged -= SearchCriteriaFilter_PropertyChanged;
					}
					if (value != null)
					{
						value.UIPropertyChanged += SearchCriteriaFilter_PropertyChanged;
					}
					
					_searchCriteriaFilter = value;
				}
			}
		}

		protected override void Cleanup()
		{
			if (_searchCriteriaFilter != null)
			{
				_searchCriteriaFilter.Cleanup();
			}

			base.Cleanup();
		}

		public List<KeyValuePair<CardSearchType, string>> GetCardSearchTypesList()
		{
			var cardSearchTypes = new List<KeyValuePair<CardSearchType, string>>();
			// Ledger, Inventory and InventoryAndLedger are skipped; each other CardSearchType
			// value is paired with its text localised for the product profile, in enum order.
			foreach (var entry in Enum.GetValues(typeof(CardSearchType)))
			{
				if (!((CardSearchType)entry == CardSearchType.Ledger || (CardSearchType)entry == CardSearchType.InventoryAndLedger || (CardSearchType)entry == CardSearchType.Inventory))
				{
					cardSearchTypes.Add(new KeyValuePair<CardSearchType, string>((CardSearchType)entry,
						((CardSearchType)entry).GetLocalisedText(ProductProfile)));
				}
			}

			return cardSearchTypes;
		}

		private void SearchCriteriaFilter_PropertyChanged(object sender, UIPropertyChangedEventArgs args)
		{
			ResetData(true);
		}

		protected override void OnResetData(bool repopulateOnly)
		{
			if (this.IsDataListLoaded)
			{
				// Ids are captured only when a list is already loaded, before the base reset runs.
				_oldCheckedItemsId = DataList.Where(x => x.Checked).Select(x => x.Id).ToList();
			}
			base.OnResetData(repopulateOnly);
		}

		protected override void OnAfterDataListLoaded(UIModelList<UICreatePersonalisedLettersSummary, IPersonalisedLettersCardSummary> list)
		{
			base.OnAfterDataListLoaded(list);
			if (_oldCheckedItemsId != null)
			{
				// Saved ids that are missing from the new list are dropped. For example, ids 3 and
				// 7 saved with a new list holding 3 and 9 leave only row 3 ticked.
				foreach (var item in list.Where(a => _oldCheckedItemsId.Contains(a.Id)))
				{
					item.Checked = true;
				}
				// Cleared so that a later load without a reset restores nothing.
				_oldCheckedItemsId = null;
			}
		}

		protected override IEnumerable<IPersonalisedLettersCardSummary> GetDataObjectList()
		{
			// Nothing is loaded while IsSelectedCard is set but no Card is chosen.
			if (this.SearchCriteriaFilter != null
				&& !(this.SearchCriteriaFilter.Card == null && this.SearchCriteriaFilter.IsSelectedCard))
			{
				// Each custom list choice is sent as its Id, or null when unset.
				var customListValue1 = this.SearchCriteriaFilter.CustomList1Value != null ? (int?)this.SearchCriteriaFilter.CustomList1Value.Id : null;
				var customListValue2 = this.SearchCriteriaFilter.CustomList2Value != null ? (int?)this.SearchCriteriaFilter.CustomList2Value.Id : null;
				var customListValue3 = this.SearchCriteriaFilter.CustomList3Value != null ? (int?)this.SearchCriteriaFilter.CustomList3Value.Id : null;

				// Without a CardId the whole filtered result is returned. With one, the same query
				// runs and is narrowed to the row with that Id.
				if (!this.SearchCriteriaFilter.CardId.HasValue)
				{
					return this.ObjectService.GetPersonalisedLettersCardSummary(
							(short)this.SearchCriteriaFilter.CardType,
							this.SearchCriteriaFilter.Postcode,
							null,
							this.SearchCriteriaFilter.LastContactBefore,
							this.SearchCriteriaFilter.RecontactOnOrBefore,
							this.SearchCriteriaFilter.Identifiers,
							customListValue1,
							customListValue2,
							customListValue3
							);
				}
				return  ObjectService.GetPersonalisedLettersCardSummary(
					(short)this.SearchCriteriaFilter.CardType,
					this.SearchCriteriaFilter.Postcode,
					null,
					this.SearchCriteriaFilter.LastContactBefore,
					this.SearchCriteriaFilter.RecontactOnOrBefore,
					this.SearchCriteriaFilter.Identifiers,
					customListValue1,
					customListValue2,
					customListValue3
					).Where(s => s.Id == this.SearchCriteriaFilter.CardId.Value);
			}
			return null;
		}

		public IEnumerable<UICreatePersonalisedLettersSummary> CheckedItems
		{
			get
			{
				return this.DataList.Where(s => s.Checked);
			}
		}
	} // end class
}
