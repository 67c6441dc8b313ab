/*
 * Holds one named whole-number setting of a user, keyed by UserId and Name; a zero Id marks it as
 * new.
 */
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class UserPropertyInt : IUserProperty, IUserPropertyInt
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public int UserId { get; set; }
        public string Name { get; set; }
        public int Value { get; set; }
    }
}
