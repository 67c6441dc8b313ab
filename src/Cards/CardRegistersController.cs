/*
 * Builds and saves a card's monthly registers over a seven-year window that starts five years
 * before the financial year start. ConstructCardRegisters makes one key per month, fetches the
 * matching registers from the service, orders them by year and month, wraps each one in a UI
 * register and links each to the next. CardRegistersFlat regroups that list into twelve rows, one
 * per month position, and each row holds the seven yearly entries. InjectCardRegisters can replace
 * the list with registers kept in memory. For a new card, SecondarySave passes the unsaved
 * registers to the service with the new card's id and reattaches the objects it returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Framework.ModelProperties;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.CardRegisters;
using VALNEVIK.Huxley.UI.Model.Facades.Utilities.RelatedTransactions;
using VALNEVIK.Huxley.UI.Model.Interfaces;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Cards
{
	public class CardRegistersController : BaseControllerBusinessObject<ICardRegisterService, ICardRegister, IUICardRegisterStorage>
	{
		private const int PERIODS_IN_YEAR = 12;

		private IEnumerable<UICardRegisterBase> _cardRegisters;
		private IEnumerable<UICardRegisterFlat> _cardRegistersFlat;

		public IEnumerable<UICardRegisterBase> CardRegisters
		{
			get
			{
				// Built once on first read and then served from the field.
				if (_cardRegisters == null)
				{
					_cardRegisters = ConstructCardRegisters();
				}

				return _cardRegisters;
			}
		}

		/// <summary>
		/// Injects card registers into the CardPropertiesController and updates Successors
		/// *** Only valid for non-persistency UICardRegister ***
		/// </summary>
		public void InjectCardRegisters(IEnumerable<ICardRegister> registers)
		{
			// A null argument leaves the current registers unchanged.
			if (registers != null)
			{
				// Create a list of UserCardRegisters with InMemory Storage
				IEnumerable<ICardRegister> sortedRegisters = 
					registers.OrderBy(x => x.Year).ThenBy(x => x.Month);

				var list =
					sortedRegisters.Select(register => CreateCardRegister(register)).ToList();

				_cardRegisters = list;

				// We need to call SetSuccessors() because CardRegisterControl will look at its Successor object
				SetSuccessors(list);
			}
		}

		public UICard Card { get; set; }

		public IEnumerable<UICardRegisterFlat> CardRegistersFlat
		{
			get
			{
				if (_cardRegistersFlat == null)
				{
					// Needs at least 84 (7 × 12) chronological registers: row i takes entries i,
					// i+12, and so on up to i+72.
					_cardRegistersFlat = FlattenUIRegisters(CardRegisters.ToList());
				}

				return _cardRegistersFlat;
			}
		}

		public override void SecondarySave(IUIObject savedObject)
		{
			base.SecondarySave(savedObject);
			// Only in new mode are registers re-pointed to the card that was just saved.
			if (EntInfo.Mode == EditMode.New_Mode)
			{
				var newCard = savedObject as UICard;
				if (newCard != null)
				{
					// Transfer register data to new card entity
					var newRegisters = this.CardRegisters.Where(l => l.Storage.BusinessObject.IsNew).ToList();
					var savedRegisters = ObjectService.SetCardOnNewItems(newCard.Id, newRegisters.Select(@base => @base.Storage.BusinessObject).ToList()).ToList();
					// Pairs the lists by position, so it relies on the service returning them in
					// the same order; extra items on either side are skipped.
					for (int i = 0; i < newRegisters.Count && i < savedRegisters.Count; i++)
					{
						newRegisters[i].Storage.InjectBusinessObject(savedRegisters[i]);
					}
				}
			}
		}

		protected override object SaveChangesPerformSave(object objectToSave)
		{
			var registers = objectToSave as ICardRegister;
			// Anything that is not an ICardRegister is not saved and gives null.
			if (registers == null)
			{
				return null;
			}

			return ObjectService.Update(registers);
		}

		private IEnumerable<UICardRegisterBase> ConstructCardRegisters()
		{
			// Example: a financial year that starts in month M of year Y gives a window from month
			// M of Y-5 up to the day before month M of Y+2, which is 84 monthly keys.
			DateTime startOfFinancialYear = Context.AccountingProperties.StartOfFinancialYear.AddYears(-5);
			var endDate = startOfFinancialYear.AddYears(7).AddDays(-1);
			DateTime currentDate = startOfFinancialYear;

			// Outside edit mode there is no card id, so the keys use account 0.
			var accountId = EntInfo.Mode == EditMode.Edit_Mode ? ((int)EntInfo.Id) : 0;

			var cardRegisterKeysDictionary = new Dictionary<CardRegisterKey, bool>();
			// Moves forward one month each pass, so every calendar month in the window gets
			// exactly one key.
			while (currentDate >= startOfFinancialYear && currentDate <= endDate)
			{
				var registerKey = new CardRegisterKey(accountId, currentDate.Year, (MonthsOfYear)currentDate.Month);
				// The value is true only for the window's first month.
				cardRegisterKeysDictionary.Add(registerKey, currentDate.CompareTo(startOfFinancialYear) == 0);

				currentDate = currentDate.AddMonths(1);
			}

			List<UICardRegisterBase> result = CreateRegisters(cardRegisterKeysDictionary);
			SetSuccessors(result);

			return result;
		}

		private IEnumerable<UICardRegisterFlat> FlattenUIRegisters(IList<UICardRegisterBase> uiRegisters)
		{
			List<UICardRegisterFlat> result = new List<UICardRegisterFlat>();
			for (int i = 0; i < PERIODS_IN_YEAR; i++)
			{
				result.Add(new UICardRegisterFlat(
									uiRegisters[i],
									uiRegisters[i + PERIODS_IN_YEAR],
									uiRegisters[i + 2 * PERIODS_IN_YEAR],
									uiRegisters[i + 3 * PERIODS_IN_YEAR],
									uiRegisters[i + 4 * PERIODS_IN_YEAR],
									uiRegisters[i + 5 * PERIODS_IN_YEAR],
									uiRegisters[i + 6 * PERIODS_IN_YEAR]));
			}

			return result;
		}

		private List<UICardRegisterBase> CreateRegisters(Dictionary<CardRegisterKey, bool> cardRegisterKeysDictionary)
		{
			var result = new List<UICardRegisterBase>();
			if (cardRegisterKeysDictionary.Count > 0)
			{
				var getKeys = cardRegisterKeysDictionary
						.Select(cardRegisterkey => cardRegisterkey.Key).ToArray().AsEnumerable();

				// The service may return null, which leaves the result empty.
				var registers = ObjectService.GetItems(getKeys);

				if (registers != null)
				{
					// Sorted so the list is chronological whatever order the service returns.
					registers = registers.OrderBy(x => x.Year).ThenBy(x => x.Month);
					result = registers.Select(register => CreateCardRegister(register)).ToList();
				}
			}

			return result;
		}

		private void SetSuccessors(IList<UICardRegisterBase> registers)
		{
			// Starts at 1 so each register links to the next one; the last register gets no
			// successor, and a list of 0 or 1 links nothing.
			for (int i = 1; i < registers.Count; i++)
			{
				registers[i - 1].SetSuccessor(registers[i]);
			}
		}

		private UICardRegisterBase CreateCardRegister(ICardRegister bo)
		{
			// Each register is wrapped in storage based on its business object and shares the
			// controller's Context.
			var storage = new UICardRegisterBusinessObjectBasedStorage(bo);

			return new UICardRegisterBase(this.Context, storage);
		}
	}
}
