/*
 * Resolves parameter values written as @expression@ markers by evaluating them against a shared
 * name-to-object dictionary. A context is built around a required IDataService. Callers fill
 * Context, then call EvaluateParameters with a command or a parameter collection. Each parameter
 * value is checked with ParameterMustBeEvaluated, and when EvalHelper.Eval reports success the
 * value is overwritten in place.
 */
using System.Collections.Generic;
using TELRARA.Framework.Reflection;
using TELRARA.QUAVABEX.Common.Domain.Model;
using TELRARA.Framework.Service.Parameters;
using TELRARA.Framework.Util;
using TELRARA.QUAVABEX.Common.Services;
using System;

namespace TELRARA.QUAVABEX.Common.Adapters.Domain
{
    public class ExecutionContext
    {
        #region Variables

        private Dictionary<string, object> contextField;
        private IDataService dataServiceField;

        #endregion Variables

        #region Properties

        public IDataService DataService { get { return dataServiceField; } set { dataServiceField = value; } }
        /// <summary>
        /// Created empty on first read, and recreated after being set to null, so Eval is never
        /// handed a null dictionary.
        /// </summary>
        public Dictionary<string, object> Context { get { if (contextField == null) contextField = new Dictionary<string, object>(); return contextField; } set { contextField = value; } }

        Action<string, object> handlerField;
        public Action<string, object> Handler { get { return handlerField; } set { handlerField = value; } }

        #endregion Properties

        #region Constructors

        public ExecutionContext(IDataService service)
        {
            ValidationHelper.ValidateNotNullObject(service, "service");

            DataService = service;
        }

        #endregion Constructors

        public virtual void EvaluateParameters(DataCommand command)
        {
            // Only BaseDataCommand carries parameters; other command types, and a null command,
            // pass through unchanged.
            if (command is BaseDataCommand)
            {
                EvaluateParameters((command as BaseDataCommand).ParameterCollection);
            }
        }

        public virtual void EvaluateParameters(ParameterCollection parameters)
        {
            ValidationHelper.ValidateNotNullObject(parameters, "parameters");

            string expression;
            object value;

            foreach (var parameter in parameters)
            {
                if (ParameterMustBeEvaluated(parameter.Value, out expression))
                {
                    // On a failed evaluation the parameter keeps its marker string, e.g. it stays
                    // "@Total@".
                    if (EvalHelper.Eval(expression, Context, out value))
                        parameter.Value = value;
                }
            }
        }

        protected virtual bool ParameterMustBeEvaluated(object value, out string expression)
        {
            expression = null;

            string strValue = value as string;

            if (String.IsNullOrEmpty(strValue)) return false;

            // Only string values wrapped in @ qualify. Trim('@') strips every leading and trailing
            // @, so "@@Rate@" gives "Rate" and a lone "@" gives an empty expression.
            if (strValue.StartsWith("@") && strValue.EndsWith("@"))
            {
                expression = strValue.Trim('@');
                return true;
            }

            return false;
        }
    }
}
