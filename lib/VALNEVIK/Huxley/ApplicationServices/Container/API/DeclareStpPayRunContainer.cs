using System;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>The declaration of a pay run to the tax office: who declares it, in what role, signed in with what token.</summary>
    public class DeclareStpPayRunContainer
    {
        public Guid PayrunId { get; set; }
        public string AuthToken { get; set; }
        public string DeclarerName { get; set; }
        public string UserRole { get; set; }
    }
}
