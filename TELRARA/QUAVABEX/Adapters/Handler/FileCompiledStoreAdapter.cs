using TELRARA.QUAVABEX.Common.Adapters.Domain;
using TELRARA.QUAVABEX.Common.Adapters.Interfaces;
using TELRARA.QUAVABEX.Common.Domain.Model;
using TELRARA.Framework.Util;
using System.IO;

namespace TELRARA.QUAVABEX.Adapters.Handler
{
    /// <summary>
    /// Compiled store adapter that keeps compiled rules as files in a directory.
    /// </summary>
    internal class FileCompiledStoreAdapter : ICompiledStoreAdapter
    {
        /// <summary>
        /// Gets/Sets the configuration.
        /// </summary>
        /// <value>The configuration.</value>
        internal FileStoreAdapterConfiguration Configuration { get; set; }

        /// <summary>
        /// Constructor with configuration.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        public FileCompiledStoreAdapter(FileStoreAdapterConfiguration configuration)
        {
            ValidationHelper.ValidateNotNullObject(configuration, "configuration");
            Configuration = configuration;
        }

        /// <summary>
        /// Gets the compiled rule of the specified command.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <returns>Returns the compiled rule, or null if it is not stored.</returns>
        public CompiledRuleWrapper GetCompiledRule(CSharpDataCommand command)
        {
            ValidationHelper.ValidateNotNullObject(command, "command");
            // The file name is the CompiledName unchanged. For example, BaseDir "rules" and
            // CompiledName "Orders" give "rules\Orders" on Windows.
            var path = Path.Combine(Configuration.BaseDir, GetCommandPath(command));
            // A missing file means the rule is not stored, so null is returned instead of an
            // exception.
            if (File.Exists(path))
            {
                return new CompiledRuleWrapper(path);
            }
            return null;
        }

        /// <summary>
        /// Stores the compiled rule of the specified command.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="rule">The compiled rule.</param>
        public void PutCompiledRule(CSharpDataCommand command, CompiledRuleWrapper rule)
        {
            ValidationHelper.ValidateNotNullObject(command, "command");
            ValidationHelper.ValidateNotNullObject(rule, "rule");
            var path = Path.Combine(Configuration.BaseDir, GetCommandPath(command));
            // This overwrites any existing file for the command. Nothing here creates BaseDir, so
            // it must already exist.
            File.WriteAllBytes(path, rule.Assembly);
        }

        /// <summary>
        /// Gets the file path of the specified command, relative to the base directory.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <returns>Returns the command path.</returns>
        protected string GetCommandPath(CSharpDataCommand command)
        {
            ValidationHelper.ValidateNotNullObject(command, "command");
            // NormalizeCommandName returns the name as given, so commands with equal CompiledName
            // values map to one file.
            return Utils.NormalizeCommandName(command.CompiledName);
        }

        /// <summary>
        /// Removes the stored compiled rule of the specified command.
        /// </summary>
        /// <param name="command">The command.</param>
        public void PurgeCompiledCommandCache(CSharpDataCommand command)
        {
            // There is no null check here because GetCommandPath rejects a null command. An absent
            // file is skipped, so purging twice is harmless.
            var path = Path.Combine(Configuration.BaseDir, GetCommandPath(command));
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// Removes all stored compiled rules.
        /// </summary>
        public void PurgeCompiledCommandsCache()
        {
            // The whole store is cleared through BaseDir in one call, not command by command.
            IOHelper.CleanDirectory(Configuration.BaseDir);
        }
    }
}
