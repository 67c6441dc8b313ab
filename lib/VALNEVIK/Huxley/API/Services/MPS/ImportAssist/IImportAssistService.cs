using System.IO;
using VALNEVIK.Huxley.API.Entities.MPS.ImportAssist;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.MPS.ImportAssist
{
    public interface IImportAssistService : IServiceBase
    {
        /// <summary>Reads a payment statement and matches each payment to the invoice or order it names.</summary>
        IPaymentStatement ImportAssistStatement(Stream data);
    }
}
