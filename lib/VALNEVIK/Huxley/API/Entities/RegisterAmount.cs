/*
 * Wraps a register amount as a nullable decimal, so "no value" stays distinct from zero.
 */
namespace VALNEVIK.Huxley.API.Entities
{
    public class RegisterAmount
    {
        public decimal? Value { get; set; }
    }
}
