using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.ApplicationServices.Container
{
    /// <summary>The In Tray: documents received into the company file, waiting to be used in a transaction.</summary>
    public interface IInTrayContainerService : IServiceBase
    {
        int GetInTrayDocumentsCount();
    }
}
