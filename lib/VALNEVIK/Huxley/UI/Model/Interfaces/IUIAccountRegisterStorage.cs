using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Interfaces
{
    /// <summary>Where the figures of one row of an account's registers are kept: a month's register, or a year's thirteenth period.</summary>
    public interface IUIAccountRegisterStorage : IUIObject<IAccountRegister>
    {
        int AccountId { get; }
        int Year { get; }
        int Month { get; }
        bool IsPeriod13 { get; }
        decimal Activity { get; }
        decimal Adjustment { get; }
    }
}
