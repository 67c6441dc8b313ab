/*
 * Signature of a callback that receives service-layer warnings awaiting confirmation as
 * WarningsConfirmationEventArgs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.UI.API.Base
{
    public delegate void WarningsConfirmationDelegate(WarningsConfirmationEventArgs args);
}
