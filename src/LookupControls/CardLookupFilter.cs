/*
 * Holds card lookup filter options, defaulting to all card types and all lookup search types,
 * without limiting results to active cards.
 */
using VALNEVIK.Huxley.UI.API.Enums;

namespace VALNEVIK.Huxley.UI.Controllers.LookupControls
{
	public class CardLookupFilter
	{
		public CardLookupFilter()
		{
			CardType = CardSearchType.ALL;
			CardLookUpType = CardLookupSearchType.ALL;

            IsActiveOnly = false;
		}

		public CardSearchType CardType { get; set; }

		public CardLookupSearchType CardLookUpType { get; set; }

        public bool IsActiveOnly { get; set; }
	}
}
