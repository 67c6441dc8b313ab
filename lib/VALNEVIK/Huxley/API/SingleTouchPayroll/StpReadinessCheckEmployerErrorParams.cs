namespace VALNEVIK.Huxley.API.SingleTouchPayroll
{
    /// <summary>A readiness check error about the business's own details.</summary>
    public class StpReadinessCheckEmployerErrorParams : IStpReadinessCheckErrorParams
    {
        public string Error { get; set; }
        public string Kind { get; set; }

        public override string ToString() => Error;
    }
}
