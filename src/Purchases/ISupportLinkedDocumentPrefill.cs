/*
 * Declares pre-filling of purchase fields from in-tray and OCR data.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;

namespace VALNEVIK.Huxley.UI.Controllers.Purchases
{
    public interface ISupportLinkedDocumentPrefill
    {
        bool WasLoadedFromInTray { get; }
        /// <summary>
        /// HasPreFillData and HasPreFilledData are separate flags.
        /// </summary>
        bool HasPreFillData { get; }
        bool HasPreFilledData { get; }

        /// <summary>
        /// Chooses from the supplier cards passed in. PrefillAdditionalDetailsFromInTrayData
        /// returns a bool instead.
        /// </summary>
        void PrefillSupplierFromOcrDataIfPossible(IEnumerable<UICardLookup> supplierCards);
        bool PrefillAdditionalDetailsFromInTrayData();
    }
}
