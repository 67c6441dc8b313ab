using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>
    /// What a screen is opened on: the entity type, its id, the edit mode and the screen's own
    /// parameters, read back by position. A screen opened with no parameters has none (null).
    /// </summary>
    public class EntityInfo
    {
        public static EntityInfo Empty => new EntityInfo();

        public EntityInfo() : this(null, null, EditMode.None, null) { }

        public EntityInfo(EditMode mode) : this(null, null, mode, null) { }

        public EntityInfo(object[] parameters) : this(null, null, EditMode.New, parameters) { }

        /// <summary>Opens the given record (or the screen on its parameters) to change it.</summary>
        public EntityInfo(Type entityType, object id, params object[] parameters) : this(entityType, id, EditMode.Edit, parameters) { }

        public EntityInfo(Type entityType, object id, EditMode mode, params object[] parameters)
        {
            EntityType = entityType;
            Id = id;
            Mode = mode;
            Parameters = parameters;
        }

        public Type EntityType { get; set; }
        public object Id { get; set; }
        public EditMode Mode { get; set; }
        public object[] Parameters { get; set; }

        public object GetParameter(int index)
        {
            return Parameters != null && index >= 0 && index < Parameters.Length ? Parameters[index] : null;
        }

        /// <summary>The parameter at index when it is a T, else the default given.</summary>
        public T GetParameter<T>(int index, T defaultValue = default(T))
        {
            return GetParameter(index) is T value ? value : defaultValue;
        }

        public Type GetParameterType(int index)
        {
            return GetParameter(index)?.GetType();
        }

        /// <summary>The parameter at index as a T: the business object given, or the one of the UI object given (a quote or order chosen).</summary>
        public T GetBusinessObject<T>(int index) where T : class
        {
            return GetParameter(index) as T ?? (GetParameter(index) as IUIObject)?.BusinessObject as T;
        }
    }
}
