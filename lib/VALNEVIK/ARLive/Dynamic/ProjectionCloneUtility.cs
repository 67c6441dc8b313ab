using System.Linq;

namespace VALNEVIK.ARLive.Dynamic
{
    /// <summary>Detached copies of property objects: a new instance (of the same class where it can be made) holding the same values.</summary>
    public static class ProjectionCloneUtility
    {
        public static T Clone<T>(T source) where T : class
        {
            var kept = !source.GetType().Assembly.IsDynamic && source.GetType().GetConstructor(System.Type.EmptyTypes) != null;
            var clone = kept ? (T)System.Activator.CreateInstance(source.GetType()) : ARLiveDynamicType<T>.NewInstance();
            foreach (var property in (kept ? new[] { source.GetType() } : new[] { typeof(T) }.Concat(typeof(T).GetInterfaces())).SelectMany(i => i.GetProperties()).Where(p => p.CanRead && p.CanWrite))
            {
                property.SetValue(clone, property.GetValue(source));
            }
            return clone;
        }
    }
}
