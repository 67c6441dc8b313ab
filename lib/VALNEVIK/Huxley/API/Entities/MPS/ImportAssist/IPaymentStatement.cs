using System.Collections.Generic;

namespace VALNEVIK.Huxley.API.Entities.MPS.ImportAssist
{
    /// <summary>A payment statement file read in: the payments a provider lodged for the company.</summary>
    public interface IPaymentStatement
    {
        string FileName { get; set; }
        string LodgementReference { get; set; }
        IList<IPaymentStatementLine> Lines { get; }
    }
}
