/*
 * Holds locations as UILocation facades over ILocation entities. The empty constructor starts with
 * none, and the other passes the locations to UIEntityList.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Locations
{
    public class UILocationList : UIEntityList<UILocation, ILocation>
    {
        public UILocationList()
        {
        }

        public UILocationList(IEnumerable<ILocation> locations) : base(locations)
        {
        }
    }
}
