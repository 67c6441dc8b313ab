/*
 * Edits the email addresses of the card held as EmailCard. Before that, it reads from its entity
 * info whether the sender name carries a fixed prefix, and stores the answer in IsInvokedByRpt.
 * AddressList is built lazily and cached. UpdateCardAddress either saves the card or edits a
 * dictionary passed in EntInfo.Parameters.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Cards
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using VALNEVIK.Huxley.API.Configuration;
	using VALNEVIK.Huxley.API.Enums;
	using VALNEVIK.Huxley.API.Entities;
	using VALNEVIK.Huxley.API.Services.Entities;
	using VALNEVIK.Huxley.API.ValueObjects;
	using VALNEVIK.Huxley.UI.API.Enums;
	using VALNEVIK.Huxley.UI.Controllers.Base;
	using VALNEVIK.Huxley.UI.Model.Facades.Cards;
	using VALNEVIK.Huxley.UI.Model.Facades.Common;
	using VALNEVIK.Huxley.UI.Utilities;
	using VALNEVIK.Huxley.Utilities.Collections;

	public class CardEmailController : BaseControllerRootEntity<ICardService, ICard, UICardList, UICard>
	{
		// ReSharper disable once InconsistentNaming
		public bool IsInvokedByRpt;

		public IEnumerable<string> AttachmentList;

		/// <summary>
		/// Leaves IsInvokedByRpt unchanged when the first parameter is missing or is not a
		/// DictionaryEx. Attachments are read only when the prefix matches, and default to an empty
		/// list.
		/// </summary>
		protected void InitDataDependendOnEntInfo()
		{
			var eInfo = EntInfo.Parameters;
			if (eInfo == null || !eInfo.Any())
			{
				return;
			}

			var dict = eInfo[0] as DictionaryEx;
			if (dict == null)
			{
				return;
			}

			string sender;
			IsInvokedByRpt = dict.GetValue("sender", out sender)
					  && sender.StartsWith("VALNEVIK.Huxley.RF.");

			if (!IsInvokedByRpt)
			{
				return;
			}

			if (!dict.GetValue("attachments", out AttachmentList))
			{
				AttachmentList = new List<string>();
			}
		}

		protected override void OnAfterInitializedController()
		{
			// Assigning EmailCard clears any address list cached earlier.
			InitDataDependendOnEntInfo();
			EmailCard = DataRecord;
		}

		private IDictionary<int, IAddress> _addressList;

		public IDictionary<int, IAddress> AddressList
		{
			get
			{
				if (_addressList != null)
				{
					return _addressList;
				}

				// The caller's dictionary is reused as the cache only when IsInvokedByRpt is false
				// and the card's Id equals EntInfo.Id, so edits to it reach the caller.
				if (!IsInvokedByRpt
					&& EmailCard != null)
				{
					if (EmailCard.Id == (int)EntInfo.Id)
					{
						if (EntInfo.Parameters != null)
						{
							_addressList = EntInfo.Parameters[0] as IDictionary<int, IAddress>;
							if (_addressList != null)
							{
								return _addressList;
							}
						}
					}
				}

				_addressList = new Dictionary<int, IAddress>();

				if (EmailCard == null)
				{
					return _addressList;
				}

				// Otherwise slots 1 to 5 are read from the card; a card with addresses only in
				// slots 1 and 3 gives keys {1, 3}.
				for (int i = 1; i <= 5; i++)
				{
					var address = EmailCard.GetCardAddressByIndex(i);
					if (address == null)
					{
						continue;
					}

					_addressList.Add(i, address);
				}

				return _addressList;
			}
		}

		UICard _emailCard;
		public UICard EmailCard
		{
			get
			{
				return _emailCard;
			}

			set
			{
				_emailCard = value;
				_addressList = null;
			}
		}

		public IAddress GetNewAddress()
		{
			return ObjectService.GetNewAddress();
		}

		public void UpdateCardAddress(int? cardId, int addressIndex, string emailAddress)
		{
			if (!cardId.HasValue)
			{
				return;
			}

			// With IsInvokedByRpt set or a different card id, the card itself is edited and saved,
			// after adding the slot's address and clearing the cache if that slot was empty.
			if (IsInvokedByRpt || (int)EntInfo.Id != cardId.Value)
			{
				if (!AddressList.ContainsKey(addressIndex))
				{
					EmailCard.InjectNewAddressBO(addressIndex, ObjectService.GetNewAddress());
					_addressList = null;
				}

				EmailCard.GetCardAddressByIndex(addressIndex).Email = emailAddress;
				SaveChanges(new[] { EmailCard });
				return;
			}

			// Otherwise only the dictionary in EntInfo.Parameters changes, and nothing is saved
			// here.
			if (EntInfo.Parameters != null)
			{
				var addressList = EntInfo.Parameters[0] as IDictionary<int, IAddress>;
				if (addressList != null)
				{
					if (!addressList.ContainsKey(addressIndex))
					{
						addressList.Add(addressIndex, ObjectService.GetNewAddress());
					}

					addressList[addressIndex].Email = emailAddress;
				}
			}
		}

		public List<KeyValuePair<EmailAddressNames, string>> GetEmailAddressNamesList()
		{
			var index = 1;
			var list = new List<KeyValuePair<EmailAddressNames, string>>();
			// Enum values come in ascending numeric order and pair with slots 1, 2, 3 and so on; a
			// filled slot adds a space and its email to that label.
			foreach (EmailAddressNames lvl in Enum.GetValues(typeof(EmailAddressNames)))
			{
				list.Add(AddressList.ContainsKey(index)
					? new KeyValuePair<EmailAddressNames, string>(lvl, EnumHelperExtensionMethods.GetLocalisedText(lvl, ProductProfile) + ' ' + AddressList[index].Email)
					: new KeyValuePair<EmailAddressNames, string>(lvl, EnumHelperExtensionMethods.GetLocalisedText(lvl, ProductProfile)));
				index++;
			}

			return list;
		}
	}
}
