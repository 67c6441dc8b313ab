/*
 * Builds the rule list screen's container by fetching every bank feed rule from the rule service.
 */
using System.Linq;
using VALNEVIK.Huxley.API.Services.BankFeeds;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The bank feed rule list screen's context: every rule of the file.</summary>
    public class BankFeedsRuleListContext : UIContext, IBankFeedsRuleListContext
    {
        public BankFeedsRuleListContext(IUIContext context) : base(context)
        {
        }

        public IBankFeedsRuleListContainer GetContainerObject()
        {
            // ToList runs the query here, so the container holds a snapshot of the rules taken on
            // this call.
            return new BankFeedsRuleListContainer { BankFeedRules = CreateService<IBankFeedRuleService>().GetAllItems().ToList() };
        }
    }
}
