using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace TELRARA.Framework.Reflection
{
    /// <summary>
    /// Runs code of assemblies given as bytes in an application domain of its own, which is unloaded afterwards.
    /// </summary>
    public static class IsolatedAssemblyHelper
    {
        /// <summary>
        /// Loads the assemblies in a new application domain and invokes a method of one of their types there.
        /// </summary>
        /// <param name="appDomainName">Name of the application domain.</param>
        /// <param name="appDomainBaseDir">Application base directory of the domain (where its dependencies are probed).</param>
        /// <param name="configurationFile">Configuration file of the domain, or <c>null</c> for none.</param>
        /// <param name="assemblies">The images of the assemblies to load.</param>
        /// <param name="references">Paths of further assemblies the loaded ones may need.</param>
        /// <param name="typeName">Name of the type, full or assembly-qualified; an instance is created with its default constructor.</param>
        /// <param name="methodName">Name of the method to invoke.</param>
        /// <param name="args">Arguments of the method; they and the result cross the domain boundary, so they must be serializable.</param>
        /// <returns>The result of the method.</returns>
        public static object Execute(string appDomainName, string appDomainBaseDir, string configurationFile, byte[][] assemblies,
            IEnumerable<string> references, string typeName, string methodName, params object[] args)
        {
            if (assemblies == null) throw new ArgumentNullException("assemblies");
            if (String.IsNullOrEmpty(typeName)) throw new ArgumentNullException("typeName");
            if (String.IsNullOrEmpty(methodName)) throw new ArgumentNullException("methodName");

            AppDomainSetup setup = new AppDomainSetup();
            setup.ApplicationName = appDomainName;
            setup.ApplicationBase = String.IsNullOrEmpty(appDomainBaseDir) ? AppDomain.CurrentDomain.BaseDirectory : appDomainBaseDir;
            if (!String.IsNullOrEmpty(configurationFile))
            {
                setup.ConfigurationFile = configurationFile;
            }

            // The domain is unloaded in finally, even when loading or the call throws. A result
            // must therefore be a serialized copy, not a proxy into the unloaded domain.
            AppDomain domain = AppDomain.CreateDomain(appDomainName ?? "IsolatedAssemblyDomain", null, setup);
            try
            {
                Type loaderType = typeof(IsolatedAssemblyLoader);
                // Creates the loader inside the new domain and gets back a proxy, so Load and
                // Invoke run there.
                IsolatedAssemblyLoader loader = (IsolatedAssemblyLoader)domain.CreateInstanceFromAndUnwrap(loaderType.Assembly.Location, loaderType.FullName);

                List<string> referencePaths = references == null ? new List<string>() : references.ToList();
                // The loader's own assembly is added so the new domain can resolve it by path.
                referencePaths.Add(loaderType.Assembly.Location);
                if (args != null)
                {
                    // the arguments are deserialized in the new domain: their assemblies must be found there
                    referencePaths.AddRange(args.Where(arg => arg != null).Select(arg => arg.GetType().Assembly.Location));
                }
                loader.Load(assemblies, referencePaths.ToArray());

                return loader.Invoke(typeName, methodName, args);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }
    }

    /// <summary>
    /// Lives in the isolated application domain: loads the assemblies there and invokes the method.
    /// </summary>
    internal class IsolatedAssemblyLoader : MarshalByRefObject
    {
        private readonly List<Assembly> loadedField = new List<Assembly>();
        private string[] referencesField = new string[0];

        /// <summary>
        /// Loads the assemblies and resolves their dependencies from the reference paths.
        /// </summary>
        public void Load(byte[][] assemblies, string[] references)
        {
            referencesField = references ?? new string[0];
            // The resolver is attached before loading, so the dependencies of the images are
            // resolved while they load.
            AppDomain.CurrentDomain.AssemblyResolve += ResolveAssembly;

            foreach (byte[] image in assemblies)
            {
                if (image != null)
                {
                    // Images loaded from bytes have no location, so their dependencies are found
                    // only through ResolveAssembly. Null images are skipped.
                    loadedField.Add(Assembly.Load(image));
                }
            }
        }

        /// <summary>
        /// Creates an instance of the type and invokes the method with the given arguments.
        /// </summary>
        public object Invoke(string typeName, string methodName, object[] args)
        {
            args = args ?? new object[0];

            // Type.GetType finds assembly-qualified names, or names in the loader's assembly and
            // mscorlib. Other full names are searched in the loaded images.
            Type type = Type.GetType(typeName, false);
            if (type == null)
            {
                type = loadedField.Select(assembly => assembly.GetType(typeName, false)).FirstOrDefault(item => item != null);
            }
            if (type == null)
            {
                throw new TypeLoadException(String.Format("Type '{0}' was not found in the isolated assemblies.", typeName));
            }

            // A method is chosen by name and parameter count only, with no check of parameter
            // types. With several matching overloads, the first one returned wins.
            MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                .FirstOrDefault(item => item.Name == methodName && item.GetParameters().Length == args.Length);
            if (method == null)
            {
                throw new MissingMethodException(type.FullName, methodName);
            }

            // Only instance methods need an instance, and the type must then have a public
            // parameterless constructor.
            object instance = method.IsStatic ? null : Activator.CreateInstance(type);
            try
            {
                return method.Invoke(instance, args);
            }
            catch (TargetInvocationException ex)
            {
                if (ex.InnerException != null)
                {
                    // Unwraps the reflection wrapper, so callers see the exception the method
                    // itself threw.
                    throw ex.InnerException;
                }
                throw;
            }
        }

        private Assembly ResolveAssembly(object sender, ResolveEventArgs e)
        {
            AssemblyName requested = new AssemblyName(e.Name);

            // Matches on simple name only, ignoring case. Version, culture and key are ignored, so
            // any assembly already loaded with that name is reused.
            Assembly loaded = loadedField.Concat(AppDomain.CurrentDomain.GetAssemblies())
                .FirstOrDefault(assembly => String.Equals(assembly.GetName().Name, requested.Name, StringComparison.OrdinalIgnoreCase));
            if (loaded != null)
            {
                return loaded;
            }

            foreach (string path in referencesField)
            {
                // A reference path is used only if its file name without extension equals the
                // simple name. Example: "Rules.Common.dll" serves "Rules.Common".
                if (File.Exists(path) && String.Equals(Path.GetFileNameWithoutExtension(path), requested.Name, StringComparison.OrdinalIgnoreCase))
                {
                    return Assembly.LoadFrom(path);
                }
            }

            // Returning null lets the load fail with the runtime's own exception.
            return null;
        }
    }
}
