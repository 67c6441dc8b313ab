using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>One bank account an employee's pay goes to, as sent with an onboarding review.</summary>
    public interface ISuperBankDetail
    {
        int AllocationIndex { get; set; }
        string AccountNumberAU { get; set; }
        string AccountName { get; set; }
        string BankNumber { get; set; }
        decimal AllocationAmount { get; set; }
        AllocationType AllocationType { get; set; }
    }
}
