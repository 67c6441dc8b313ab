/*
 * Edits a markup setting, filled in from a UIMarkup passed in EntInfo.Parameters, and supplies the
 * localised choices for rounding direction.
 */
#region using

using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Common.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Reimburse;
using VALNEVIK.Huxley.UI.Utilities;


#endregion

namespace VALNEVIK.Huxley.UI.Controllers.Reimburse
{
    public class MarkupController : BaseControllerBusinessObject<IMarkup, UIMarkup>
    {
        protected override void OnAfterDataRecordCreated(UIMarkup dataRecord)
        {
            base.OnAfterDataRecordCreated(dataRecord);
            //Copy the markup details that were passed to the controller 
            var uiMarkup = UIMarkupParam;
            if (uiMarkup != null)
            {
                dataRecord.Copy(uiMarkup);
            }
        }

        public bool SelectedItemsParam
        {
            get
            {
                if (EntInfo.Parameters != null)
                {
                    if (EntInfo.Parameters.Count() > 0)
                    {
                        // The first parameter counts only when it is a bool; a missing, null or
                        // non-bool value gives false.
                        if (EntInfo.Parameters[0] is bool)
                        {
                            return (bool)EntInfo.Parameters[0];
                        }
                    }
                }
                return false;
            }
        }

        public UIMarkup UIMarkupParam
        {
            get
            {

                if (EntInfo.Parameters != null)
                {
                    // Needs at least two parameters; a second parameter that is not a UIMarkup
                    // gives null.
                    if (EntInfo.Parameters.Count() > 1)
                    {
                        return EntInfo.Parameters[1] as UIMarkup;
                    }
                }
                return null;
            }
        }

        public List<KeyValuePair<RoundingDirection, string>> GetRoundingDirectionList()
        {

            var list = new List<KeyValuePair<RoundingDirection, string>>();

            // Adds one pair per enum value, in the order Enum.GetValues returns them, with text
            // localised for the current ProductProfile.
            foreach (RoundingDirection val in Enum.GetValues(typeof(RoundingDirection)))
            {
                list.Add(new KeyValuePair<RoundingDirection, string>(val, val.GetLocalisedText(ProductProfile)));
            }

            return list;
        }
        
    }
}
