using System.Linq;

namespace VALNEVIK.Huxley.Utilities.Codecs
{
    public static class CheckSumUtility
    {
        /// <summary>Two digits that let a fingerprint read out by phone be checked: its character codes weighted by place, modulo 97.</summary>
        public static string GetFingerprintCheckSum(string fingerprint)
        {
            var sum = (fingerprint ?? string.Empty).Select((c, i) => c * (i + 1)).Sum();
            return (sum % 97).ToString("00");
        }
    }
}
