/*
 * Gives the local currency code and name with a settable list of currencies.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>
    /// All three members are settable, so the local currency can be changed along with the list.
    /// </summary>
    public interface ICurrencyListContainer : IObjectContainer
    {
        string LocalCurrencyCode { get; set; }
        string LocalCurrencyName { get; set; }
        IList<ICurrency> CurrencyList { get; set; }
    }
}
