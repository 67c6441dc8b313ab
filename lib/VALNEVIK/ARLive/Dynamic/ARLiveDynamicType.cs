/*
 * Generates, once for each interface type T, a class that implements T with one private field for
 * each property, and creates instances of it. Every property of T and of each interface T extends
 * is implemented through its own field. Each new instance starts with every property at its
 * default value.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;

namespace VALNEVIK.ARLive.Dynamic
{
    /// <summary>
    /// Plain objects made at run time for an interface of properties: each property of the
    /// interface, and of the interfaces it extends, is a stored value.
    /// </summary>
    public static class ARLiveDynamicType<T> where T : class
    {
        /// <summary>
        /// Lazy's default mode runs Build at most once, even when several threads make the first
        /// call together, so the dynamic assembly is defined only once for each T.
        /// </summary>
        private static readonly Lazy<Type> ImplementingType = new Lazy<Type>(Build);

        public static T NewInstance()
        {
            return (T)Activator.CreateInstance(ImplementingType.Value);
        }

        private static Type Build()
        {
            var assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("ARLiveDynamic." + typeof(T).Name), AssemblyBuilderAccess.Run);
            var module = assembly.DefineDynamicModule("ARLiveDynamic");
            var type = module.DefineType(typeof(T).Name + "Instance", TypeAttributes.Public | TypeAttributes.Class);
            type.AddInterfaceImplementation(typeof(T));
            var getSet = MethodAttributes.Public | MethodAttributes.Virtual | MethodAttributes.Final | MethodAttributes.HideBySig | MethodAttributes.SpecialName | MethodAttributes.NewSlot;

            var named = new System.Collections.Generic.HashSet<string>();
            // T's own properties are listed first, so when T and an interface it extends declare
            // the same name, T's property becomes the public one.
            foreach (var property in new[] { typeof(T) }.Concat(typeof(T).GetInterfaces()).SelectMany(i => i.GetProperties()))
            {
                // The field name joins the declaring interface and the property. IA.Name and
                // IB.Name therefore get separate fields, _IAName and _IBName, and keep separate
                // values.
                var field = type.DefineField("_" + property.DeclaringType.Name + property.Name, property.PropertyType, FieldAttributes.Private);
                // Only the first property with a given name becomes a public property of the
                // class. Later properties with that name are reached only through their interface.
                var publicProperty = named.Add(property.Name) ? type.DefineProperty(property.Name, PropertyAttributes.None, property.PropertyType, Type.EmptyTypes) : null;
                if (property.GetMethod != null)
                {
                    var getter = type.DefineMethod(property.DeclaringType.Name + ".get_" + property.Name, getSet, property.PropertyType, Type.EmptyTypes);
                    var il = getter.GetILGenerator();
                    il.Emit(OpCodes.Ldarg_0);
                    il.Emit(OpCodes.Ldfld, field);
                    il.Emit(OpCodes.Ret);
                    // The method is bound to the interface getter through an override, which lets
                    // it carry a name such as IA.get_Name instead of get_Name.
                    type.DefineMethodOverride(getter, property.GetMethod);
                    publicProperty?.SetGetMethod(getter);
                }
                if (property.SetMethod != null)
                {
                    var setter = type.DefineMethod(property.DeclaringType.Name + ".set_" + property.Name, getSet, null, new[] { property.PropertyType });
                    var il = setter.GetILGenerator();
                    il.Emit(OpCodes.Ldarg_0);
                    il.Emit(OpCodes.Ldarg_1);
                    il.Emit(OpCodes.Stfld, field);
                    il.Emit(OpCodes.Ret);
                    type.DefineMethodOverride(setter, property.SetMethod);
                    publicProperty?.SetSetMethod(setter);
                }
                else if (publicProperty != null)
                {
                    // A getter-only property still gets a public, non-virtual setter on the class
                    // that writes the same field, so its value can be set through reflection even
                    // though the interface only reads it.
                    var setter = type.DefineMethod("set_" + property.Name, MethodAttributes.Public | MethodAttributes.HideBySig | MethodAttributes.SpecialName, null, new[] { property.PropertyType });
                    var il = setter.GetILGenerator();
                    il.Emit(OpCodes.Ldarg_0);
                    il.Emit(OpCodes.Ldarg_1);
                    il.Emit(OpCodes.Stfld, field);
                    il.Emit(OpCodes.Ret);
                    publicProperty.SetSetMethod(setter);
                }
            }
            return type.CreateType();
        }
    }
}
