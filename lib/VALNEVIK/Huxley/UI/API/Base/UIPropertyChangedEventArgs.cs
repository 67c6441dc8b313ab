using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>A change of one property of a UI model, raised up to the controller.</summary>
    public class UIPropertyChangedEventArgs : PropertyChangedEventArgs
    {
        public UIPropertyChangedEventArgs(object changedObject, string propertyName, bool secondaryChange = false)
            : base(propertyName)
        {
            ChangedObject = changedObject;
            SecondaryChange = secondaryChange;
        }

        public object ChangedObject { get; }
        public bool SecondaryChange { get; }
    }
}
