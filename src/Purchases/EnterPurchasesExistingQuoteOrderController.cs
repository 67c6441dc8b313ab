/*
 * Gives the purchase orders and quotes of one supplier, whose id arrives as an int in the first
 * entry parameter. The service lookup is wrapped in a Lazy that is built after initialization, so
 * it runs on the first request and its result is reused after that.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Controllers.Purchases
{
    public class EnterPurchasesExistingQuoteOrderController
       : BaseControllerBusinessObject<IPresentationPurchasesService, IPurchaseRegisterSummary, UIPurchaseRegister>,
           IEnterPurchasesExistingQuoteOrderController
    {
        private System.Lazy<IEnumerable<IUIPurchaseRegister>> _registers;

        protected override void OnAfterInitializedController()
        {
            _registers = new System.Lazy<IEnumerable<IUIPurchaseRegister>>(() =>
            {
                if (EntInfo.Parameters != null)
                {
                    if (EntInfo.Parameters.Any())
                    {
                        // A null or empty parameter list, or a first parameter that is not an int,
                        // falls through to an empty sequence.
                        if (EntInfo.Parameters[0] is int)
                            return new UIObjectBindingList<UIPurchaseRegister, IPurchaseRegisterSummary>(ObjectService.GetPurchaseOrderAndQuoteSummary((int)EntInfo.Parameters[0], null, null),
                                Context);
                    }
                }
                return Enumerable.Empty<IUIPurchaseRegister>();
            });
          
            base.OnAfterInitializedController();
        }
        public IEnumerable<IUIPurchaseRegister> GetQuotesAndOrdersForSupplierById()
        {
            // Before OnAfterInitializedController has run, the Lazy does not exist yet, so callers
            // get an empty list rather than a null reference.
            if (_registers == null)
                return Enumerable.Empty<IUIPurchaseRegister>();

            return _registers.Value;
        }
    }
}
