/*
 * Maps integer keys to decimal balances in a settable dictionary that starts null.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class ESAAccountsContainer : IESAAccountsContainer
    {
        public Dictionary<int, decimal> AccountBalance { get; set; }
    }
}
