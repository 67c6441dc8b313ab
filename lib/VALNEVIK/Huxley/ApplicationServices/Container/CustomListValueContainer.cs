/*
 * Holds custom lists and their values as two separate sequences; nothing here ties a value to its
 * list.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class CustomListValueContainer : ICustomListValueContainer
    {
        public IEnumerable<ICustomList> CustomList { get; set; }
        public IEnumerable<ICustomListValue> CustomListValue { get; set; }
    }
}
