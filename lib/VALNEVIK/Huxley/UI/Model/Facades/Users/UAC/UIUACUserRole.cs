using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Users.UAC
{
    /// <summary>
    /// A role on the user access screens. Its name is edited here and put on the stored role only
    /// when the changes are applied; Checked marks the role as given to the user shown.
    /// </summary>
    public class UIUACUserRole : UIObject<IRole>
    {
        private string _role;

        public UIUACUserRole()
        {
        }

        public UIUACUserRole(IRole role) : base(role)
        {
            ResetToBusinessObjectValues();
        }

        public int Id { get; set; }

        public bool IsNew { get; set; }

        public string Role
        {
            get { return _role; }
            set
            {
                _role = value;
                OnPropertyChanged(nameof(Role));
            }
        }

        public SystemRoleId SystemRoleId => BusinessObject?.SystemRoleId ?? SystemRoleId.None;

        public bool IsSystemRole => SystemRoleId != SystemRoleId.None;

        public bool Checked { get; set; }

        public void ResetToBusinessObjectValues()
        {
            Id = BusinessObject?.Id ?? 0;
            _role = BusinessObject?.Name;
            ResetIsDirty();
        }

        public void ApplyChangesToBusinessObject()
        {
            BusinessObject.Name = _role;
        }

        public override void InjectBusinessObject(IRole businessObject)
        {
            base.InjectBusinessObject(businessObject);
            ResetToBusinessObjectValues();
        }
    }
}
