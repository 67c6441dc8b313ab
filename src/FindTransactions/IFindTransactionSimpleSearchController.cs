/*
 * Simple transaction search controller. It builds card type combo box items as pairs of an enum
 * value and its display text.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Model.Lookup;

namespace VALNEVIK.Huxley.UI.Controllers.FindTransactions
{
    public interface IFindTransactionSimpleSearchController : IController
    {
        List<KeyValuePair<System.Enum, string>> GenerateCardTypeComboBoxDataSource();
    }
}
