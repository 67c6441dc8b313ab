/*
 * Groups two accounts as a primary and a secondary one, either of which may be unset.
 */
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class AccountPair : IAccountPair
    {
        public IAccount PrimaryAccount { get; set; }
        public IAccount SecondaryAccount { get; set; }
    }
}
