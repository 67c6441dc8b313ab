// Stand-in for the detection of other running copies of the program through their main windows,
// which needs the Windows window messaging this host lacks. No other copy is reachable, so none is
// found signed in as another user and there is none to sign out.
using System;

namespace VALNEVIK.Huxley.UI.Framework.OAuth
{
    public class UserSwitchDetector
    {
        private readonly IntPtr _mainWindowHandle;

        public UserSwitchDetector(IntPtr mainWindowHandle)
        {
            _mainWindowHandle = mainWindowHandle;
        }

        public bool HasDifferentUserInOtherInstance(string userName)
        {
            return false;
        }

        public void SignOutOtherInstances(string message)
        {
        }
    }
}
