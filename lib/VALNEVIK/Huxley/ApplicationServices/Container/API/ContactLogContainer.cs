using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>
    /// Wraps one contact log, which the constructor sets and can later be replaced.
    /// </summary>
    public class ContactLogContainer : IContactLogContainer
    {
        public ContactLogContainer(IContactLog contactLog)
        {
            ContactLog = contactLog;
        }

        public IContactLog ContactLog { get; set; }
    }
}
