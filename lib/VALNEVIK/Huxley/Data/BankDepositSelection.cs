using System.Collections.Generic;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>The transactions last ticked on the prepare bank deposit screen, ticked again when it next opens.</summary>
    public class BankDepositSelection
    {
        public List<int> EventIds { get; set; } = new List<int>();
    }
}
