using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.Presentation.API
{
    /// <summary>The service the print and e-mail screens are built over; their rows come from their screen contexts.</summary>
    public interface IPresentationPrintEmailService : IServiceBase
    {
    }
}
