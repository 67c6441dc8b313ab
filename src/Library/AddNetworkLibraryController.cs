/*
 * Supplies the server address for adding a network library, or for editing one passed as the first
 * entry parameter, and tests whether a library service answers at that address. A handler on the
 * context's decorator-faulting event is subscribed after initialization and removed in Cleanup.
 * For network exceptions of interest, it suppresses the usual error handling and records in
 * _versionMismatch whether the failure was a version exception. TestConnection reads that flag,
 * along with its own check of the caught exception, to choose a failure reason, then clears it.
 */
using System;
using System.Linq;

using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Framework.BusinessServices;
using VALNEVIK.Huxley.UI.Framework.Utilities;
using VALNEVIK.Huxley.UI.Model.Facades.Library;
using VALNEVIK.Huxley.UI.Controllers.Helpers;

namespace VALNEVIK.Huxley.UI.Controllers.Library
{
    public class AddNetworkLibraryController : VALNEVIK.Huxley.UI.Controllers.Base.BaseControllerBusinessObject<UILibraryServerAddress, UINetworkLocation>
    {
        /// <summary>
        /// Shared between the fault handler and TestConnection; true means the last failure was a
        /// version mismatch, and TestConnection sets it back to false before returning.
        /// </summary>
        public bool _versionMismatch = false;

        public override UILibraryServerAddress GetDataObject()
        {
            if (EditingExistingLibrary)
            {
                // Editing returns a copy holding Name, Address and Port, so changes to the
                // returned object leave the passed instance as it was; that instance is kept in
                // OriginalServerAddress.
                if (this.EntInfo.Parameters[0] is UILibraryServerAddress server)
                {
                    OriginalServerAddress = server;
                    return new UILibraryServerAddress()
                    {
                        Name = server.Name,
                        Address = server.Address,
                        Port = server.Port
                    };
                }
            }

            // A new address has only its port set, taken from GetLocalServerLocatorPortNumber.
            return new UILibraryServerAddress()
            {
                Port = ClientNetworkHelper.GetLocalServerLocatorPortNumber()
            };
        }

        public UILibraryServerAddress OriginalServerAddress { get; private set; }

        #region Overriden Methods

        protected override void OnAfterInitializedController()
        {
            // Paired with the unsubscription in Cleanup, so the handler is attached only while the
            // controller is initialized.
            Context.OnDecoratorFaulting += Context_OnDecoratorFaulting;
            base.OnAfterInitializedController();
        }

        private void Context_OnDecoratorFaulting(object sender, VALNEVIK.Huxley.UI.API.Base.DecoratorFaultingArgs e)
        {
            // Exceptions the processor does not flag fall through to the standard fault handling
            // untouched.
            if (!NetworkOperationExceptionProcessor.ExceptionIsOfInterest(e.FaultArgs.Exception))
                return;

            _versionMismatch = e.FaultArgs.Exception is VALNEVIK.Huxley.API.HuxleyVersionException;

            //Don't display the standard error dialog.
            e.FaultArgs.ContinuationAction = VALNEVIK.Huxley.UI.API.Base.DecoratorFaultContinuationAction.AbortUnitOfWork;
            // Cancelling with AbortUnitOfWork ends the faulting unit of work without the standard
            // error dialog; only the flag set above records what kind of failure it was.
            e.Cancel = true;
        }

        protected override void Cleanup()
        {
            // Context may be null at cleanup, in which case there is nothing to unsubscribe from.
            if (this.Context != null)
            {
                this.Context.OnDecoratorFaulting -= Context_OnDecoratorFaulting;
            }
            base.Cleanup();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Builds a fresh address from the given values without validating them.
        /// </summary>
        public UILibraryServerAddress GetNewResult(string name, string address, int port)
        {
            return new UILibraryServerAddress()
            {
                Name = name,
                Address = address,
                Port = port
            };
        }

        public NetworkOperationExceptionProcessor.FailedConnectionReason TestConnection(UILibraryServerAddress server)
        {
            var reason = NetworkOperationExceptionProcessor.FailedConnectionReason.None;

            // Any exception from creating the service or from the probe call counts as a failed
            // connection; success leaves the reason at None.
            try
            {
                var serverInfo = Context.CreateLibraryService(server.Address, server.Port);
                serverInfo.GetServerRootpath();// Make a call to the service in order to verify it works
            }
            catch (Exception ex)
            {
                // An application exception carrying this exception code is treated as a version
                // mismatch, the same as a version exception seen earlier by the fault handler.
                if (ex is VALNEVIK.Huxley.API.HuxleyApplicationException huxleyApplicationException &&
                    (int)huxleyApplicationException.ExceptionCode == 100031)
                {
                    _versionMismatch = true;
                }
                reason = _versionMismatch ? NetworkOperationExceptionProcessor.FailedConnectionReason.VersionMismatch : NetworkOperationExceptionProcessor.FailedConnectionReason.NoEndpoint;
            }

            // Reset after success and failure alike, so a mismatch found in one test does not
            // carry over into the next.
            _versionMismatch = false;

            return reason;
        }

        public bool EditingExistingLibrary
        {
            get
            {
                // Null or empty parameters both mean a new library is being added; only a server
                // address in the first slot means editing.
                return this.EntInfo.Parameters != null && this.EntInfo.Parameters.Any() && this.EntInfo.Parameters[0] is UILibraryServerAddress;
            }
        }

        #endregion
    }
}
