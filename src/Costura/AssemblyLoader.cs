/*
 * Lets the runtime load assemblies that are embedded as resources in the executing assembly.
 * Attach subscribes ResolveAssembly to the current AppDomain's AssemblyResolve event. When a load
 * fails, the requested simple name is lowercased and matched against the assemblies already
 * loaded. If none matches, the bytes of resource "costura.<name>.dll" are loaded, together with
 * "costura.<name>.pdb" symbols when that resource exists.
 */
using System;
using System.IO;
using System.Reflection;

namespace Costura
{
    internal static class AssemblyLoader
    {
        public static Assembly ReadExistingAssembly(string name)
        {
            var currentDomain = AppDomain.CurrentDomain;
            var assemblies = currentDomain.GetAssemblies();

            foreach (var assembly in assemblies)
            {
                // The full name is lowercased and cut at its first comma, so "Foo.Bar,
                // Culture=neutral" becomes "foo.bar".
                var fullName = assembly.FullName.ToLowerInvariant();
                var commaIndex = fullName.IndexOf(',');
                if (commaIndex > 1)
                {
                    fullName = fullName.Substring(0, commaIndex);
                }

                // This is an exact comparison, so callers must pass a lowercased simple name. The
                // first match wins, whatever its version.
                if (fullName == name)
                {
                    return assembly;
                }
            }

            return null;
        }

        private static Stream GetAssemblyStream(Assembly executingAssembly, string name)
        {
            var resourceName = name + ".dll";
            // For example, "costura.foo.bar" becomes "costura.foo.bar.dll".
            // GetManifestResourceStream returns null when no such resource exists.
            return executingAssembly.GetManifestResourceStream(resourceName);
        }

        private static byte[] ReadStream(Stream stream)
        {
            // The buffer is sized from the stream's Length, so the whole resource is expected in a
            // single Read.
            var bytes = new byte[stream.Length];
            stream.Read(bytes, 0, bytes.Length);
            return bytes;
        }

        private static Stream GetDebugStream(Assembly executingAssembly, string name)
        {
            var resourceName = name + ".pdb";
            return executingAssembly.GetManifestResourceStream(resourceName);
        }

        public static Assembly ResolveAssembly(object sender, ResolveEventArgs e)
        {
            // Only the simple name of the requested identity is kept, so the requested version and
            // culture play no part in the match.
            var name = new AssemblyName(e.Name).Name.ToLowerInvariant();

            var existingAssembly = ReadExistingAssembly(name);

            // Reusing an assembly that is already loaded avoids loading a second copy from bytes.
            if (existingAssembly != null)
            {
                return existingAssembly;
            }

            var resourceName = "costura." + name;
            var executingAssembly = Assembly.GetExecutingAssembly();

            byte[] assemblyBytes;
            using (var assemblyStream = GetAssemblyStream(executingAssembly, resourceName))
            {
                // Returning null tells the runtime that this handler could not resolve the name.
                if (assemblyStream == null) return null;
                assemblyBytes = ReadStream(assemblyStream);
            }

            // Symbols are optional. When the pdb resource is present, the assembly is loaded
            // together with its debug data.
            using (var symbolStream = GetDebugStream(executingAssembly, resourceName))
            {
                if (symbolStream != null)
                {
                    var symbolBytes = ReadStream(symbolStream);
                    return Assembly.Load(assemblyBytes, symbolBytes);
                }
            }

            return Assembly.Load(assemblyBytes);
        }

        /// <summary>
        /// Must run before any embedded assembly is first needed. Each call adds another
        /// subscription.
        /// </summary>
        public static void Attach() {
            var currentDomain = AppDomain.CurrentDomain;
            currentDomain.AssemblyResolve += AssemblyLoader.ResolveAssembly;
        }
    }
}
