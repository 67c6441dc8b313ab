/*
 * Finds the custom email text saved for one sale and email type, returning a copy, or null when
 * there is none.
 */
using System.Linq;
using VALNEVIK.Huxley.API.ApplicationServices.CustomEmailContent;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    public class CustomEmailContentService : ICustomEmailContentService
    {
        private readonly CompanyFileDatabase _database;

        public CustomEmailContentService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public ICustomEmailContent GetCustomEmailContent(EmailType emailType, int saleId)
        {
            var content = _database.Table<CustomEmailContent>().FirstOrDefault(c => c.EmailType == emailType && c.SaleId == saleId);
            // When no row matches, null is returned without calling Copy; when several rows match,
            // the first in table order is used.
            return content == null ? null : _database.Copy(content);
        }
    }
}
