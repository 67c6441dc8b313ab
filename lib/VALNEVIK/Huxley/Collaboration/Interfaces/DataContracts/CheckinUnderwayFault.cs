namespace VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts
{
    /// <summary>The online service's answer when the company file is being checked in.</summary>
    public class CheckinUnderwayFault
    {
    }
}
