/*
 * Carries one status text for upload progress events; the coordinator uses the one-argument
 * constructor, and the setter also allows the parameterless form.
 */
using System;

namespace VALNEVIK.Huxley.UI.Controllers.Sync
{
    public class LocalToCloudArgs : EventArgs
    {
        private string _statusMessage;

        public string StatusMessage
        {
            get { return _statusMessage; }
            set { _statusMessage = value; }
        }

        public LocalToCloudArgs()
        {
        }

        public LocalToCloudArgs(string statusMessage)
        {
            _statusMessage = statusMessage;
        }
    }
}
