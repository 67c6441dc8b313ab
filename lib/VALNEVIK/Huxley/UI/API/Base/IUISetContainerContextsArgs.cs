/*
 * Pairs an object container with a shared, mutable list that receivers can fill with validation
 * results.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.UI.API.Base
{
    public interface IUISetContainerContextsArgs
    {
        IObjectContainer Container { get; }
        List<IUIValidationResult> ValidationResults { get; }
    }
}
