namespace VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts
{
    /// <summary>The online service's answer when the signed-in user may not do this.</summary>
    public class AuthorizationFault
    {
    }
}
