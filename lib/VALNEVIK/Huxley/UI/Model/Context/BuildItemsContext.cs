/*
 * Loads, creates and stores the build item events that the build items screen edits. Each Get
 * method gets an IBuildItemEvent from the build item event service and gives it an event id.
 * Except for the blank new build, it also adds per-line item data from the company file. The
 * result is put in Container, which SaveContainer later receives. The auto-build path writes one
 * negative line per component and one positive line per built item, and prices the components from
 * stock movements through AverageCost.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The session of the build items screen: loads new, stored and reversing builds, fills a new
    /// build from an auto-build selection, and saves the build the screen puts in the container.
    /// </summary>
    public class BuildItemsContext : ContainerProcessContext<IBuildItemsContainer>
    {
        public BuildItemsContext(CompanyFileDatabase database, IUIViewPresenter presenter) : base(database, presenter)
        {
        }

        public BuildItemsContext(IUIContext session) : base(session)
        {
        }

        /// <summary>
        /// CreateService is called on every read of this property. All loading, reversing,
        /// numbering and saving below goes through it.
        /// </summary>
        private IIntBuildItemEventService Builds => CreateService<IIntBuildItemEventService>();

        public IBuildItemsContainer GetNewBuildItemContainerObject()
        {
            // The blank build gets only the item and the next event id. It skips CreateContainer,
            // so its line containers and IsFinanciallyEditable keep the container's defaults.
            Container = new BuildItemsContainer { BuildItem = Builds.GetNewItem(), BuildItemEventId = Builds.GetNextEventId() };
            return Container;
        }

        public IBuildItemsContainer GetBuildItemsContainerObjectById(int buildId)
        {
            var build = Builds.GetItemById(buildId);
            // An unknown id leaves Container null as well as returning null. A stored build keeps
            // its own EventId.
            Container = build == null ? null : CreateContainer(build, build.EventId);
            return Container;
        }

        /// <summary>A new build undoing the stored one; null when it is not stored.</summary>
        public IBuildItemsContainer GetReversalContainerObjectById(int buildId)
        {
            var build = Builds.GetItemById(buildId);
            // The reversal is a new event, so it takes the next event id rather than the stored
            // build's.
            Container = build == null ? null : CreateContainer(Builds.GetReversal(build), Builds.GetNextEventId());
            return Container;
        }

        /// <summary>
        /// A new build of the chosen items: for each, its components taken out at their average
        /// cost, then the items put in at the components' total cost.
        /// </summary>
        public IBuildItemsContainer GetAutoBuildItemNewContainerObject(IList<IAutoBuildItemSummary> itemsToBuild)
        {
            var build = Builds.GetNewItem();
            var items = Database.Table<Item>();
            var components = new List<IAutoBuildItemComponent>();
            foreach (var toBuild in itemsToBuild.Where(i => i.QuantityToBeBuilt > 0))
            {
                var item = items.FirstOrDefault(i => i.Id == toBuild.ItemId);
                var autoBuild = item?.InventoriedItem?.ItemAutoBuild;
                // Items that are missing, not inventoried, without an auto-build recipe, or whose
                // recipe yields nothing per build add no lines. This check also keeps the division
                // below away from zero.
                if (autoBuild == null || autoBuild.QuantityBuilt <= 0)
                {
                    continue;
                }
                // This is the number of times the recipe runs: building 10 of an item whose recipe
                // yields 5 gives 2.
                var builds = toBuild.QuantityToBeBuilt / autoBuild.QuantityBuilt;
                var total = 0m;
                foreach (var component in autoBuild.Components)
                {
                    var units = (decimal)(component.Quantity * builds);
                    var cost = AverageCost(component.ItemId);
                    // Components leave stock as negative units and amount. With 3 per build, 2
                    // builds and an average cost of 2.50, the line is -6 units and -15.00.
                    build.Lines.Add(new BuildItemLine { ItemId = component.ItemId, LocationId = toBuild.LocationId, UnitCount = -units, UnitCost = cost, Amount = -units * cost });
                    components.Add(new AutoBuildItemSummary { ItemId = component.ItemId, Quantity = (double)units });
                    total += units * cost;
                }
                var built = (decimal)toBuild.QuantityToBeBuilt;
                // The built item takes the total component cost, so 15.00 over 10 units gives a
                // unit cost of 1.50. The zero test keeps the division from throwing.
                build.Lines.Add(new BuildItemLine { ItemId = item.Id, LocationId = toBuild.LocationId, UnitCount = built, UnitCost = built == 0 ? 0 : total / built, Amount = total });
            }
            var container = CreateContainer(build, Builds.GetNextEventId());
            // This is set after CreateContainer, so the screen also gets the component quantities,
            // one entry per component line in the same order.
            container.AutoBuildItemComponents = components;
            Container = container;
            return Container;
        }

        private BuildItemsContainer CreateContainer(IBuildItemEvent build, string eventId)
        {
            return new BuildItemsContainer
            {
                BuildItem = build,
                BuildItemEventId = eventId,
                IsFinanciallyEditable = Builds.IsFinanciallyEditable(build),
                BuildItemLineContainers = build.Lines.Select(l => (IBuildItemLineContainer)new AutoBuildItemSummary
                {
                    ItemId = l.ItemId,
                    Item = Database.Copy(Database.Table<Item>().FirstOrDefault(i => i.Id == l.ItemId)),
                    OnHand = Database.Table<ItemMovement>().Where(m => m.ItemId == l.ItemId).Sum(m => m.Quantity),
                    AverageCost = AverageCost(l.ItemId)
                }).ToList()
            };
        }

        /// <summary>What each unit of the item on hand is worth; nil when none is on hand.</summary>
        private decimal AverageCost(int itemId)
        {
            var movements = Database.Table<ItemMovement>().Where(m => m.ItemId == itemId).ToList();
            var onHand = movements.Sum(m => m.Quantity);
            // Worth is the total movement amount over the units on hand. Quantities 10 and -4 with
            // amounts 25.00 and -10.00 give 15.00 / 6 = 2.50. Zero or negative stock yields 0
            // instead of dividing.
            return onHand > 0 ? movements.Sum(m => m.Amount) / (decimal)onHand : 0m;
        }

        protected override object SaveContainer(IBuildItemsContainer container)
        {
            var build = container.BuildItem;
            var saved = build.IsNew ? Builds.InsertItem(build) : Builds.UpdateItem(build);
            // The container is given what the service returned.
            container.BuildItem = saved;
            return saved;
        }
    }
}
