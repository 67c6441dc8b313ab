/*
 * A list of UIBASLinkOptions wrappers over IBASLinkOptions, with all behaviour inherited from
 * UIObjectList.
 */
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Accounts
{
    public class UIBasLinkOptionsList : UIObjectList<UIBASLinkOptions, IBASLinkOptions>
    {
    }
}
