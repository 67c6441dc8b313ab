namespace VALNEVIK.Huxley.PresentationDomain.Constants
{
    /// <summary>Why a timesheet line could not be deleted; None when it could.</summary>
    public enum ValidationCodes
    {
        None,
    }
}
