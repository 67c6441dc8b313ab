namespace VALNEVIK.Huxley.API.ValueObjects
{
    /// <summary>Why an employment termination payment is paid, as the tax office codes it.</summary>
    public enum EtpCodeType
    {
        R,
        O,
        S,
        P,
        D,
        B,
        N,
        T,
        Q,
        E,
        F,
        G,
        H,
        I,
        J,
        K,
    }
}
