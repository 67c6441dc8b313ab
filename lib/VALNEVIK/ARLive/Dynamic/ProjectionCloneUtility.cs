using System.Linq;

namespace VALNEVIK.ARLive.Dynamic
{
    /// <summary>Detached copies of property objects: a new instance holding the same values.</summary>
    public static class ProjectionCloneUtility
    {
        public static T Clone<T>(T source) where T : class
        {
            var clone = ARLiveDynamicType<T>.NewInstance();
            foreach (var property in new[] { typeof(T) }.Concat(typeof(T).GetInterfaces()).SelectMany(i => i.GetProperties()).Where(p => p.CanRead && p.CanWrite))
            {
                property.SetValue(clone, property.GetValue(source));
            }
            return clone;
        }
    }
}
