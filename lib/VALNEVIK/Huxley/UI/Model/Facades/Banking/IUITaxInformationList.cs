using System.Collections.Generic;

namespace VALNEVIK.Huxley.UI.Model.Facades.Banking
{
    /// <summary>A transaction whose lines carry tax, as the tax information screen reads it.</summary>
    public interface IUITaxInformationList
    {
        IEnumerable<IUITaxInfomationListItem> GetListItems();
    }
}
