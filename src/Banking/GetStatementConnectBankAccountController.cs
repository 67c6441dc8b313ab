/*
 * Forwards an online action string to a callback held in EntInfo.Parameters, and does nothing when
 * that callback is absent.
 */
using System;
using VALNEVIK.Huxley.UI.Controllers.Base;

namespace VALNEVIK.Huxley.UI.Controllers.Banking
{
    public class GetStatementConnectBankAccountController : BaseController
    {
        public void ConnectBankAccount(string onlineAction)
        {
            if (EntInfo.Parameters != null)
            {
                if (EntInfo.Parameters.Length == 2)
                {
                    // Only the second of exactly two parameters is used, and only if it is an
                    // Action<string>.
                    if (EntInfo.Parameters[1] is Action<string>)
                    {
                        (EntInfo.Parameters[1] as Action<string>)(onlineAction);
                    }
                }
            }
        }
    }
}
