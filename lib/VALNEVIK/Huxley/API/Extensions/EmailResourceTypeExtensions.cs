using VALNEVIK.Huxley.API.Entities.Notification;

namespace VALNEVIK.Huxley.API.Extensions
{
    public static class EmailResourceTypeExtensions
    {
        /// <summary>Whether the online service makes the document's PDF itself, from the record, when it sends the e-mail.</summary>
        public static bool OnlineEmailWithOnDemandPdfGeneration(this EmailResourceType resourceType)
        {
            return resourceType == EmailResourceType.HTMLInvoiceTemplate;
        }
    }
}
