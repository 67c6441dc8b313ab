using System;
using System.Linq;
using System.Reflection;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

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
                case UIViewType.CommandCentre:
                    return new CommandCenterContext(new UIContext(database, presenter));
                case UIViewType.ToDoList: return new ToDoListContext(new UIContext(database, presenter));
                case UIViewType.PurchaseBill: return new PurchaseRegisterContext(new UIContext(database, presenter));
                case UIViewType.ActivityHistory: return new ActivityDetailContext(new UIContext(database, presenter));
                case UIViewType.ContactLog: return new ContactLogListContext(new UIContext(database, presenter));
                case UIViewType.SalesRegister: return new SalesRegisterContext(new UIContext(database, presenter));
                default:
                    return new UIContext(database, presenter);
            }
        }

        /// <summary>
        /// A screen whose controller reads its context as a screen context of its own (a "Context"
        /// property of a narrower type) gets that context, made over the session; others the session.
        /// </summary>
        public static IUIContext ForController(IUIContext session, Type controllerType)
        {
            for (var type = controllerType; type != null; type = type.BaseType)
            {
                var property = type.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly).FirstOrDefault(p => p.Name == "Context");
                var wanted = property?.PropertyType;
                if (wanted == null || wanted == typeof(IUIContext) || !typeof(IUIContext).IsAssignableFrom(wanted) || wanted.IsInstanceOfType(session))
                {
                    continue;
                }
                var contextType = typeof(UIContext).Assembly.GetTypes().FirstOrDefault(t => !t.IsAbstract && wanted.IsAssignableFrom(t) && t.GetConstructor(new[] { typeof(IUIContext) }) != null);
                return contextType == null ? session : (IUIContext)Activator.CreateInstance(contextType, session);
            }
            return session;
        }
    }
}
