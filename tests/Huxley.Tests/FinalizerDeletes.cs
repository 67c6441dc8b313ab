using System;
using System.IO;
using System.Runtime.InteropServices;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace Huxley.Tests
{
    /// <summary>
    /// Under Mono, before any test draws: GDI+ goes through libFinalizerDeletes.so (FinalizerDeletes.c, built beside
    /// the tests), so that the finalizer thread never deletes a GDI+ object while the test thread is inside libgdiplus.
    /// </summary>
    internal static class FinalizerDeletes
    {
        [DllImport("__Internal")]
        private static extern void mono_dllmap_insert(IntPtr assembly, string dll, string func, string tdll, string tfunc);

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Install()
        {
            if (Type.GetType("Mono.Runtime") != null)
                mono_dllmap_insert(IntPtr.Zero, "gdiplus", null, Path.Combine(Path.GetDirectoryName(new Uri(typeof(FinalizerDeletes).Assembly.CodeBase).LocalPath), "libFinalizerDeletes.so"), null);
        }
    }
}
