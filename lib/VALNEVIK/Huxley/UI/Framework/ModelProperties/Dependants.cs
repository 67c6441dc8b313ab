/*
 * Maps each property of a type to the properties whose [DependsOn] names it, so a change to one
 * can be raised for the others too. The static helpers find the loaded assemblies that reference
 * this one and build a lookup for every type in given assemblies that derives from a base type.
 * Each type's map is wrapped in a Lazy, so its reflection runs only when its Value is first read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace VALNEVIK.Huxley.UI.Framework.ModelProperties
{
    /// <summary>
    /// For one type, the properties that depend on each property through [DependsOn], so that a
    /// change of one is raised for the others too.
    /// </summary>
    public class Dependants
    {
        private readonly IDictionary<string, List<string>> _dependants;

        public Dependants(Type type)
        {
            _dependants = new Dictionary<string, List<string>>();
            // Non-public properties are read too, so private dependants are found.
            foreach (var property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                foreach (var attribute in property.GetCustomAttributes(typeof(DependsOnAttribute), true).Cast<DependsOnAttribute>())
                {
                    foreach (var source in attribute.PropertyNames)
                    {
                        if (!_dependants.TryGetValue(source, out var list))
                        {
                            _dependants[source] = list = new List<string>();
                        }
                        // A source named more than once for the same property is listed once:
                        // [DependsOn("A")] and [DependsOn("A","B")] on Total give A→[Total] and
                        // B→[Total].
                        if (!list.Contains(property.Name))
                        {
                            list.Add(property.Name);
                        }
                    }
                }
            }
        }

        public IEnumerable<string> GetDependants(string propertyName)
        {
            // A null or unknown name gives an empty sequence instead of throwing.
            return propertyName != null && _dependants.TryGetValue(propertyName, out var list) ? list : Enumerable.Empty<string>();
        }

        /// <summary>The loaded assemblies, beside the base type's own, that build on it.</summary>
        public static IEnumerable<Assembly> LoadDependantAssemblies()
        {
            var own = typeof(Dependants).Assembly;
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a != own && !a.IsDynamic && a.GetReferencedAssemblies().Any(r => r.FullName == own.FullName))
                .ToList();
        }

        /// <summary>A lazily built table for every type in the assemblies that derives from the base type.</summary>
        public static IDictionary<Type, Lazy<Dependants>> GetDependantsLookup(Type baseType, IEnumerable<Assembly> assemblies)
        {
            var lookup = new Dictionary<Type, Lazy<Dependants>>();
            foreach (var assembly in assemblies.Distinct())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    // When some types fail to load, the ones that loaded are still used; the null
                    // slots of failed types are dropped.
                    types = e.Types.Where(t => t != null).ToArray();
                }

                foreach (var type in types.Where(baseType.IsAssignableFrom))
                {
                    var captured = type;
                    // A type already in the lookup is replaced, and its map is built on first use.
                    lookup[type] = new Lazy<Dependants>(() => new Dependants(captured));
                }
            }
            return lookup;
        }
    }
}
