/*
 * Supplies the superannuation choice print form. The employee custom lists are read from the
 * custom list service the first time CustomList is read, then kept in a field for this context's
 * life. GetContainerObject hands back the context itself as the form's container.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The superannuation choice filters' session: reads the employees' custom lists once.</summary>
    public class PrintSuperannuationChoiceContext : UIContext, IPrintSuperannuationChoiceFormContainer
    {
        private IEnumerable<ICustomList> _customLists;

        public PrintSuperannuationChoiceContext(IUIContext session) : base(session)
        {
        }

        /// <summary>
        /// The service is called only while the field is null, so an empty result is kept and not
        /// fetched again.
        /// </summary>
        public IEnumerable<ICustomList> CustomList => _customLists ?? (_customLists = CreateService<ICustomListService>(false).GetCustomListByType(CustomListType.Employee));

        public IPrintSuperannuationChoiceFormContainer GetContainerObject()
        {
            return this;
        }
    }
}
