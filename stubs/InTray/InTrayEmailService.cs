// Stands in for the online service that gives each company file an e-mail address that documents
// can be sent to for its in tray. It cannot be reached here, so no company file has an address.
namespace VALNEVIK.Huxley.Stubs
{
    public class InTrayEmailService
    {
        public string GetAddress(string companyFileName)
        {
            return null;
        }

        public string RenewAddress(string companyFileName)
        {
            return null;
        }
    }
}
