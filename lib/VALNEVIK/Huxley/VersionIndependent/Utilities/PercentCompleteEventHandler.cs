namespace VALNEVIK.Huxley.VersionIndependent.Utilities
{
    /// <summary>Reports how far a long operation has come.</summary>
    public delegate void PercentCompleteEventHandler(object sender, PercentCompleteEventArgs e);
}
