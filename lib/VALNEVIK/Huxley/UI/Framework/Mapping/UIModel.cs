using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Framework.Mapping
{
    /// <summary>Finds the UI model types that wrap a business object.</summary>
    public static class UIModel
    {
        private static readonly ConcurrentDictionary<Type, IList<Type>> Cache = new ConcurrentDictionary<Type, IList<Type>>();

        /// <summary>
        /// The concrete UI models of this program with a constructor that takes the object, those
        /// over its most derived interface first, and of those the one named after it (UIX over IX).
        /// </summary>
        public static IEnumerable<Type> GetUIModelTypeForBusinessObjectType(object businessObject)
        {
            if (businessObject == null)
            {
                return null;
            }

            return Cache.GetOrAdd(businessObject.GetType(), FindModelTypes);
        }

        private static IList<Type> FindModelTypes(Type businessType)
        {
            var candidates = new List<Tuple<Type, Type>>();
            foreach (var type in typeof(UIModel).Assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters))
            {
                var wrapped = type.GetInterfaces()
                    .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IUIObject<>))
                    .Select(i => i.GetGenericArguments()[0])
                    .FirstOrDefault(t => t.IsAssignableFrom(businessType) && type.GetConstructor(new[] { t }) != null);
                if (wrapped != null)
                {
                    candidates.Add(Tuple.Create(type, wrapped));
                }
            }

            return candidates
                .OrderByDescending(c => c.Item2.GetInterfaces().Length)
                .ThenByDescending(c => c.Item1.Name == "UI" + c.Item2.Name.Substring(1))
                .Select(c => c.Item1)
                .ToList();
        }
    }
}
