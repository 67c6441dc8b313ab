using System.Linq;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The session just signed in to; it tells what is to be done for the user first.</summary>
    public class PostLoginContext : UIContext, IPostLoginContext
    {
        public PostLoginContext(IUIContext session) : base(session)
        {
        }

        /// <summary>An administrator is asked to give roles while some active user of the file has none, unless they asked not to be.</summary>
        public IPostLoginContainer GetContainerObject()
        {
            var isAdministrator = CurrentUser != null && Database.Table<Data.Role>().Any(r => r.SystemRoleId == SystemRoleId.Administrator && CurrentUser.RoleIds.Contains(r.Id));
            return new PostLoginContainer
            {
                PromptAssignUserRoles = isAdministrator && Database.Table<Data.User>().Any(u => u.IsActive && !u.IsSystem && u.RoleIds.Count == 0)
                    && (CreateService<VALNEVIK.Huxley.API.Services.Core.IUserPropertyService>().GetPropertyByName(Resources.Constants.PromptAssignUserRoles_UserProperty) as VALNEVIK.Huxley.API.Entities.IUserPropertyBool)?.Value != false
            };
        }
    }
}
