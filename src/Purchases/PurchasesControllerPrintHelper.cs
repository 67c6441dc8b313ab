using System;

namespace VALNEVIK.Huxley.UI.Controllers.Purchases
{
    public class PurchasesControllerPrintHelper
    {
        /// <summary>
        /// Temporary variables saved for printing
        /// </summary>
        public int SavedId { get; set; }
        /// <summary>
        /// Holds zero until assigned, as SavedId does.
        /// </summary>
        public int SavedCardId { get; set; }
        /// <summary>
        /// Unlike the integer identifiers, this stays null until a value is assigned.
        /// </summary>
        public String SavedEventId { get; set; }
    }
}
