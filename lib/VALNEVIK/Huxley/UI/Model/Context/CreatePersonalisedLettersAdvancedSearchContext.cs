/*
 * Gives the letters and labels search the custom lists of customers, suppliers, employees and
 * personal cards, read through the custom list service.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The session of the letters and labels search: the custom lists of each card kind.</summary>
    public class CreatePersonalisedLettersAdvancedSearchContext : UIContext
    {
        /// <summary>
        /// Null until GetContainerObject first runs.
        /// </summary>
        private ICreatePersonalisedLettersAdvancedSearchContainer _container;

        public CreatePersonalisedLettersAdvancedSearchContext(IUIContext session) : base(session)
        {
        }

        public ICreatePersonalisedLettersAdvancedSearchContainer GetContainerObject()
        {
            // The container is built on the first call only. Later calls return the same
            // container, so lists changed after that are not reloaded by this context.
            if (_container == null)
            {
                var lists = CreateService<ICustomListService>();
                _container = new CreatePersonalisedLettersAdvancedSearchContainer
                {
                    CustomerCustomLists = lists.GetCustomListByType(CustomListType.Customer),
                    SupplierCustomLists = lists.GetCustomListByType(CustomListType.Supplier),
                    EmployeeCustomLists = lists.GetCustomListByType(CustomListType.Employee),
                    PersonalCustomLists = lists.GetCustomListByType(CustomListType.Personal)
                };
            }
            return _container;
        }
    }
}
