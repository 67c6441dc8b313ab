/*
 * Gives the pay slips' advanced filters the employee custom lists, reading them once per context
 * and handing itself over as the container.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The pay slips' advanced filters session: reads the employees' custom lists once.</summary>
    public class PrintPaySlipsAdvancedFiltersContext : UIContext, IPrintPaySlipsAdvancedFiltersContainer
    {
        private IEnumerable<ICustomList> _customLists;

        public PrintPaySlipsAdvancedFiltersContext(IUIContext session) : base(session)
        {
        }

        /// <summary>
        /// The service is called on first access only; later reads reuse that result for the life
        /// of the context.
        /// </summary>
        public IEnumerable<ICustomList> CustomLists => _customLists ?? (_customLists = CreateService<ICustomListService>(false).GetCustomListByType(CustomListType.Employee));

        public IPrintPaySlipsAdvancedFiltersContainer GetContainerObject()
        {
            return this;
        }
    }
}
