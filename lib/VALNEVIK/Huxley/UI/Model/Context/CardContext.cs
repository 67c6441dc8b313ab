using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The session of a card screen: for an employee, the payroll details and this payroll year's pay history.</summary>
    public class CardContext : UIChildContext, ICardContext
    {
        private CardContainer _container;
        private int _employeeId;

        public CardContext(IUIContext session) : base(session)
        {
        }

        /// <summary>The container of the employee card of that id, kept until reset.</summary>
        public ICardContainer GetContainerObject(int employeeId)
        {
            if (_container == null || _employeeId != employeeId)
            {
                _employeeId = employeeId;
                _container = new CardContainer
                {
                    EmployeePayrollCategoryRegisters = CreateService<IIntEmployeePayrollDetailsService>(false).GetCalculatedPayHistory(employeeId, 0),
                    IsStpPhase2 = IsStpPhase2,
                };
            }
            return _container;
        }

        public ICardContainer GetContainerObject()
        {
            return GetContainerObject(_employeeId);
        }

        public void ResetContainer()
        {
            _container = null;
        }

        /// <summary>The stored payroll details of the employee card of that id; none when the employee has none.</summary>
        public IEmployeePayrollDetails GetEmployeePayrollDetails(int employeeId)
        {
            var service = CreateService<IIntEmployeePayrollDetailsService>(false);
            foreach (var details in service.GetAllItems())
            {
                if (details.EmployeeId == employeeId)
                {
                    return details;
                }
            }
            return null;
        }
    }
}
