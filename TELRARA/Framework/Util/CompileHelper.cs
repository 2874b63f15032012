using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.CodeDom.Compiler;
using System.Reflection;
using Microsoft.CSharp;
using TELRARA.Framework.Exceptions;


namespace TELRARA.Framework.Util
{
    /// <summary>
    /// Helper class for compile strategy.
    /// </summary>
    public static class CompileHelper
    {
        /// <summary>
        /// Compile body to assembly.
        /// </summary>
        /// <param name="outputAssemblyPath">Output assembly path.</param>
        /// <param name="references">List of assemblies referencies.</param>
        /// <param name="body">Body.</param>
        /// <exception cref="TELRARA.Framework.Exceptions.CompilationException">Error compiling code.</exception>
        public static void CompileAssembly(string outputAssemblyPath, IEnumerable<string> references, string body)
        {
            ValidationHelper.ValidateNotNullString(outputAssemblyPath, "outputAssemblyPath");

            CompilerParameters parameters = new CompilerParameters
                                                {
                                                    GenerateInMemory = false,
                                                    GenerateExecutable = false,
                                                    IncludeDebugInformation = false,
                                                    OutputAssembly = outputAssemblyPath
                                                };
            // With no system path, bare DLL file names such as "System.dll" are passed to the
            // compiler.
            parameters.ReferencedAssemblies.AddRange(GetReferences(null, references));

            // "CompilerVersion" = "v3.5" selects the C# 3.5 compiler, so the source must not use
            // newer language features.
            CSharpCodeProvider provider = new CSharpCodeProvider(new Dictionary<string, string>{ { "CompilerVersion", "v3.5"} });
            CompilerResults results = provider.CompileAssemblyFromSource(parameters, body);
            if (results.Errors.HasErrors)
            {
                throw new CompilationException("Compilation exception", results.Errors);
            }
        }

        /// <summary>
        /// Compile files to assembly.
        /// </summary>
        /// <param name="outputAssemblyPath">Output assembly path.</param>
        /// <param name="references">List of assemblies referencies.</param>
        /// <param name="files">Source body file paths.</param>
        /// <exception cref="TELRARA.Framework.Exceptions.CompilationException">Error compiling code.</exception>
        public static void CompileAssemblyFromFiles(string outputAssemblyPath, IEnumerable<string> references, string[] files)
        {
            ValidationHelper.ValidateNotNullString(outputAssemblyPath, "outputAssemblyPath");
            ValidationHelper.ValidateNotNullObject(files, "files");

            CompilerParameters parameters = new CompilerParameters
            {
                GenerateInMemory = false,
                GenerateExecutable = false,
                IncludeDebugInformation = false,
                OutputAssembly = outputAssemblyPath
            };
            parameters.ReferencedAssemblies.AddRange(GetReferences(null, references));

            CSharpCodeProvider provider = new CSharpCodeProvider(new Dictionary<string, string> { { "CompilerVersion", "v3.5" } }); 
            CompilerResults results = provider.CompileAssemblyFromFile(parameters, files);
            if (results.Errors.HasErrors)
            {
                throw new CompilationException("Compilation exception", results.Errors);
            }
        }

        /// <summary>
        /// Get assembly referencies
        /// </summary>
        /// <param name="commonLibsPath">Common libs path.</param>
        /// <param name="referenceLibsPath">Business object references libs path.</param>
        /// <param name="usedReferences">Used referencies.</param>
        /// <returns>List of assemblies referencies</returns>
        public static IEnumerable<string> GetReferences(string commonLibsPath, string referenceLibsPath, IEnumerable<string> usedReferences)
        {
            List<string> references = new List<string>();
            if (!String.IsNullOrEmpty(commonLibsPath) && Directory.Exists(commonLibsPath))
            {
                references.AddRange(Directory.GetFiles(commonLibsPath, "*.dll"));
            }

            if (!String.IsNullOrEmpty(referenceLibsPath) && Directory.Exists(referenceLibsPath) && usedReferences != null)
            {
                references.AddRange(Directory.GetFiles(referenceLibsPath, "*.dll").Where(item =>usedReferences.Contains(Path.GetFileNameWithoutExtension(item))));
            }

            return references;
        }

