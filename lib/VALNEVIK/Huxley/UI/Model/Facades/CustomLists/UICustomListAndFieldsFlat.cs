/*
 * Gathers the file's custom lists, custom fields and price levels into one editable record whose
 * business object is itself. Each kind arrives as a plain list, is wrapped, and is watched, so a
 * name change on any item is raised again on this record under the same property name. Before
 * validating, a caller sets the context, gives one validator per kind and supplies the length
 * rules. ValidationResultsLocal then merges each item's own results with the length checks made
 * here.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.CustomLists
{
    /// <summary>
    /// Every custom list, custom field and price level name of the file on one record, a list of
    /// each kind. A change to any name is a change of this record; its names are checked by their
    /// services and by the name rules given to it.
    /// </summary>
    public class UICustomListAndFieldsFlat : UIObject<UICustomListAndFieldsFlat>
    {
        /// <summary>
        /// Empty until InjectValidationRules runs, so no length check is made before then.
        /// </summary>
        private IEnumerable<IUIBusinessRuleDescriptor> _rules = Enumerable.Empty<IUIBusinessRuleDescriptor>();

        public UICustomListAndFieldsFlat(
            IList<ICustomList> customerLists, IList<ICustomList> supplierLists, IList<ICustomList> employeeLists, IList<ICustomList> personalLists, IList<ICustomList> itemLists,
            IList<ICustomField> customerFields, IList<ICustomField> supplierFields, IList<ICustomField> employeeFields, IList<ICustomField> personalFields, IList<ICustomField> itemFields,
            IList<IPriceLevel> priceLevels)
        {
            // The record has no separate entity to wrap and stands for itself, matching the base
            // type's generic argument.
            BusinessObject = this;
            // Only the items present now are watched; an item added to one of these lists later
            // does not forward its changes to the record.
            CustomerCustomLists = Watch(new UIObjectList<UICustomList, ICustomList>(customerLists));
            SupplierCustomLists = Watch(new UIObjectList<UICustomList, ICustomList>(supplierLists));
            EmployeeCustomLists = Watch(new UIObjectList<UICustomList, ICustomList>(employeeLists));
            PersonalCustomLists = Watch(new UIObjectList<UICustomList, ICustomList>(personalLists));
            ItemCustomLists = Watch(new UIObjectList<UICustomList, ICustomList>(itemLists));
            CustomerCustomFields = Watch(new UIObjectList<UICustomField, ICustomField>(customerFields));
            SupplierCustomFields = Watch(new UIObjectList<UICustomField, ICustomField>(supplierFields));
            EmployeeCustomFields = Watch(new UIObjectList<UICustomField, ICustomField>(employeeFields));
            PersonalCustomFields = Watch(new UIObjectList<UICustomField, ICustomField>(personalFields));
            ItemCustomFields = Watch(new UIObjectList<UICustomField, ICustomField>(itemFields));
            PriceLevels = Watch(new UIObjectList<UIPriceLevel, IPriceLevel>(priceLevels));
        }

        public UIObjectList<UICustomList, ICustomList> CustomerCustomLists { get; }
        public UIObjectList<UICustomList, ICustomList> SupplierCustomLists { get; }
        public UIObjectList<UICustomList, ICustomList> EmployeeCustomLists { get; }
        public UIObjectList<UICustomList, ICustomList> PersonalCustomLists { get; }
        public UIObjectList<UICustomList, ICustomList> ItemCustomLists { get; }
        public UIObjectList<UICustomField, ICustomField> CustomerCustomFields { get; }
        public UIObjectList<UICustomField, ICustomField> SupplierCustomFields { get; }
        public UIObjectList<UICustomField, ICustomField> EmployeeCustomFields { get; }
        public UIObjectList<UICustomField, ICustomField> PersonalCustomFields { get; }
        public UIObjectList<UICustomField, ICustomField> ItemCustomFields { get; }
        public UIObjectList<UIPriceLevel, IPriceLevel> PriceLevels { get; }

        /// <summary>
        /// Built anew on every read in customer, supplier, employee, personal, item order, so it
        /// always reflects the current lists; Fields works the same way.
        /// </summary>
        private IEnumerable<UICustomList> Lists => CustomerCustomLists.Concat(SupplierCustomLists).Concat(EmployeeCustomLists).Concat(PersonalCustomLists).Concat(ItemCustomLists);

        private IEnumerable<UICustomField> Fields => CustomerCustomFields.Concat(SupplierCustomFields).Concat(EmployeeCustomFields).Concat(PersonalCustomFields).Concat(ItemCustomFields);

        public override void SetContext(IUIContext context)
        {
            // The base context is set first and then passed to every list, field and price level,
            // so each wrapped item shares the record's context.
            base.SetContext(context);
            // Cast gives the lists a common element type, so fields and price levels can be joined
            // to them in one loop.
            foreach (var model in Lists.Cast<UIObject>().Concat(Fields).Concat(PriceLevels))
            {
                model.SetContext(context);
            }
        }

        /// <summary>
        /// Every item of a kind gets the same validator. Nothing is stored here, so items added
        /// afterwards get none unless this is called again.
        /// </summary>
        public void SetValidators(IValidator customListValidator, IValidator customFieldValidator, IValidator priceLevelValidator)
        {
            foreach (var list in Lists)
            {
                list.SetValidator(customListValidator);
            }
            foreach (var field in Fields)
            {
                field.SetValidator(customFieldValidator);
            }
            foreach (var level in PriceLevels)
            {
                level.SetValidator(priceLevelValidator);
            }
        }

        public void InjectValidationRules(IEnumerable<IUIBusinessRuleDescriptor> customListRules, IEnumerable<IUIBusinessRuleDescriptor> customFieldRules, IEnumerable<IUIBusinessRuleDescriptor> priceLevelRules)
        {
            // This replaces any earlier rules, and a null set counts as empty. The three sets are
            // kept together and told apart later by ObjectType. ToList fixes them, so later
            // changes to the caller's sequences have no effect.
            _rules = (customListRules ?? Enumerable.Empty<IUIBusinessRuleDescriptor>())
                .Concat(customFieldRules ?? Enumerable.Empty<IUIBusinessRuleDescriptor>())
                .Concat(priceLevelRules ?? Enumerable.Empty<IUIBusinessRuleDescriptor>()).ToList();
        }

        /// <summary>What the services find wrong with each name, and each name longer than its rule allows.</summary>
        public override IEnumerable<IUIValidationResult> ValidationResultsLocal()
        {
            // Each item's own results come first, then the length results. The list is filled
            // eagerly, so it reflects the names at the time of the call.
            var results = new List<IUIValidationResult>();
            results.AddRange(Lists.SelectMany(l => l.ValidationResults()));
            results.AddRange(Fields.SelectMany(f => f.ValidationResults()));
            results.AddRange(PriceLevels.SelectMany(p => p.ValidationResults()));
            results.AddRange(TooLong(Lists, typeof(ICustomList), l => l.Name));
            results.AddRange(TooLong(Fields, typeof(ICustomField), f => f.Name));
            results.AddRange(TooLong(PriceLevels, typeof(IPriceLevel), p => p.Name));
            return results;
        }

        /// <summary>
        /// For each max-length rule on the given entity type, reports every item whose name is
        /// longer than the rule's first parameter; a null name counts as empty. With a limit of 30,
        /// a 31-character name gives one error and a 30-character name gives none. Two matching
        /// rules make two checks, and each error is filed under the rule's own property name.
        /// </summary>
        private IEnumerable<IUIValidationResult> TooLong<TModel>(IEnumerable<TModel> models, System.Type type, System.Func<TModel, string> name) where TModel : IUIValidatable
        {
            foreach (var rule in _rules.Where(r => r.ObjectType == type && r.RuleTag == "CommonBusinessRules.StringMaxLength"))
            {
                // The first parameter must hold a whole number: int.Parse throws on any other
                // text, and First throws when the rule has no parameters.
                var length = int.Parse(rule.Parameters.First().Value);
                foreach (var model in models.Where(m => (name(m) ?? string.Empty).Length > length))
                {
                    yield return new UIValidationResult(model, rule.PropertyName, Severity.Error, string.Format("\"{0}\" is longer than {1} characters.", name(model), length));
                }
            }
        }

        /// <summary>
        /// Forwards each item's UIPropertyChanged to this record's OnPropertyChanged with the same
        /// property name, so editing one name marks the whole record as changed. It returns the
        /// list it was given.
        /// </summary>
        private UIObjectList<TModel, TEntity> Watch<TModel, TEntity>(UIObjectList<TModel, TEntity> models) where TModel : class, IUIObject<TEntity> where TEntity : class
        {
            foreach (var model in models)
            {
                model.UIPropertyChanged += (sender, args) => OnPropertyChanged(args.PropertyName);
            }
            return models;
        }
    }
}
