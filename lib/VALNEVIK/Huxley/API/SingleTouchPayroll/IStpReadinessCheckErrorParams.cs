namespace VALNEVIK.Huxley.API.SingleTouchPayroll
{
    /// <summary>What a readiness check error is about: its message and the kind of problem.</summary>
    public interface IStpReadinessCheckErrorParams
    {
        string Error { get; }
        string Kind { get; }
    }
}
