/*
 * Exposes the checkable items that a banking controller reports as checked.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Controllers.Banking
{
    public interface ICheckedItemController
    {
        IEnumerable<IUICheckable> CheckedItems { get; }
    }
}
