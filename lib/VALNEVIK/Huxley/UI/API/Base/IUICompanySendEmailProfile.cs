/*
 * Holds the company's email delivery option and checks it, returning a list of UI validation
 * results.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VALNEVIK.Huxley.UI.API.Base
{
    public interface IUICompanySendEmailProfile
    {
        VALNEVIK.Huxley.API.Entities.ContentDelivery SendEmailOption { get; set; }
        IList<IUIValidationResult> Validate();
    }
}
