/*
 * Builds an inventory move event. ConstructEvent stamps the event with the client's current date,
 * and ConstructEventLines turns each changed location quantity in the move grid into an event line
 * for that item and location. If any location on any item is flagged invalid, all lines already on
 * the event are cleared and no more are built.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.ComponentServices.API;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Libraries.BusinessObjects.BusinessObjectServices;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.InventoryItems.Events;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.InventoryItems
{
    public class MoveItemController : BaseControllerRootEntity<IIntInventoryMoveEventService, IInventoryMoveEvent, UIInventoryMoveEvent>
    {
        public void ConstructEvent()
        {
            DataRecord.InventoryDateOccurred =  DateUtility.TodayForClient();
        }

        public void ConstructEventLines(object gridSource)
        {
            // A grid source of any other type adds no lines.
            var moveItemNumbers = gridSource as IList<UIMoveItemSummary>;

            if (moveItemNumbers != null)
            {
                foreach(var record in moveItemNumbers)
                {
                    if(record.LocationList.Count > 0)
                    {
                        if(record.LocationList.Where(l => l.IsInvalid == true).Count() > 0)
                        {
                            DataRecord.Lines.Clear();
                            return;
                        }
                        
                        foreach(var location in record.LocationList)
                        {
                            if(location.IsDirty)
                            {
                                var eventLine = ObjectService.GetNewLine();
                                eventLine.ItemId = record.ItemId;
                                eventLine.LocationId = location.LocationRecordId;
                                // The unit count is the new quantity minus the stored one, with a
                                // missing new quantity read as 0. For example, a location holding
                                // 10 that is set to 4 gives (10 - 4) * -1 = -6.
                                eventLine.UnitCount = (location.LocationQuantity.HasValue ? location.LocationQuantityInDB - location.LocationQuantity.Value : location.LocationQuantityInDB - (decimal)0) * -1;
                                DataRecord.Lines.Add(new UIInventoryMoveEventLine(eventLine));
                            }
                        }
                    }
                }
            }
        }
    }
}
