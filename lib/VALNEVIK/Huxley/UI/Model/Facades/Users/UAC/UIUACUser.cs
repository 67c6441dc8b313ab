/*
 * Plain data holder for one user on the access screens, with no change notification. New users
 * start active with an empty role list.
 */
using System.Collections.Generic;

namespace VALNEVIK.Huxley.UI.Model.Facades.Users.UAC
{
    /// <summary>A user as listed and edited on the user access screens.</summary>
    public class UIUACUser
    {
        public int Id { get; set; }
        public string UserName { get; set; }
        public bool IsActive { get; set; } = true;

        /// <summary>
        /// Inverse of IsActive backed by the same state, so setting either one updates the other.
        /// </summary>
        public bool IsInActive
        {
            get { return !IsActive; }
            set { IsActive = !value; }
        }

        public bool IsReadOnly { get; set; }
        public IList<int> RoleIds { get; set; } = new List<int>();
        public string EmailAddress { get; set; }
        public string MydotIdentity { get; set; }
        public bool IsAdvisor { get; set; }
        public bool IsOnlineAdministrator { get; set; }
    }
}
