using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;

namespace VALNEVIK.Huxley.API.Services.Core
{
    /// <summary>
    /// Deleting and checking through a service known only by the kind of object it keeps: the
    /// service does it when it can delete or check; a service that cannot delete says so.
    /// </summary>
    public static class BusinessObjectServiceExtensions
    {
        public static void DeleteItem<T>(this IBusinessObjectService<T> service, int id) where T : class
        {
            Deleting(service).DeleteItem(id);
        }

        /// <summary>Deletes only when there are no warnings; otherwise gives them and deletes nothing.</summary>
        public static bool DeleteItem<T>(this IBusinessObjectService<T> service, int id, out IEnumerable<IValidationResult> warnings) where T : class
        {
            return Deleting(service).DeleteItem(id, out warnings);
        }

        /// <summary>Every rule the object breaks; none when the service has no rules to check.</summary>
        public static IEnumerable<IValidationResult> Validate<T>(this IBusinessObjectService<T> service, T item) where T : class
        {
            var validator = service as IValidator;
            return validator == null
                ? Enumerable.Empty<IValidationResult>()
                : validator.Validate(item, Enumerable.Empty<string>());
        }

        private static IDeletingService Deleting<T>(IBusinessObjectService<T> service) where T : class
        {
            var deleting = service as IDeletingService;
            if (deleting == null)
            {
                throw new NotSupportedException(service.GetType().Name + " cannot delete records.");
            }
            return deleting;
        }
    }
}
