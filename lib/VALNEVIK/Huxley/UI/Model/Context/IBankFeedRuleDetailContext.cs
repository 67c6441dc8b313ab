using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public interface IBankFeedRuleDetailContext : IUIContext
    {
        /// <summary>The stored rule of that id in a container; null when there is none.</summary>
        IBankFeedsRuleContainer GetContainerObject(int ruleId);

        IBankFeedsRuleContainer GetNewContainerObject();
    }
}
