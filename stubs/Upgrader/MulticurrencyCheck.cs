// Stands in for the older-format upgrader's multicurrency scan (see UpgradeUtility.cs): it can
// read no older-format file, so a scan fails with the upgrader's error and counts nothing.
using System.Collections.Generic;
using System.Threading;

namespace VALNEVIK.Huxley.UpgradeUtility.Multicurrency
{
    public class MulticurrencyCheck : IMulticurrencyCheck
    {
        private readonly string _fileName;

        public MulticurrencyCheck(string fileName, CancellationToken cancellationToken)
        {
            _fileName = fileName;
        }

        public IDictionary<MulticurrencyReport, int> Result { get; } = new Dictionary<MulticurrencyReport, int>();

        public string CurrencyCodeErrors => string.Empty;

        public double TimeTaken => 0;

        public void ScanFile()
        {
            throw UpgradeUtility.CannotRead(_fileName);
        }

        public void Dispose()
        {
        }
    }
}
