/*
 * Stores session values under keys of any object type, with typed getters and setters for dates,
 * ints, booleans, strings and objects. Getters come in two shapes: one takes a default value, and
 * the other returns a nullable type or a plain object. SetInt and SetDateTime take nullables,
 * SetBoolean does not, and ClearKey removes a key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>Values a company file session keeps between screens.</summary>
    public interface ICompanyFileStore
    {
        T Get<T>(object key, T defaultValue);
        T Get<T>(object key);
        DateTime GetDateTime(object key, DateTime defaultValue);
        int GetInt(object key, int defaultValue);
        void SetDateTime(object key, DateTime? value);
        void SetInt(object key, int? value);
        void SetObject(object key, object value);
        object GetObject(object key);
        int? GetInt(object key);
        bool? GetBoolean(object key);
        bool GetBoolean(object key, bool defaultValue);
        void SetBoolean(object key, bool value);
        DateTime? GetDateTime(object key);
        void ClearKey(object key);
        T GetUpdatedIUIObject<T>(object key, T uiObject);
        void SetIUIObjectViaListOfProperties(object uiObject, object key);
        string GetString(object key, string defaultValue = null);
        void SetString(object key, string value);
        object GetObject(object key, object defaultValue);
    }
}
