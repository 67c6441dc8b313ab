using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities.TimeBilling
{
    public interface IActivity : IAggregateRoot
    {
        string Identifier { get; set; }
        string Name { get; set; }
        ActivityUnit UnitType { get; set; }
        ActivityUnit ActivityUnitType { get; }
        decimal Rate { get; set; }
        bool IsChargeable { get; set; }
        bool IsVisible { get; set; }
        int? IncomeAccountId { get; set; }
        int? SoldTaxCodeId { get; set; }
        string UnitDescription { get; set; }
    }
}
