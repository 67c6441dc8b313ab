namespace VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts
{
    /// <summary>The online service's answer when it has no such company file.</summary>
    public class CompanyFileNotFoundFault
    {
    }
}
