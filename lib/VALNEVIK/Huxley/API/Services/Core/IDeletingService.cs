using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;

namespace VALNEVIK.Huxley.API.Services.Core
{
    /// <summary>
    /// Deletes records by id. The overload with warnings deletes only when there are none, and
    /// reports them otherwise.
    /// </summary>
    public interface IDeletingService
    {
        void DeleteItem(int id);
        bool DeleteItem(int id, out IEnumerable<IValidationResult> warnings);
    }
}
