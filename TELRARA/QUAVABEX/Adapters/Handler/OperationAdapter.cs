/*
 * Reuses the C# rule pipeline for operation commands: CanHandle accepts only OperationCommand
 * instances, and compilation is left to the inherited CompileRule.
 */
using TELRARA.Framework.Util;
using TELRARA.QUAVABEX.Common.Adapters.Domain;
using TELRARA.QUAVABEX.Common.Domain.Model;

namespace TELRARA.QUAVABEX.Adapters.Handler
{
	internal class OperationAdapter : CSharpAdapter
	{
		public OperationAdapter(CSharpRuleConfiguration configuration, ICompiledStoreAdapter compiledStoreAdapter)
			: base(configuration, compiledStoreAdapter)
		{ }

		public override bool CanHandle(DataCommand command)
		{
			ValidationHelper.ValidateNotNullObject(command, "command");
			return command is OperationCommand;
		}

		protected override CompiledRuleWrapper CompileRule(CSharpDataCommand command)
		{
			return base.CompileRule(command);
		}
	}
}
