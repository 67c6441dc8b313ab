/*
 * Holds comment entities as UIComment wrappers; all of its behaviour comes from UIEntityList.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases
{
    public class UICommentList : UIEntityList<UIComment, IComment>
    {
        public UICommentList()
        {
        }

        public UICommentList(IEnumerable<IComment> items) : base(items)
        {
        }
    }
}
