using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>The kind of record the export of receive money transactions writes; no export of it is stored here.</summary>
    public interface ICashReceiptDetail : IBusinessObject
    {
    }
}
