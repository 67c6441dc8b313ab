using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.SendToAccountant;

namespace VALNEVIK.Huxley.API.Services.Helpers.SendToAccountant
{
    /// <summary>Makes the send-to-accountant settings and packs the company file and reports to send.</summary>
    public interface ISendToAccountantServiceHelper : IServiceBase
    {
        ISendToAccountantSettings GetNewSendToAccountantSettings();
        void CompressFiles(SendToAccountantOption informationRequired, string folder, string myeFileName, bool save);
        void CompressReports(string folder, string zipFileName, bool save);
    }
}
