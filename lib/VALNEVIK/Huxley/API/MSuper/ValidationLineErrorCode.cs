namespace VALNEVIK.Huxley.API.MSuper
{
    /// <summary>Why the super payment service refused a line of a batch.</summary>
    public enum ValidationLineErrorCode
    {
        InactiveEsa = 1,
    }
}
