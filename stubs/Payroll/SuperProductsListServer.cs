// Stand-in for the online superannuation fund product list and the online business register (ABN)
// lookup: neither server can be reached here, so the list never loads and every lookup fails.
using System;
using VALNEVIK.Huxley.Utilities.ARLive.ABN;

namespace VALNEVIK.Huxley.Stubs.Payroll
{
    public static class SuperProductsListServer
    {
        public static void Load()
        {
            throw new InvalidOperationException("The superannuation fund list service cannot be reached.");
        }

        public static AbnOnLineInformation LookUpAbn(string abn)
        {
            return new AbnOnLineInformation { Status = AbnOnLineStatus.ErrorDuringWebScrape };
        }
    }
}
