using VALNEVIK.Huxley.VersionIndependent.Utilities;

namespace VALNEVIK.Huxley.API.Services.SendToAccountant
{
    /// <summary>
    /// Delegate type of the progress event, carrying percent-complete arguments.
    /// </summary>
    public delegate void SendToAccountantProgress(object sender, PercentCompleteEventArgs e);
}
