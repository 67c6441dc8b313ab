/*
 * Describes one employee error from a readiness check, with a card id, a kind and a readable
 * message.
 */
namespace VALNEVIK.Huxley.API.SingleTouchPayroll
{
    /// <summary>A readiness check error about an employee's details.</summary>
    public class StpReadinessCheckEmployeeErrorParams : IStpReadinessCheckErrorParams
    {
        public int CardId { get; set; }
        public string Name { get; set; }
        public string Error { get; set; }
        public string Kind { get; set; }

        /// <summary>
        /// Name "A" with Error "B" gives "A: B"; a null Name turns into an empty string, which
        /// gives ": B".
        /// </summary>
        public override string ToString() => Name + ": " + Error;
    }
}
