/*
 * Drives an authorisation-code form. The entered code lives in the base class's DataRecord, and
 * the controller tells the view when processing becomes possible. It passes the code to an
 * IAuthorisationProcessor for verification, or asks that processor to resend the code. The
 * processor comes from the internal constructor or, on first use, from EntInfo's first parameter.
 * Each failure is shown in a message box, handed to a caller callback, or rethrown.
 */
using System;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Authorisation.ARLive;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities.Reflection;
using VALNEVIK.ARLive.Dynamic;

namespace VALNEVIK.Huxley.UI.Controllers.Authorisation.ARLive
{
    public class AuthorisationCodeController : BaseControllerBusinessObject<IAuthorisationCode, UIAuthorisationCode>
    {
        private IAuthorisationProcessor _authorisationProcessor;
        private readonly IMessageBoxAlert _messageBoxAlert;

        /// <summary>
        /// Uses a real message box and leaves the processor null, so the AuthorisationProcessor
        /// getter resolves it on first use.
        /// </summary>
        public AuthorisationCodeController() : this(new MessageBoxAlert(), null)
        { }

        internal AuthorisationCodeController(IMessageBoxAlert messageBoxAlert, IAuthorisationProcessor authorisationProcessor)
        {
            _messageBoxAlert = messageBoxAlert;
            _authorisationProcessor = authorisationProcessor;
        }

        public override IAuthorisationCode GetDataObject()
        {
            return ARLiveDynamicType<IAuthorisationCode>.NewInstance();
        }

        protected override void OnUIModelPropertyChanged(UIPropertyChangedEventArgs e)
        {
            base.OnUIModelPropertyChanged(e);
            // Only changes raised by the DataRecord itself are forwarded. Events from other
            // objects in the UI model stop after the base handling.
            if (e.ChangedObject.Equals(DataRecord))
            {
                OnDataRecordChanged(e.PropertyName);
            }
        }

        private void OnDataRecordChanged(string propertyName)
        {
            // IsProcessingEnabled is computed from Code, so a Code change must also raise a change
            // for IsProcessingEnabled, or bindings to it stay stale.
            if (propertyName == ObjectDescriber.GetName(() => DataRecord.Code))
            {
                InvokePropertyChanged(this, ObjectDescriber.GetName(() => IsProcessingEnabled));
            }
        }
       
        public bool IsCodeProvided
        {
            // A null or whitespace-only code counts as not provided; for example "  " gives false.
            get { return !System.String.IsNullOrWhiteSpace(DataRecord.Code); }
        }

        public bool IsProcessingEnabled
        {
            get { return IsCodeProvided; }
        }

        public IAuthorisationProcessor AuthorisationProcessor
        {
            get
            {
                // The processor is resolved once and cached. If nothing was injected and EntInfo's
                // first parameter yields null, a HuxleyApplicationException is thrown on every
                // access.
                if (_authorisationProcessor == null)
                {
                    _authorisationProcessor = EntInfo.GetParameter<IAuthorisationProcessor>(0);
                    if (_authorisationProcessor == null)
                    {
                        throw new HuxleyApplicationException("Must provide authorisation processor");
                    }
                }
                return  _authorisationProcessor ;
            }
        }
        
        public bool ProcessCode(Func<Exception, bool> onFault)
        {
            try
            {
                AuthorisationProcessor.VerifyAuthorisationCode(DataRecord.BusinessObject.Code);
                return true;
            }
            catch (HuxleyApplicationException exception)
            {
                // This exception code is treated as a wrong code: the user sees the invalid-code
                // message and false is returned without consulting onFault.
                if (exception.ExceptionCode == ExceptionCodes.FileAuthorisationServiceFaultAndNoCodeSentMessage)
                {
                    _messageBoxAlert.ShowErrorMessage(Languages.Authorisation_InvalidCode_Message);
                    return false;
                }
                else if (onFault(exception))
                {
                    return false;
                }
                throw;
            }
        }

        public void ResendCode()
        {
            try
            {
                AuthorisationProcessor.ResendAuthorisationCode();
            }
            catch (Exception exception)
            {
                _messageBoxAlert.ShowErrorMessage(exception.Message);
            }
        }
    }
}
