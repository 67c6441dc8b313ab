/*
 * Prepares the names screen with a full grid of custom lists, custom fields and price levels.
 * Stored records are used where they exist, and new named records fill the other slots, along with
 * a maximum name length rule for each kind. Saving follows the same handshake as the currencies
 * screen: the screen fills an empty container through SetContainerContents, errors throw, and
 * warnings can cancel through ProcessValidationMessages. Store then inserts or updates lists,
 * fields and levels, in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.Utilities.Eventing;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The screen that names the custom lists, custom fields and price levels. Every card kind and
    /// items have three custom lists and three custom fields, and items have price levels A to F;
    /// the ones not stored yet come as new records with their default names.
    /// </summary>
    public class CustomListsFieldsandNamesContext : UIContext, IUIContainerProcessContext
    {
        /// <summary>
        /// Three slots per card kind for lists and fields, six price levels, and names of at most
        /// 30 characters, which the name rules use.
        /// </summary>
        private const int Slots = 3;
        private const int PriceLevelCount = 6;
        private const int NameLength = 30;

        public CustomListsFieldsandNamesContext(IUIContext context) : base(context)
        {
        }

        public event Action<IUISetContainerContextsArgs> SetContainerContents;
        public event Action<NotificationArgs> ProcessContainerSuccess;
        public event Action<IUIProcessValidationMessageArgs> ProcessValidationMessages;

        public ICustomListFieldsAndNamesContainer GetContainerObject()
        {
            var lists = CreateService<ICustomListService>(false);
            var fields = CreateService<ICustomFieldService>(false);
            var levels = CreateService<IPriceLevelService>(false);
            // Each stored set is read once, so the slot lookups below search these lists instead
            // of calling the services again.
            var storedLists = lists.GetAllItems().ToList();
            var storedFields = fields.GetAllItems().ToList();
            var storedLevels = levels.GetAllItems().ToList();
            var listTypes = new[] { CustomListType.Customer, CustomListType.Supplier, CustomListType.Employee, CustomListType.Personal, CustomListType.Item };

            return new CustomListFieldsAndNamesContainer
            {
                CustomLists = listTypes.SelectMany(type => Enumerable.Range(0, Slots).Select(index =>
                    storedLists.FirstOrDefault(l => l.Type == type && l.Index == index) ?? NewList(lists.GetNewItem(), type, index))).ToList(),
                CustomFields = ((CustomFieldType[])Enum.GetValues(typeof(CustomFieldType))).SelectMany(type => Enumerable.Range(1, Slots).Select(index =>
                    storedFields.FirstOrDefault(f => f.Type == type && f.Index == index) ?? NewField(fields.GetNewItem(), type, index))).ToList(),
                PriceLevels = Enumerable.Range(1, PriceLevelCount).Select(index =>
                    storedLevels.FirstOrDefault(p => p.Index == index) ?? NewLevel(levels.GetNewItem(), index)).ToList(),
                CustomListRules = new[] { NameRule(typeof(ICustomList)) },
                CustomFieldRules = new[] { NameRule(typeof(ICustomField)) },
                PriceLevelRules = new[] { NameRule(typeof(IPriceLevel)) }
            };
        }

        public void ResetContainer()
        {
        }

        /// <summary>Has the screen put every name in a container, stops at errors, then stores each list, field and level.</summary>
        public SaveResult ProcessContainerObject()
        {
            var container = new CustomListFieldsAndNamesContainer();
            var args = new SetContainerContentsArgs(container);
            SetContainerContents?.Invoke(args);
            if (args.ValidationResults.Any(r => r.Severity == Severity.Error))
            {
                throw new HuxleyUIValidationException(args.ValidationResults.Where(r => r.Severity == Severity.Error).ToList());
            }
            if (args.ValidationResults.Any())
            {
                // Proceed starts true, so warnings only stop the save when a handler sets it
                // false.
                var messages = new ProcessValidationMessageArgs(args.ValidationResults) { Proceed = true };
                ProcessValidationMessages?.Invoke(messages);
                if (!messages.Proceed)
                {
                    return new SaveResult { SaveSuccess = false };
                }
            }

            Store(CreateService<ICustomListService>(), container.CustomLists);
            Store(CreateService<ICustomFieldService>(), container.CustomFields);
            Store(CreateService<IPriceLevelService>(), container.PriceLevels);
            ProcessContainerSuccess?.Invoke(new NotificationArgs(true));
            return new SaveResult { SavedObject = container };
        }

        private static void Store<T>(VALNEVIK.Huxley.API.Services.Core.IBusinessObjectService<T> service, IEnumerable<T> items) where T : class, VALNEVIK.Huxley.API.Core.IBusinessObject
        {
            // A null set stores nothing. IsNew picks insert or update for each item, and the
            // objects the service returns are not kept.
            foreach (var item in items ?? Enumerable.Empty<T>())
            {
                if (item.IsNew)
                {
                    service.InsertItem(item);
                }
                else
                {
                    service.UpdateItem(item);
                }
            }
        }

        private static ICustomList NewList(ICustomList list, CustomListType type, int index)
        {
            list.Type = type;
            list.Index = index;
            // List indexes start at 0, so index 0 is named Custom List #1.
            list.Name = "Custom List #" + (index + 1);
            return list;
        }

        private static ICustomField NewField(ICustomField field, CustomFieldType type, int index)
        {
            field.Type = type;
            field.Index = index;
            // Field indexes start at 1, so the name uses the index as is: index 1 gives Custom
            // Field #1.
            field.Name = "Custom Field #" + index;
            return field;
        }

        private static IPriceLevel NewLevel(IPriceLevel level, int index)
        {
            level.Index = index;
            // Offsetting from the character A makes index 1 Level A and index 6 Level F.
            level.Name = "Level " + (char)('A' + index - 1);
            return level;
        }

        private static IUIBusinessRuleDescriptor NameRule(Type type)
        {
            // Describes a rule on the Name property that caps it at NameLength, passed as the
            // Length parameter "30".
            return new UIBusinessRuleDescriptor(type, "Name", "CommonBusinessRules.StringMaxLength", new[] { new KeyValuePair<string, string>("Length", NameLength.ToString()) });
        }
    }
}
