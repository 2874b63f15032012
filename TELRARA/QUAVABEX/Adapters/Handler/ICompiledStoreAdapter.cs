/*
 * Declares storing, fetching and purging compiled rule wrappers keyed by data command.
 */
namespace TELRARA.QUAVABEX.Adapters.Handler
{
    #region Using Directives

    using TELRARA.QUAVABEX.Common.Domain.Model;
    using TELRARA.Framework.Service.Adapters.Interfaces;

    #endregion

    /// <summary>Represents the store adapter for compiled query.</summary>
    public interface ICompiledStoreAdapter
    {
        CompiledRuleWrapper GetCompiledRule(CSharpDataCommand command);

        void PutCompiledRule(CSharpDataCommand command, CompiledRuleWrapper rule);

        void PurgeCompiledCommandCache(CSharpDataCommand command);

        /// <summary>
        /// Purges for every command, where the method above takes one command to purge.
        /// </summary>
        void PurgeCompiledCommandsCache();
    }
}
