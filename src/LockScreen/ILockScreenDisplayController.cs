/*
 * Lock screen enums: a two-way authentication result and three button identifiers.
 */
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Controllers.LockScreen
{
	public enum LockScreenAuthenticationResult
	{
		Successful,
		Unsuccessful
	}

	public enum LockScreenButton
	{
		LogBackIn,
		LogInAsDifferentUser,
		ExitAccountRight
	}

}
