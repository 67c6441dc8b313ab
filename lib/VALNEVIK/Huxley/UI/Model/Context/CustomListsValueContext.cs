using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The custom list values screen's context. It keeps one container until it is reset; the
    /// custom lists (the three of each kind, as the custom list service keeps them) are read once,
    /// the values again whenever they are gone through, so saved values show on the next reload.
    /// </summary>
    public class CustomListsValueContext : UIContext, IUIContainerContext
    {
        private ICustomListValueContainer _container;

        public CustomListsValueContext(IUIContext context) : base(context)
        {
        }

        public ICustomListValueContainer GetContainerObject()
        {
            return _container ?? (_container = new CustomListValueContainer
            {
                CustomList = new[] { CustomListType.Customer, CustomListType.Supplier, CustomListType.Employee, CustomListType.Personal, CustomListType.Item }.SelectMany(CreateService<ICustomListService>(false).GetCustomListByType).ToList(),
                CustomListValue = StoredValues()
            });
        }

        private IEnumerable<ICustomListValue> StoredValues()
        {
            foreach (var value in CreateService<ICustomListValueService>(false).GetAllItems())
            {
                yield return value;
            }
        }

        public void ResetContainer()
        {
            _container = null;
        }
    }
}
