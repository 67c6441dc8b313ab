/*
 * Presents an imported payment statement read-only, reading each header field from the wrapped
 * IPaymentStatement on every access. Its lines appear twice. Lines gives the entity lines
 * themselves, while PayStatementLineSummary holds UIPaymentStatementLine wrappers built once in
 * the constructor.
 */
using System;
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
            // Built only here, so lines added to the statement later show in Lines but not in this
            // summary. A null statement.Lines makes Select throw.
            PayStatementLineSummary = statement.Lines.Select(l => new UIPaymentStatementLine(l)).ToList();
        }

        public string FileName => BusinessObject.FileName;

        public string LodgementReference => BusinessObject.LodgementReference;

        public string StatementReference => BusinessObject.StatementReference;
        public string PayeeNumber => BusinessObject.PayeeNumber;
        public DateTime AdviceDate => BusinessObject.AdviceDate;
        public DateTime DepositDate => BusinessObject.DepositDate;
        public decimal TransactionAmount => BusinessObject.TransactionAmount;
        public string BankAccount => BusinessObject.BankAccount;
        public string BSB => BusinessObject.BSB;
        public string CompanyName => BusinessObject.CompanyName;
        public string CompanyAddress => BusinessObject.CompanyAddress;

        public IList<IPaymentStatementLine> Lines => BusinessObject.Lines;

        public IList<UIPaymentStatementLine> PayStatementLineSummary { get; private set; }
    }
}