        /// <summary>
        /// Get assembly referencies from directory
        /// </summary>
        /// <param name="commonLibsPath">Common libs path.</param>
        /// <returns>List of assemblies referencies.</returns>
        public static IEnumerable<string> GetReferencesFromDir(string commonLibsPath)
        {
            List<string> references = new List<string>();
            if (!String.IsNullOrEmpty(commonLibsPath) && Directory.Exists(commonLibsPath))
            {
                references.AddRange(Directory.GetFiles(commonLibsPath, "*.dll"));
            }
            return references;
        }

        /// <summary>
        /// Get list of using use files references.
        /// </summary>
        /// <param name="references">References list with full path.</param>
        /// <returns>List of assembly names.</returns>
        public static IEnumerable<string> GetUsings(IEnumerable<string> references)
        {
            return references.Select(referense => AssemblyName.GetAssemblyName(referense).Name).ToList();
        }

        /// <summary>
        /// Combile fullName contains namespace and class Name.
        /// </summary>
        /// <param name="ns">Namespace.</param>
        /// <param name="className">Class name.</param>
        /// <returns>Combine name.</returns>
        public static string GetFullClassName(string ns, string className)
        {
            return string.Format("{0}.{1}", ns, className);
        }

        /// <summary>
        /// Combile fullName contains namespace, class name and typeName.
        /// </summary>
        /// <param name="ns">Namespace.</param>
        /// <param name="className">Class name.</param>
        /// <param name="typeName">Type name.</param>
        /// <returns>Combine name.</returns>
        public static string GetFullTypeName(string ns, string className, string typeName)
        {
            return string.Format("{0}.{1}, {2}", ns, className, typeName);
        }

        /// <summary>
        /// Get default using using from rule body.
        /// </summary>
        /// <returns>Default using.</returns>
        public static IEnumerable<string> GetUsingDefault()
        {
            return new[] { "System", "System.Collections", "System.Collections.Generic", "System.Xml", "System.Data", "System.Net", "System.Configuration", 
                "System.Linq", "System.Xml.Linq", "System.Collections.Specialized", "System.ServiceModel", "System.Web", "TELRARA.QUAVABEX.Rules.Common", "TELRARA.Framework.Service.Parameters"};
        }

        /// <summary>
        /// Get full path all libs that used.
        /// </summary>
        /// <param name="systemLibsPath">Path where system libs placed.</param>
        /// <param name="references">List of referencies.</param>
        /// <returns>Referenced libs in body.</returns>
        private static string[] GetReferences(string systemLibsPath, IEnumerable<string> references)
        {
            systemLibsPath = systemLibsPath ?? "";
            var result = new List<string>();
            string[] commonSystemLibs = new[]
                                            {
                                                Path.Combine(systemLibsPath, "System.dll"), // add System.dll because it allways added
                                                Path.Combine(systemLibsPath, "System.Core.dll"), // add System.Core.dll because it allways added
                                                Path.Combine(systemLibsPath, "System.Xml.dll"), // add System.Xml.dll because it allways added
                                                Path.Combine(systemLibsPath, "System.Data.dll"), // add System.Data.dll because it allways added
                                                Path.Combine(systemLibsPath, "System.Configuration.dll"), // add System.Configuration.dll because it allways added
                                                Path.Combine(systemLibsPath, "System.Xml.Linq.dll"), // add System.Xml.Linq.dll because it allways added
                                                Path.Combine(systemLibsPath, "System.ServiceModel.dll"), // add System.ServiceModel.dll because it allways added
                                                Path.Combine(systemLibsPath, "System.Web.dll")
                                            };
            result.AddRange(commonSystemLibs);
            var libsToLoad = new List<string>();
            // Every reference is opened with AssemblyName.GetAssemblyName, so each entry must be
            // an existing assembly file. A null references list throws.
            references.ToList().ForEach(item =>
                                            {
                                                if (!libsToLoad.Contains(AssemblyName.GetAssemblyName(item).FullName))
                                                {
                                                    libsToLoad.Add(item);
                                                }
                                            });
            result.AddRange(libsToLoad);
            return result.ToArray();
        }
    }
}
