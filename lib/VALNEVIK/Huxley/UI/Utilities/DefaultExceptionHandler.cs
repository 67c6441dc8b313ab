using System;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Utilities
{
    /// <summary>Tells the user of an exception: the text of its code when it has one, else its message.</summary>
    public class DefaultExceptionHandler
    {
        private readonly IUIContext _context;
        private readonly IMessageBoxAlert _messageBoxAlert;

        public DefaultExceptionHandler(IUIContext context, IMessageBoxAlert messageBoxAlert)
        {
            _context = context;
            _messageBoxAlert = messageBoxAlert;
        }

        public void Handle(Exception exception)
        {
            var coded = exception as HuxleyApplicationException;
            _messageBoxAlert.ShowErrorMessage(coded != null && coded.Code != ExceptionCodes.Unknown ? coded.Code.GetLocalisedText(_context.ProductProfile) : exception.Message);
        }
    }
}
