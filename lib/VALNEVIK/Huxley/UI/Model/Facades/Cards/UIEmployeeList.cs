/*
 * Typed list of employee facades over employee business objects; all behaviour comes from the base
 * list.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards
{
    public class UIEmployeeList : UIObjectList<UIEmployee, IEmployee>
    {
        public UIEmployeeList()
        {
        }

        public UIEmployeeList(IEnumerable<IEmployee> employees) : base(employees)
        {
        }
    }
}
