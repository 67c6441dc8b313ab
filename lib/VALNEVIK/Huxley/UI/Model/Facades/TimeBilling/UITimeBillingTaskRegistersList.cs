using System.Collections.Generic;

namespace VALNEVIK.Huxley.UI.Model.Facades.TimeBilling
{
    /// <summary>An activity's registers, one entry per financial year.</summary>
    public class UITimeBillingTaskRegistersList : List<UITimeBillingTaskRegisters>
    {
    }
}
