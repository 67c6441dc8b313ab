using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.ApplicationServices.CustomEmailContent
{
    /// <summary>The e-mail text written for one saved sale.</summary>
    public interface ICustomEmailContentService : IServiceBase
    {
        /// <summary>The text written for the sale of that kind and id, or null when it takes the default text.</summary>
        ICustomEmailContent GetCustomEmailContent(EmailType emailType, int saleId);
    }
}
