using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities.MPS.ImportAssist;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.MPS.ImportAssist
{
    public class UIPaymentStatement : UIObject<IPaymentStatement>
    {
        public UIPaymentStatement(IPaymentStatement statement) : base(statement)
        {
            PayStatementLineSummary = statement.Lines.Select(l => new UIPaymentStatementLine(l)).ToList();
        }

        public string FileName => BusinessObject.FileName;

        public string LodgementReference => BusinessObject.LodgementReference;

        public IList<UIPaymentStatementLine> PayStatementLineSummary { get; private set; }
    }
}
