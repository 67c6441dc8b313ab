/*
 * Creates the result with the given factory, then sets each writable property of TDestination and
 * its interfaces from the readable TSource property of the same name whose type fits; properties
 * with no match keep whatever the factory gave them.
 */
using System;
using System.Linq;

namespace VALNEVIK.ARLive.Dynamic
{
    /// <summary>Copies of objects as other shapes: each property of the new object takes the source's property of the same name.</summary>
    public static class CloneFactory
    {
        public static TResult Copy<TSource, TDestination, TResult>(TSource source, Func<TResult> create) where TResult : TDestination
        {
            var copy = create();
            var sourceProperties = new[] { typeof(TSource) }.Concat(typeof(TSource).GetInterfaces()).SelectMany(i => i.GetProperties()).Where(p => p.CanRead).ToList();
            foreach (var property in new[] { typeof(TDestination) }.Concat(typeof(TDestination).GetInterfaces()).SelectMany(i => i.GetProperties()).Where(p => p.CanWrite))
            {
                // Names match case-sensitively, and the declared types must be assignable as they
                // are, so an int source property is not copied into a long one.
                var from = sourceProperties.FirstOrDefault(p => p.Name == property.Name && property.PropertyType.IsAssignableFrom(p.PropertyType));
                if (from != null)
                {
                    property.SetValue(copy, from.GetValue(source));
                }
            }
            return copy;
        }
    }
}
