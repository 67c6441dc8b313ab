/*
 * Signature of a callback that receives save warnings and answers by setting Proceed on its
 * argument.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.UI.Framework.EventArgs;

namespace VALNEVIK.Huxley.UI.API.Base
{
    public delegate void SaveWarningDelegate(UIWarningConfirmationEventArgs args);
}
