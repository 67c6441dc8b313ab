using System.Collections.Generic;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>The tax of a line, one component for each tax code it is taxed under.</summary>
    public class UITaxTransaction
    {
        public UITaxTransaction(params UITaxTransactionComponent[] components)
        {
            Component = new List<UITaxTransactionComponent>(components);
        }

        public List<UITaxTransactionComponent> Component { get; }
    }
}
