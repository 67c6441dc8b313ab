using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>Values kept for the length of a company file session, by key; those of KeptInFile are kept in the company file too, and read from it in a later session.</summary>
    public class SessionStore : ICompanyFileStore
    {
        /// <summary>The keys whose values (ids) the company file keeps: the bank feeds' account last chosen, which the screen opens on again (src's GetAccountForFirstLoad).</summary>
        private static readonly object[] KeptInFile = { StoreKeys.BankFeedSavedAccount };

        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        private readonly CompanyFileDatabase _file;

        public SessionStore(CompanyFileDatabase file = null)
        {
            _file = file;
        }

        /// <summary>The company file's kept value of the key, if the key is one it keeps.</summary>
        private KeptStoreValue Kept(object key)
        {
            return _file != null && KeptInFile.Contains(key) ? _file.Table<KeptStoreValue>().FirstOrDefault(v => v.Key == key.ToString()) : null;
        }

        protected bool TryGet<T>(object key, out T value)
        {
            if (!_values.ContainsKey(key.ToString()) && Kept(key) is KeptStoreValue kept)
            {
                _values[key.ToString()] = kept.Value;
            }
            if (_values.TryGetValue(key.ToString(), out var stored) && stored is T typed)
            {
                value = typed;
                return true;
            }
            value = default(T);
            return false;
        }

        protected void Set(object key, object value)
        {
            _values[key.ToString()] = value;
            var kept = Kept(key);
            if (_file != null && !_file.IsReadOnly && KeptInFile.Contains(key) && value is int id && kept?.Value != id)
            {
                if (kept == null)
                {
                    _file.Table<KeptStoreValue>().Add(kept = new KeptStoreValue { Key = key.ToString() });
                }
                kept.Value = id;
                _file.Save();
            }
        }

        public T Get<T>(object key, T defaultValue)
        {
            T value;
            return TryGet(key, out value) ? value : defaultValue;
        }

        public T Get<T>(object key) => Get(key, default(T));

        public DateTime GetDateTime(object key, DateTime defaultValue) => Get(key, defaultValue);

        public int GetInt(object key, int defaultValue) => Get(key, defaultValue);

        public void SetDateTime(object key, DateTime? value) => Set(key, value);

        public void SetInt(object key, int? value) => Set(key, value);

        public void SetObject(object key, object value) => Set(key, value);

        public object GetObject(object key) => Get<object>(key, null);

        public string GetString(object key, string defaultValue = null) => Get(key, defaultValue);

        public void SetString(object key, string value) => Set(key, value);

        public int? GetInt(object key) => Get<int?>(key, null);

        public bool? GetBoolean(object key) => Get<bool?>(key, null);

        public bool GetBoolean(object key, bool defaultValue) => Get(key, defaultValue);

        public void SetBoolean(object key, bool value) => Set(key, value);

        public DateTime? GetDateTime(object key) => Get<DateTime?>(key, null);

        public object GetObject(object key, object defaultValue) => Get(key, defaultValue);

        public void ClearKey(object key)
        {
            _values.Remove(key.ToString());
        }

        /// <summary>The screen object with the property values last kept under the key put back.</summary>
        public T GetUpdatedIUIObject<T>(object key, T uiObject)
        {
            if (TryGet(key, out Dictionary<string, object> values))
            {
                foreach (var property in KeptProperties(uiObject))
                {
                    if (values.TryGetValue(property.Name, out var value))
                    {
                        property.SetValue(uiObject, value);
                    }
                }
            }
            return uiObject;
        }

        /// <summary>Keeps the values of the screen object's own settable properties under the key.</summary>
        public void SetIUIObjectViaListOfProperties(object uiObject, object key)
        {
            Set(key, KeptProperties(uiObject).ToDictionary(p => p.Name, p => p.GetValue(uiObject)));
        }

        private static IEnumerable<PropertyInfo> KeptProperties(object uiObject)
        {
            return uiObject.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                .Where(p => p.CanRead && p.CanWrite && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0);
        }
    }
}
