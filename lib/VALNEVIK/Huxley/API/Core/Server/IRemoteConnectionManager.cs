using System;

namespace VALNEVIK.Huxley.API.Core.Server
{
    /// <summary>The access password of a remote server.</summary>
    public interface IRemoteConnectionManager
    {
        bool RequiresRemoteAccessPassword { get; }
        event EventHandler PasswordReset;
        bool SetRemoteAccessPassword(string password);
    }
}
