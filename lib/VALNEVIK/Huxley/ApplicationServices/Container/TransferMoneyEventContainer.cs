/*
 * Holds one transfer money event while it is edited, with its next id, an optional custom number,
 * the template mode flag and an action id.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class TransferMoneyEventContainer : ITransferMoneyEventContainer
    {
        public ITransferMoneyEvent TransferMoneyEvent { get; set; }
        public string NextEventId { get; set; }
        public bool UseCustomNumber { get; set; }
        public string CustomNumber { get; set; }
        /// <summary>
        /// Defaults to true, so a new container is editable unless something clears it.
        /// </summary>
        public bool IsFinanciallyEditable { get; set; } = true;
        public bool IsInEditTemplateMode { get; set; }
        public int ActionId { get; set; }
    }
}
