namespace VALNEVIK.Huxley.Utilities.Async
{
    /// <summary>The result of a background call that gives nothing back.</summary>
    public struct VoidType
    {
    }
}
