namespace VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts
{
    /// <summary>The online service's answer when someone else has the company file checked out.</summary>
    public class CompanyFileAlreadyCheckedOutFault
    {
    }
}
