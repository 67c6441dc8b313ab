using System.Collections;
using System.Collections.Generic;
using VALNEVIK.Huxley.UI.Model.Facades.Events;

namespace VALNEVIK.Huxley.UI.Model.Facades.Banking
{
    /// <summary>
    /// A transaction's tax by tax code, keyed by the code's id. A debit line's tax counts as paid
    /// and a credit line's as collected; tax on the other side of a line (a refund) counts against.
    /// </summary>
    public class UITaxInfomationList : IEnumerable<UITaxInfomation>
    {
        private readonly Dictionary<int, UITaxInfomation> _rows = new Dictionary<int, UITaxInfomation>();

        public UITaxInfomationList(IUITaxInformationList source)
        {
            foreach (var item in source.GetListItems())
            {
                var line = item as UIGeneralAccountingEventLine;
                var sign = line != null && line.IsCredit != line.IsCollected ? -1 : 1;
                foreach (var component in item?.TaxComponents ?? new UITaxTransactionComponent[0])
                {
                    UITaxInfomation row;
                    if (!_rows.TryGetValue(component.LinkedTaxCode.Id, out row))
                    {
                        _rows.Add(component.LinkedTaxCode.Id, row = new UITaxInfomation(component.LinkedTaxCode));
                    }
                    row.AppendAmounts(component.TaxBasisAmount * sign, (component.TaxBasisAmount + component.Amount) * sign, component.Amount * sign);
                }
            }
        }

        public UITaxInfomation this[int taxCodeId] => _rows[taxCodeId];

        public IEnumerable<int> Keys => _rows.Keys;

        public IEnumerable<UITaxInfomation> Values => _rows.Values;

        public IEnumerator<UITaxInfomation> GetEnumerator() => _rows.Values.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
