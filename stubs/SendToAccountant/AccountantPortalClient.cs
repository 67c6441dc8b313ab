// Stand-in for the accountant's online portal, which takes a packed company file for a linked
// accountant. It can't be reached here, so nothing is ever sent.
using System;

namespace VALNEVIK.Huxley.Services.Entities
{
    public class AccountantPortalClient
    {
        public void Send(string entityId, int accountantCardId, string myeFileName)
        {
            throw new InvalidOperationException("The accountant's online portal cannot be reached, so " + myeFileName + " was not sent.");
        }
    }
}
