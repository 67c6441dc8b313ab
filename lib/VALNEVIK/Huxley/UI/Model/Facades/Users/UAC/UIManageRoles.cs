using System.ComponentModel;

namespace VALNEVIK.Huxley.UI.Model.Facades.Users.UAC
{
    /// <summary>The role list and the role chosen in it.</summary>
    public class UIManageRoles
    {
        public BindingList<UIUACUserRole> Roles { get; } = new BindingList<UIUACUserRole>();

        public UIUACUserRole SelectedRole { get; set; }
    }
}
