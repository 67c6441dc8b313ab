/*
 * Declares aged transactions analysis for a card, together with a way to drop cached objects by
 * set type.
 */
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public interface IAgedTransactionsAnalysisContext : IUIContext
    {
        void ResetCachedObjects(SetType setType);
        /// <summary>
        /// The card id and card type select the card, and isTermMethod is passed through with them.
        /// </summary>
        IAgedTransactionsAnalysisContainerService GetCardAgedTransactionsAnalysis(int cardId, CardType cardType, bool isTermMethod);
    }
}
