/*
 * Sets a remote access password on a server passed to the prompt as its first entry parameter,
 * which may be either a server business object or its UI wrapper.
 */
#region Using Directives . . .
using VALNEVIK.Huxley.API.Core.Server;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
#endregion

namespace VALNEVIK.Huxley.UI.Controllers.DatabaseSelection
{
    public class RemotePasswordPromptController : BaseController
    {
        /// <summary>
        /// Unwraps a UIHuxleyServer to its BusinessObject. Any other or missing first parameter
        /// gives null.
        /// </summary>
        private IHuxleyServer HuxleyServer
        {
            get
            {
                if (EntInfo.Parameters != null)
                {
                    if (EntInfo.Parameters.Length > 0)
                    {
                        if (EntInfo.Parameters[0] is IHuxleyServer)
                            return EntInfo.Parameters[0] as IHuxleyServer;
                        if (EntInfo.Parameters[0] is UIHuxleyServer)
                            return (EntInfo.Parameters[0] as UIHuxleyServer).BusinessObject;
                    }
                }
                return null;
            }
        }

        public bool SetPassword(string password)
        {
            var server = HuxleyServer;
            // Returns false without calling the server when no server was passed; otherwise
            // returns the connection manager's result.
            return server != null && server.RemoteConnectionManager.SetRemoteAccessPassword(password);
        }

    }
}
