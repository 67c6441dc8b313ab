using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Base
{
    /// <summary>
    /// The UI model over one business object. A property set through OnPropertyChanged marks the
    /// model dirty and tells the controller, which validates the change through the validator.
    /// </summary>
    public class UIObject<T> : UIObject, IUIObject<T>, IUIValidatableLocal where T : class
    {
        private IValidator _validator;

        public UIObject()
        {
        }

        public UIObject(T businessObject)
        {
            BusinessObject = businessObject;
        }

        public T BusinessObject { get; protected set; }

        object IUIObject.BusinessObject => BusinessObject;

        public IUIContext Context { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler<UIPropertyChangedEventArgs> UIPropertyChanged;

        public bool SuppressUIPropertyChanged { get; set; }

        public bool HasCleanupFired { get; private set; }

        public bool IsDirty { get; protected set; }

        public override bool CanPerformSave => BusinessObject != null;

        public override void SetContext(IUIContext context)
        {
            Context = context;
        }

        public override void SetValidator(IValidator validator)
        {
            _validator = validator;
        }

        public object GetBusinessObject()
        {
            return BusinessObject;
        }

        /// <summary>The id of the record or lookup row behind the model, if it has one.</summary>
        public int? GetIdentity()
        {
            return (BusinessObject as VALNEVIK.Huxley.API.Core.IBusinessObject)?.Id ?? (BusinessObject as VALNEVIK.Huxley.Presentation.API.PresentationEntities.ILookupKey)?.Id;
        }

        /// <summary>The business rules the context keeps for this model's type.</summary>
        public override IEnumerable<IUIBusinessRuleDescriptor> GetObjectRules()
        {
            return Context?.GetObjectRules(GetType()) ?? Enumerable.Empty<IUIBusinessRuleDescriptor>();
        }

        /// <summary>Puts a fresh copy of the business object behind the model and tells bound views.</summary>
        public virtual void InjectBusinessObject(T businessObject)
        {
            BusinessObject = businessObject;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }

        /// <summary>A UI model of the same context over a related business object; null for none.</summary>
        protected TUIObject BuildUIObject<TBusinessObject, TUIObject>(TBusinessObject businessObject)
            where TBusinessObject : class
            where TUIObject : UIObject<TBusinessObject>
        {
            if (businessObject == null)
            {
                return null;
            }
            var model = (TUIObject)Activator.CreateInstance(typeof(TUIObject), businessObject);
            model.SetContext(Context);
            return model;
        }

        public void ResetIsDirty()
        {
            IsDirty = false;
        }

        public override void Cleanup()
        {
            base.Cleanup();
            HasCleanupFired = true;
            PropertyChanged = null;
            UIPropertyChanged = null;
        }

        /// <summary>
        /// Raises the change of a property: bound views hear it at once, and unless changes are
        /// suppressed the model turns dirty and the controller hears it too.
        /// </summary>
        /// <summary>Passes on a change of a model this one holds, so the controller hears which model changed.</summary>
        protected void ForwardUIPropertyChanged(object sender, UIPropertyChangedEventArgs args)
        {
            UIPropertyChanged?.Invoke(sender, args);
        }

        protected void OnPropertyChanged(string propertyName, bool secondaryChange = false)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            if (SuppressUIPropertyChanged)
            {
                return;
            }

            IsDirty = true;
            UIPropertyChanged?.Invoke(this, new UIPropertyChangedEventArgs(this, propertyName, secondaryChange));
        }

        public IEnumerable<IUIValidationResult> ValidationResults()
        {
            return ValidationResults(Enumerable.Empty<string>(), true);
        }

        /// <summary>
        /// The validator's results for the named properties (all when none are named), turned into
        /// UI results, then this model's own local results for the same properties.
        /// </summary>
        public IEnumerable<IUIValidationResult> ValidationResults(IEnumerable<string> propertyNames, bool includeLocal)
        {
            var names = (propertyNames ?? Enumerable.Empty<string>()).Where(n => !string.IsNullOrEmpty(n)).ToList();
            var results = new List<IUIValidationResult>();

            if (_validator != null && BusinessObject != null)
            {
                results.AddRange(_validator.Validate(BusinessObject, names)
                    .Select(r => (IUIValidationResult)new UIValidationResult(this, r.PropertyName, r.Severity, r.Message, r.Code)));
            }

            if (includeLocal)
            {
                results.AddRange(ValidationResultsLocal().Where(r => names.Count == 0 || names.Contains(r.PropertyName)));
            }

            return results;
        }

        /// <summary>Rules the model checks itself, beside the service's.</summary>
        public virtual IEnumerable<IUIValidationResult> ValidationResultsLocal()
        {
            return Enumerable.Empty<IUIValidationResult>();
        }
    }

    /// <summary>A UI model whose business object type is not known where it is used.</summary>
    public abstract class UIObject
    {
        private IUIContext _objectContext;

        /// <summary>Tells bound views that a property of a model without a business object changed.</summary>
        public event PropertyChangedEventHandler ModelPropertyChanged;

        /// <summary>A model without a business object has nothing to save.</summary>
        public virtual bool CanPerformSave => false;

        protected IValidator ObjectValidator { get; private set; }

        public virtual void SetContext(IUIContext context)
        {
            _objectContext = context;
        }

        public virtual void SetValidator(IValidator validator)
        {
            ObjectValidator = validator;
        }

        public virtual IEnumerable<IUIBusinessRuleDescriptor> GetObjectRules()
        {
            return _objectContext?.GetObjectRules(GetType()) ?? Enumerable.Empty<IUIBusinessRuleDescriptor>();
        }

        /// <summary>Lets go of the views listening to the model.</summary>
        public virtual void Cleanup()
        {
            ModelPropertyChanged = null;
        }

        protected void InvokeUIPropertyChanged(string propertyName)
        {
            ModelPropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
