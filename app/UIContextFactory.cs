using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Context;

namespace VALNEVIK.Huxley.App
{
    /// <summary>Makes the session of each screen over the active company file; some screens have a session of their own kind.</summary>
    public static class UIContextFactory
    {
        public static IUIContext Create(UIViewPresenter presenter, UIViewType viewType)
        {
            var database = presenter.ActiveCompanyFile as CompanyFileDatabase;
            switch (viewType)
            {
                case UIViewType.NewCompanyFile:
                    return new NewCompanyFileContext(database, presenter);
                default:
                    return new UIContext(database, presenter);
            }
        }
    }
}
