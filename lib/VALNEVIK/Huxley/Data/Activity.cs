using VALNEVIK.Huxley.API.Entities.TimeBilling;

namespace VALNEVIK.Huxley.Data
{
    public class Activity : IActivity
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public string Identifier { get; set; }
        public string Name { get; set; }
        public ActivityUnit UnitType { get; set; }
        public decimal Rate { get; set; }
        public bool IsChargeable { get; set; } = true;
        public bool IsVisible { get; set; } = true;
        public int? IncomeAccountId { get; set; }
        public int? SoldTaxCodeId { get; set; }
        public string UnitDescription { get; set; }
    }
}
