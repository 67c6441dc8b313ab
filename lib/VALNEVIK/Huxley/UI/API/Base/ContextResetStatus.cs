namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>Whether a screen's session reads its container afresh the next time it is asked for it.</summary>
    public enum ContextResetStatus
    {
        NoReset,
        ForceReset,
        Account,
        On = ForceReset,
        Off = NoReset
    }
}
