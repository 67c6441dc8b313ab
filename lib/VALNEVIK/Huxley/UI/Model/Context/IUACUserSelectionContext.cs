using System.Collections.Generic;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Users.UAC;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The user access screens' context: the file's roles.</summary>
    public interface IUACUserSelectionContext : IUIContext
    {
        IEnumerable<UIUACUserRole> GetUserRoleList();
    }
}
