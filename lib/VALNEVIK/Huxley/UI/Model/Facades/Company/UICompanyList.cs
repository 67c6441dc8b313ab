/*
 * Typed list of company wrappers that adds nothing to its base; the second constructor hands the
 * company entities to the base list.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Company
{
    public class UICompanyList : UIEntityList<UICompany, ICompany>
    {
        public UICompanyList()
        {
        }

        public UICompanyList(IEnumerable<ICompany> companies) : base(companies)
        {
        }
    }
}
