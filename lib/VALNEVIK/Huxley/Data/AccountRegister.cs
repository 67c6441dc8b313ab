/*
 * Records one account's activity and adjustment for a single month, and builds two new views of
 * those figures each time they are read.
 */
using Newtonsoft.Json;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class AccountRegister : IAccountRegister
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public int AccountId { get; set; }
        public int Year { get; set; }
        public int Month { get; set; }
        public decimal Activity { get; set; }
        public decimal Adjustment { get; set; }

        /// <summary>
        /// Both views are computed on read and kept out of JSON; with activity 100 and adjustment
        /// -15 the register value is 85.
        /// </summary>
        [JsonIgnore]
        public RegisterAmount Register => new RegisterAmount { Value = Activity + Adjustment };

        [JsonIgnore]
        public RegisterPeriodAmounts Register13Period => new RegisterPeriodAmounts { Activity = Activity, Adjustment = Adjustment };
    }
}
