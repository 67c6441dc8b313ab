using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The session of a card's contact log list, from which logs are added and edited.</summary>
    public class ContactLogListContext : ContactLogContext
    {
        public ContactLogListContext(CompanyFileDatabase database, IUIViewPresenter presenter) : base(database, presenter)
        {
        }

        public ContactLogListContext(IUIContext session) : base(session)
        {
        }
    }
}
