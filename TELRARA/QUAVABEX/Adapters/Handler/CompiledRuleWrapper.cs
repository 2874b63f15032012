/*
 * Holds an assembly file's raw bytes and its AssemblyName, both read from the same path in the
 * constructor. GetAssemblyName runs first, so a file that is not a valid assembly throws before
 * its bytes are read.
 */
using System.IO;
using System.Reflection;

using TELRARA.Framework.Reflection;
using TELRARA.Framework.Util;

namespace TELRARA.QUAVABEX.Adapters.Handler
{
    public class CompiledRuleWrapper
    {
        public byte[] Assembly { get; private set; }

        public AssemblyName AssemblyName { get; private set; }

        public CompiledRuleWrapper(string assemblyPath)
        {
            ValidationHelper.ValidateNotNullString(assemblyPath, "assemblyPath");

            AssemblyName = AssemblyName.GetAssemblyName(assemblyPath);
            Assembly = File.ReadAllBytes(assemblyPath);
        }
    }
}
