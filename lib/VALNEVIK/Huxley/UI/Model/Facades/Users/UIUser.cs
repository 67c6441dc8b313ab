using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Users
{
    /// <summary>A user of the company file on the user list screen.</summary>
    public class UIUser : UIEntity<IUser>
    {
        private bool _isActive;

        public UIUser()
        {
        }

        public UIUser(IUser user) : base(user)
        {
            _isActive = user.IsActive;
        }

        public string UserName => BusinessObject?.UserName;

        /// <summary>Set on the screen; the change is saved by the controller through PendingStatus.</summary>
        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                _isActive = value;
                OnPropertyChanged(nameof(IsActive));
            }
        }

        public UserStatusUpdateState PendingStatus =>
            BusinessObject == null || _isActive == BusinessObject.IsActive ? UserStatusUpdateState.None
            : _isActive ? UserStatusUpdateState.MakeActive : UserStatusUpdateState.MakeInactive;
    }
}
