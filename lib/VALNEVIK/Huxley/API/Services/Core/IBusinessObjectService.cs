/*
 * Sets the common contract for one reference type: fetch by id or all, get a blank item, and
 * insert or update it. Each write returns an item.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;

namespace VALNEVIK.Huxley.API.Services.Core
{
    /// <summary>Reads and writes one kind of business object in the company file.</summary>
    public interface IBusinessObjectService<T> : IServiceBase where T : class
    {
        T GetItemById(int id);
        IEnumerable<T> GetAllItems();
        T GetNewItem();
        T InsertItem(T item);
        /// <summary>
        /// The out overloads also return validation results; the plain ones return only the item.
        /// </summary>
        T InsertItem(T item, out IEnumerable<IValidationResult> results);
        T UpdateItem(T item);
        T UpdateItem(T item, out IEnumerable<IValidationResult> results);
    }
}
