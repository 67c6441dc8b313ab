/*
 * Builds the employee selection list for a payroll category from the employee card summaries.
 * Assigning DataRecord stores the reference without copying it and rebuilds LinkedEmployees
 * immediately. Each employee is marked as selected if its id is in SelectedEmployeeIds and as
 * disabled if its id is in LinkedEmployeesDisableList. Set LinkedEmployeesDisableList before
 * DataRecord, because it is read only during that rebuild. UpdateSelectedEmployees writes the
 * user's ticks back as a list of ids.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.Reporting.Reports.Cards;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.PayrollCategories;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll.PayrollCategories
{
	public class LinkedEmployeesController : BaseController
	{
		private UILinkedEmployeeList _dataRecord;

		public UILinkedEmployeeList DataRecord
		{
			get { return _dataRecord; }
			set
			{
				_dataRecord = value;
				PrepareLinkedEmployees();
			}
		}

		public ReadOnlyCollection<int> LinkedEmployeesDisableList { get; set; }


		private IPresentationCardFileService _presentationCardService;
		/// <summary>
		/// The service is created on first use and then reused for every later rebuild.
		/// </summary>
		private IPresentationCardFileService PresentationCardService
		{
			get
			{
				if (_presentationCardService == null)
				{
					_presentationCardService = Context.CreateService<IPresentationCardFileService>();
				}
				return _presentationCardService;
			}
		}

		/// <summary>
		/// Method to retrieve a list of card summaries for employees
		/// Add these to the data record's linked employees with flags 
		/// indicating whether or not they are selected and disabled
		/// </summary>
		private void PrepareLinkedEmployees()
		{
			// Any previous list is discarded, so repeated assignments never add duplicate rows.
			DataRecord.LinkedEmployees = new List<UILinkedEmployee>();

			if(LinkedEmployeesDisableList == null)
			{
				// A null disable list is treated as empty, so no employee is disabled.
				LinkedEmployeesDisableList = new List<int>().AsReadOnly();
			}

			IList<IRptCardSummary> employeeSummaries = PresentationCardService.GetCardSummaries(CardType.Employee);

			foreach (IRptCardSummary card in employeeSummaries)
			{
				bool isDisabled = LinkedEmployeesDisableList.Contains(card.Id);

				var linkedEmployee = new UILinkedEmployee(card.Id, card.CardName, card.Identifier, DataRecord.SelectedEmployeeIds.Contains(card.Id), isDisabled);
				DataRecord.LinkedEmployees.Add(linkedEmployee);
			}

			// Sorting by name happens after all rows are built, so the service's ordering is not
			// kept.
			DataRecord.LinkedEmployees = DataRecord.LinkedEmployees.
				OrderBy(a => a.EmployeeName).ToList();
		}

		public void UpdateSelectedEmployees()
		{
			// Only the RecordIds of rows still ticked are kept; unticked rows are dropped from the
			// selection.
			IEnumerable<int> selectedIds = from employee in DataRecord.LinkedEmployees
			                               where employee.Selected
			                               select employee.RecordId;

			// The ids are collected with ToList before being wrapped, so later edits to
			// LinkedEmployees do not change the stored selection.
			DataRecord.SelectedEmployeeIds = selectedIds.ToList().AsReadOnly();
		}
	}
}
