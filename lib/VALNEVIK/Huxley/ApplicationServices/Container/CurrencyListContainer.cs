/*
 * Holds the local currency code and name beside a settable list of currencies; all three are null
 * until assigned.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class CurrencyListContainer : ICurrencyListContainer
    {
        public string LocalCurrencyCode { get; set; }
        public string LocalCurrencyName { get; set; }
        public IList<ICurrency> CurrencyList { get; set; }
    }
}
