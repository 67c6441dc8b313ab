using System.Linq;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The session of the superannuation funds list: reads the superannuation funds as list rows, by name.</summary>
    public class SuperannuationFundListContext : UIContext
    {
        public SuperannuationFundListContext(IUIContext session) : base(session)
        {
        }

        public SuperannuationFundListContainer GetContainerObject()
        {
            return new SuperannuationFundListContainer(Database.Table<SuperannuationFund>().OrderBy(r => r.Description).Select(r => (ISuperannuationFundSummary)Database.Copy(r)).ToList());
        }
    }
}
