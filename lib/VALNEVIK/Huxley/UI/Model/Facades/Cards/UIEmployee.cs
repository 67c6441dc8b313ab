using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards
{
    public class UIEmployee : UIEntity<IEmployee>
    {
        public UIEmployee()
        {
        }

        public UIEmployee(IEmployee employee) : base(employee)
        {
        }
    }
}
