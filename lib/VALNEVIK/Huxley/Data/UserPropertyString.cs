/*
 * Holds one named text setting of a user; SynchroniseCards reads its Value as the contact property
 * a custom field goes to.
 */
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class UserPropertyString : IUserProperty, IUserPropertyString
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public int UserId { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
