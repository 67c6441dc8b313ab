using System;
using System.Collections.Generic;

namespace VALNEVIK.Huxley.UpgradeUtility.Multicurrency
{
    /// <summary>Scans an older-format company file for the multicurrency records the online file cannot take.</summary>
    public interface IMulticurrencyCheck : IDisposable
    {
        void ScanFile();
        IDictionary<MulticurrencyReport, int> Result { get; }
        string CurrencyCodeErrors { get; }
        double TimeTaken { get; }
    }
}
