using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.MPS.ImportAssist;

namespace VALNEVIK.Huxley.Data
{
    public class PaymentStatement : IPaymentStatement
    {
        public string FileName { get; set; }
        public string LodgementReference { get; set; }
        public IList<IPaymentStatementLine> Lines { get; set; } = new List<IPaymentStatementLine>();
    }
}
