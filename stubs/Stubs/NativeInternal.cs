// Stand-in for the iOS player linking its native plug-in functions into the app (engine/device, not rebuilt): the game's
// DllImport("__Internal") calls resolve to libgame_internal.so, built from stubs/Native/internal.c beside the assemblies.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Stubs
{
    internal static class NativeInternal
    {
        private static bool registered;

#pragma warning disable CA2255 // a module initializer is what registers the resolver before the game's first call
        [ModuleInitializer]
#pragma warning restore CA2255
        internal static void Init()
        {
            AppDomain.CurrentDomain.AssemblyLoad += (sender, args) => Register(args.LoadedAssembly);
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) Register(a);
        }

        private static void Register(Assembly assembly)
        {
            if (registered || assembly.GetName().Name != "Game") return;
            registered = true;
            NativeLibrary.SetDllImportResolver(assembly, (name, asm, path) =>
                name == "__Internal" ? NativeLibrary.Load(Path.Combine(AppContext.BaseDirectory, "libgame_internal.so")) : IntPtr.Zero);
        }
    }
}
