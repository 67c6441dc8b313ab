using System.Collections.Generic;

namespace VALNEVIK.Huxley.UI.Resources
{
    public static class StatesOfAustraliaResourceHelper
    {
        /// <summary>The states and territories of Australia, as addresses write them.</summary>
        public static List<string> ValidStatesOfAustralia => new List<string> { "ACT", "NSW", "NT", "QLD", "SA", "TAS", "VIC", "WA" };
    }
}
