/*
 * Card helpers for controllers. One loads a card by id into a UI wrapper bound to the controller's
 * context and the card service. Others build bank statement text for supplier and employee cards
 * in AU and NZ formats from the card's banking details. AU uses Detail1, and NZ uses Detail1 to
 * Detail3. Other card types, and any exception while reading the details, fall back to a default
 * result.
 */
using System;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Resources;

namespace VALNEVIK.Huxley.UI.Controllers.Utils.Cards
{
	public static class CardExtensionMethods
	{
		public static UICard GetCardByID(this BaseController controller, int? id)
		{
			if (id == null)
				return null;

			var service = ((IServiceCreator)controller.Context).CreateService<IIntCardService>(false);
			ICard card = service.GetItemById(id.Value);
			if (card != null)
			{
				var uiCard = new UICard(card);
				uiCard.SetContext(controller.Context);
				uiCard.SetValidator(service);
				return uiCard;
			}
			return null;
		}


		/// <summary>
		/// Returns the card's Detail1 text. With no card, another card type, or null or empty text,
		/// it returns the auto statement text plus the upper-cased payment number: "ab12" gives
		/// that text followed by " AB12". paymentNumber must be non-null in that case.
		/// </summary>
		public static string GenerateStatementTextAU(this BaseController controller, UICard uiCard, string paymentNumber)
		{
			string cardText = string.Empty;
			if (uiCard != null)
			{
				ICard card = uiCard.BusinessObject;
				switch (card.Type)
				{
					case CardType.Supplier:
						{
							cardText = GetSupplierCardTextForAU(card);
						}
						break;
					case CardType.Employee:
						{
							cardText = GetEmployeeCardTextForAU(card);
						}
						break;
				}
			}

			if (string.IsNullOrEmpty(cardText))
				return Languages.SpendMoney_AutoStatementText + " " + paymentNumber.ToUpper();

			return cardText;
		}

		private static string GetEmployeeCardTextForAU(ICard card)
		{
			// Any exception on the cast or the chain of lookups returns null, which sends the
			// caller to the default text.
			try
			{
				var employee = (IEmployee) card;
				return employee.PayAllocations[1].BankingDetails.Detail1;
			}
			catch
			{
				return null;
			}
		}

		private static string GetSupplierCardTextForAU(ICard card)
		{
			try
			{
				var supplier = (ISupplier) card;
				return supplier.PaymentDetails.BankDetails.Detail1;
			}
			catch
			{
				return null;
			}
		}

		public static NZStatementText GenerateStatementTextNZ(this BaseController controller, UICard uiCard)
		{
			// With no card or an unhandled type, this default struct is returned with all three
			// fields null.
			NZStatementText nzStatementText = new NZStatementText();
			if (uiCard != null)
			{
				ICard card = uiCard.BusinessObject;
				if (card != null)
				{
					switch (card.Type)
					{
						case CardType.Supplier:
							{
								nzStatementText = GetSupplierCardTextForNZ(card);
							}
							break;
						case CardType.Employee:
							{
								nzStatementText = GetEmployeeCardTextForNZ(card);
							}
							break;
					}
				}
			}
			return nzStatementText;
		}

		private static NZStatementText GetEmployeeCardTextForNZ(ICard card)
		{
			try
			{
				var employee = (IEmployee) card;
				return GetCardTextForNZ(employee.PayAllocations[1].BankingDetails);
			}
			catch
			{
				// A failure yields an empty struct rather than null because the result is a value
				// type.
				return new NZStatementText();
			}
		}

		private static NZStatementText GetSupplierCardTextForNZ(ICard card)
		{
			try
			{
				var supplier = (ISupplier) card;
				return GetCardTextForNZ(supplier.PaymentDetails.BankDetails);
			}
			catch
			{
				return new NZStatementText();
			}
		}

		/// <summary>
		/// Maps Detail1 to Particulars, Detail2 to NZCode and Detail3 to Reference.
		/// </summary>
		private static NZStatementText GetCardTextForNZ(Huxley.API.ValueObjects.IBankingDetails bankingDetails)
		{
			return new NZStatementText
			{
				Particulars = bankingDetails.Detail1,
				NZCode = bankingDetails.Detail2,
				Reference = bankingDetails.Detail3
			};
		}

		public struct NZStatementText
		{
			public string Particulars { get; set; }
			public string NZCode { get; set; }
			public string Reference { get; set; }
		}
	}
}
