/*
 * Gives the user access screen its list of roles through the role service.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Users.UAC;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public class UACUserSelectionContext : UIContext, IUACUserSelectionContext
    {
        public UACUserSelectionContext(IUIContext session) : base(session)
        {
        }

        /// <summary>Every role of the file, by name.</summary>
        public IEnumerable<UIUACUserRole> GetUserRoleList()
        {
            // ToList fixes the sorted list at call time, so the service is asked once per call.
            return CreateService<IRoleService>().GetAllItems().OrderBy(r => r.Name).Select(r => new UIUACUserRole(r)).ToList();
        }
    }
}
