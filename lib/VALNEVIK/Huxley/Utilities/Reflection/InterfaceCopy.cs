using System.Linq;
using System.Reflection;

namespace VALNEVIK.Huxley.Utilities.Reflection
{
    public static class InterfaceCopy
    {
        /// <summary>Copies each property the type T (and the interfaces it extends) can read and write from the source to the destination.</summary>
        public static void Copy<T>(T source, T destination)
        {
            foreach (var property in new[] { typeof(T) }.Concat(typeof(T).GetInterfaces()).SelectMany(t => t.GetProperties(BindingFlags.Public | BindingFlags.Instance)).Where(p => p.CanRead && p.CanWrite))
            {
                property.SetValue(destination, property.GetValue(source));
            }
        }
    }
}
