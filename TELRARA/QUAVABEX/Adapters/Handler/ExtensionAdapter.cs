/*
 * Handles ExtensionDataCommand by running the command's compiled extension assembly in a
 * separately named application domain. ExecuteRule resolves the command's parameters into a
 * name-to-value dictionary and wraps it in a RuleRequest. It passes the extension bytes, class
 * name and method name to IsolatedAssemblyHelper.Execute and wraps the returned RuleResponse in a
 * ResponseResult keyed by the command's code.
 */
using System;
using System.Collections.Generic;

using System.Linq;
using System.Xml.Linq;

using TELRARA.Framework.Util;
using TELRARA.Framework.Reflection;
using TELRARA.Framework.Security;
using TELRARA.Framework.Service.Parameters;

using TELRARA.QUAVABEX.Common.Domain.Model;

using TELRARA.QUAVABEX.Common.Adapters.Domain;
using TELRARA.QUAVABEX.Common.Domain.Result;
using TELRARA.QUAVABEX.Rules.Common;

namespace TELRARA.QUAVABEX.Adapters.Handler
{
    [Serializable]
    internal class ExtensionAdapter :
         BaseCSharpAdapter
    {
        public ExtensionAdapter(CSharpRuleConfiguration configuration, ICompiledStoreAdapter compiledStoreAdapter)
            : base(configuration, compiledStoreAdapter)
        {
        }

        #region PrsAdapter

        public override bool CanHandle(DataCommand command)
        {
            ValidationHelper.ValidateNotNullObject(command, "command");

            // Matches by runtime type, so subclasses of ExtensionDataCommand are accepted too.
            return command is ExtensionDataCommand;
        }

        protected override BaseResult ExecuteRule(SecurityToken token, string domain, DataCommand dataCommand, ParameterCollection parameters, Action<string, object> handler)
        {
            ValidationHelper.ValidateNotNullObject(token, "token");
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullObject(dataCommand, "dataCommand");

            ExtensionDataCommand extensionDataCommand = dataCommand as ExtensionDataCommand;

            // Combines the call's parameters with the command's declared parameter collection,
            // resolved for this token and domain.
            Dictionary<string, object> paramValues = GetCommandParameters(token, domain, parameters, (extensionDataCommand as BaseDataCommand).ParameterCollection);

            XElement data = new XElement("Data");
            List<string> extensionData = new List<string>();

            if (data.HasElements)
            {
                data.Elements().ToList().ForEach(el => { paramValues[el.Name.LocalName] = el.Value.ToString(); extensionData.Add(el.Name.LocalName); });                
            }
            
            // The domain name depends only on the command name, so repeated runs of one command
            // reuse the same name.
            var domainName = "RuleAppDomain_" + extensionDataCommand.Name;
            var mainLibPath = GenerateCommonLibsPath();
            var commonLibsPath = GenerateCommonLibsPath();
            // References for the isolated run are collected from the assemblies found in the
            // common libraries directory.
            var references = CompileHelper.GetReferencesFromDir(commonLibsPath);
            RuleRequest request = new RuleRequest(paramValues);
            // The extension is passed as a single assembly image, and the result is cast directly,
            // so a method that returns anything other than a RuleResponse throws
            // InvalidCastException here.
            RuleResponse extensionResponse = (RuleResponse)IsolatedAssemblyHelper.Execute(domainName, mainLibPath, null, new byte[][] { extensionDataCommand.Extension }, references, extensionDataCommand.ClassName, extensionDataCommand.MethodName, request);

            return new ResponseResult(extensionDataCommand.Code, extensionResponse);
        }

        #endregion
    }

}
