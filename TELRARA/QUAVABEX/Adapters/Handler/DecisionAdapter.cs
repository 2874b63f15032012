/*
 * Evaluates a decision command by trying its variants in order and returning the outputs of the
 * first variant whose predicate holds. Execute checks the arguments and the command type,
 * DoExecute turns the boolean outcome of ExecuteDecision into a DecisionResult, and
 * EvaluateVariant sends each variant to a handler chosen by its predicate type. SQL predicates and
 * SQL output expressions run through the database adapter with an extra output parameter named
 * Result. Reference-table predicates first query an object through the direct command adapter,
 * turn each returned row into a new variant and evaluate those variants recursively. When a
 * variant matches, ProcessVariantResult evaluates its parameter map into text output parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TELRARA.QUAVABEX.Common.Adapters.Domain;
using TELRARA.QUAVABEX.Common.Adapters.Interfaces;
using TELRARA.QUAVABEX.Common.Domain.Model;
using TELRARA.QUAVABEX.Common.Domain.Result;
using TELRARA.QUAVABEX.Exceptions;
using TELRARA.Config.Common.Domain.Rule;
using TELRARA.Framework.Security;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Service.Adapters.Validation;
using TELRARA.Framework.Service.Parameters;
using TELRARA.Framework.Util;
using TELRARA.Persistence.Query.ObjectQuery;
using Common.Logging;
using Braverex.Localization.Common;

namespace TELRARA.QUAVABEX.Adapters.Handler
{
    /// <summary>
    /// Per-call data travels only through arguments and out values; the only instance state is the
    /// three adapters assigned in the constructor. Most steps are protected virtual so a subclass
    /// can replace one of them.
    /// </summary>
    internal class DecisionAdapter :
        ICommandAdapter
    {
        /// <summary>
        /// Alias of the selected condition column in the reference-table query. The alias of its
        /// type column is derived from it, giving CONDITIONATTRIBUTECODE_TYPE, and rows are read
        /// back through the upper-cased form.
        /// </summary>
        private const string ConditionAttributeCode = "ConditionAttributeCode";
        /// <summary>
        /// Serves both as the attribute code and as the alias of the first column selected from the
        /// reference object.
        /// </summary>
        private const string PrimaryAttributeCode = "Id";

        private static readonly ILog loggerField = LogManager.GetLogger(typeof(DecisionAdapter));
        private IConfigurationAdapter configurationAdapter;
        private IDbAdapter dbAdapter;
        private ICommandAdapter directAdapter;

        protected static ILog Logger
        {
            get { return loggerField; }
        }

        protected IConfigurationAdapter ConfigurationAdapter
        {
            get { return this.configurationAdapter; }
            set { this.configurationAdapter = value; }
        }

        /// <summary>
        /// Runs SQL predicates and SQL output expressions, and through IsPositive decides whether a
        /// predicate value counts as a match.
        /// </summary>
        protected IDbAdapter DbAdapter
        {
            get { return this.dbAdapter; }
            set { this.dbAdapter = value; }
        }

        /// <summary>
        /// Runs the paginated object query that lists the rows of a reference table.
        /// </summary>
        protected ICommandAdapter DirectAdapter
        {
            get { return this.directAdapter; }
            set { this.directAdapter = value; }
        }

        /// <summary>
        /// Both adapters are created from the same configuration adapter. A null argument fails
        /// validation before any property is assigned.
        /// </summary>
        public DecisionAdapter(IConfigurationAdapter configurationAdapter, IDbAdapterProvider dbAdapterProvider, ICommandAdapterProvider directAdapterProvider)
        {
            ValidationHelper.ValidateNotNullObject(configurationAdapter, "configurationAdapter");
            ValidationHelper.ValidateNotNullObject(dbAdapterProvider, "dbAdapterProvider");
            ValidationHelper.ValidateNotNullObject(directAdapterProvider, "directAdapterProvider");
            this.ConfigurationAdapter = configurationAdapter;
            this.DbAdapter = dbAdapterProvider.Create(configurationAdapter);
            this.DirectAdapter = directAdapterProvider.Create(configurationAdapter);
        }

        /// <summary>
        /// Only this entry point validates context. A command of another type raises
        /// ArgumentException here rather than the InvalidDataCommandException thrown by DoExecute.
        /// </summary>
        public BaseResult Execute(ExecutionContext context, SecurityToken token, string domain, DataCommand command, ParameterCollection parameters)
        {
            ValidationHelper.ValidateNotNullObject(token, "token");
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullObject(command, "command");
            ValidationHelper.ValidateNotNullObject(parameters, "parameters");
            ValidationHelper.ValidateNotNullObject(context, "context");

            var typedDataCommand = command as DecisionDataCommand;
            if (typedDataCommand == null)
            {
                throw new ArgumentException("Command is not Decision data command");
            }

            return DoExecute(context, token, domain, typedDataCommand, parameters);
        }

        /// <summary>
        /// Reports the decision as a count: 1 when some variant matched and 0 when none did,
        /// together with that variant's output parameters. For example, if three variants are
        /// present and only the second predicate is positive, the result is DecisionResult(code, 1,
        /// outputs of the second variant).
        /// </summary>
        protected virtual BaseResult DoExecute(ExecutionContext context, SecurityToken token, string domain, DataCommand command, ParameterCollection parameters)
        {
            ValidationHelper.ValidateNotNullObject(token, "token");
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullObject(command, "command");
            ValidationHelper.ValidateNotNullObject(parameters, "parameters");

            // Repeats the type test of Execute for callers that reach this protected virtual
            // method without going through Execute, such as subclasses.
            if (!CanHandle(command))
            {
                throw new InvalidDataCommandException(command);
            }

            var decisionDataCommand = command as DecisionDataCommand;
            if (decisionDataCommand != null)
            {
                var result = ExecuteDecision(context, token, domain, decisionDataCommand, parameters, out var outputParameters);
                return new DecisionResult(command.Code, result ? 1 : 0, outputParameters);
            }

            throw new InvalidDataCommandException(command);
        }

        #region ICommandAdapter Members

        /// <summary>
        /// Accepts DecisionDataCommand instances and instances of any type derived from it.
        /// </summary>
        public bool CanHandle(DataCommand command)
        {
            ValidationHelper.ValidateNotNullObject(command, "command");

            return command is DecisionDataCommand;
        }

        public void PurgeCommandCache(SecurityToken token, string domain, DataCommand command)
        {
            // nothing to purge
        }

        public void PurgeDomainCache(SecurityToken token, string domain)
        {
            //nothing to purge
        }

        #endregion

        #region Process commands methods

        /// <summary>
        /// Tries variants in collection order and stops at the first evaluation that returns true,
        /// so an earlier catch-all variant hides every later one. Each attempt overwrites the out
        /// collection. When nothing matches, the out collection holds the last attempt's
        /// collection, which stays empty for the predicate kinds that can return false.
        /// Reference-table predicates call this method again with a generated command.
        /// </summary>
        protected virtual bool ExecuteDecision(ExecutionContext execCtx, SecurityToken securityToken, string domain, DecisionDataCommand decisionDataCommand, ParameterCollection parameters, out ParameterCollection outputParameters)
        {
            ValidationHelper.ValidateNotNullObject(decisionDataCommand, "decisionDataCommand");
            ValidationHelper.ValidateNotNullObject(parameters, "parameters");

            // Needed when the command has no variants, because then the loop never assigns the out
            // value.
            outputParameters = new ParameterCollection();

            foreach (DecisionVariant variant in decisionDataCommand.Variants)
            {
                if (EvaluateVariant(execCtx, securityToken, domain, decisionDataCommand, variant, parameters, out outputParameters))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Chooses the handler by the runtime type of variant.Predicate, and SQL non-query and
        /// scalar predicates share one handler. Any other predicate type, including a null
        /// predicate, falls through every cast and ends in InvalidOperationException.
        /// </summary>
        protected virtual bool EvaluateVariant(ExecutionContext execCtx, SecurityToken securityToken, string domain, DecisionDataCommand decisionDataCommand, DecisionVariant variant,
            ParameterCollection parameters, out ParameterCollection outputParameters)
        {
            ValidationHelper.ValidateNotNullObject(variant, "variant");
            ValidationHelper.ValidateNotNullObject(decisionDataCommand, "decisionDataCommand");
            ValidationHelper.ValidateNotNullObject(parameters, "parameters");
            outputParameters = new ParameterCollection();

            var predicate = variant.Predicate as CatchAllPredicate;
            if (predicate != null)
            {
                return ProcessCatchAllPredicate(execCtx, securityToken, domain, decisionDataCommand, predicate, variant.ParameterMap, parameters, out outputParameters);
            }

            var variantPredicate = variant.Predicate as SqlNonQueryPredicate;
            if (variantPredicate != null)
            {
                return ProcessNonReaderPredicate(execCtx, securityToken, domain, decisionDataCommand, variant, variantPredicate, parameters, out outputParameters);
            }

            var scalarPredicate = variant.Predicate as SqlScalarPredicate;
            if (scalarPredicate != null)
            {
                return ProcessNonReaderPredicate(execCtx, securityToken, domain, decisionDataCommand, variant, scalarPredicate, parameters, out outputParameters);
            }

            var referenceTablePredicate = variant.Predicate as ReferenceTablePredicate;
            if (referenceTablePredicate != null)
            {
                return ProcessReferenceTablePredicate(execCtx, securityToken, domain,
                    decisionDataCommand, variant, referenceTablePredicate,
                    parameters, out outputParameters);
            }

            throw new InvalidOperationException(string.Format("Variant type '{0}' is not supported.", variant.GetType().Name));
        }

        /// <summary>
        /// Always matches. The parameter map is evaluated with the constant true passed as the
        /// result argument.
        /// </summary>
        protected virtual bool ProcessCatchAllPredicate(ExecutionContext execCtx, SecurityToken securityToken, string domain, DecisionDataCommand decisionDataCommand,
            CatchAllPredicate predicate, Dictionary<Parameter, Expression> parameterMap, ParameterCollection parameters, out ParameterCollection outputParameters)
        {
            // evaluated output values
            ProcessVariantResult(execCtx, securityToken, domain, decisionDataCommand, predicate, parameterMap, true, parameters, out outputParameters);

            return true;
        }

        /// <summary>
        /// Runs the predicate SQL and counts the variant as matched only when DbAdapter.IsPositive
        /// accepts the returned value. Outputs are evaluated only on a match; otherwise the out
        /// collection stays empty and false is returned.
        /// </summary>
        protected virtual bool ProcessNonReaderPredicate(ExecutionContext execCtx, SecurityToken securityToken, string domain, DecisionDataCommand decisionDataCommand, DecisionVariant variant, Predicate predicate, ParameterCollection parameters, out ParameterCollection outputParameters)
        {
            outputParameters = new ParameterCollection();

            // The command definition gets the decision command's declared parameters plus a
            // numeric output parameter named Result. Both command kinds also carry the decision
            // command's placeholders.
            var sqlParameters = new ParameterCollection(decisionDataCommand.ParameterCollection);
            sqlParameters.AddParameter(new Parameter("Result", ParameterType.btype_number, ParameterDirection.Output));

            SqlDataCommand cmd = null;
            if (predicate is SqlNonQueryPredicate)
            {
                cmd = new NonQuerySqlDataCommand
                {
                    Code = "sqlNonQueryPredicate",
                    Name = "sqlNonQueryPredicate",
                    CommandText = (predicate as SqlNonQueryPredicate).CommandText,
                    CommandType = CommandType.Text,
                    ParameterCollection = sqlParameters,
                    PlaceholdersCollection = decisionDataCommand.PlaceholdersCollection
                };
            }
            else if (predicate is SqlScalarPredicate)
            {
                cmd = new ScalarSqlDataCommand
                {
                    Code = "scalarSqlDataCommand",
                    CommandText = (predicate as SqlScalarPredicate).CommandText,
                    CommandType = CommandType.Text,
                    ParameterCollection = sqlParameters,
                    PlaceholdersCollection = decisionDataCommand.PlaceholdersCollection
                };
            }
            else
            {
                throw new InvalidOperationException(string.Format("Predicate type '{0}' is not supported.", predicate.GetType().Name));
            }

            // The values sent to the database are a new collection built from the caller's
            // parameters, with a matching Result output added.
            var dbParameters = new ParameterCollection(parameters);
            dbParameters.AddParameter(new Parameter("Result", ParameterType.btype_number, ParameterDirection.Output));
            object nonReaderResult = null;
            // A non-query reports its value through the Result output parameter, and the value
            // stays null when that parameter is absent. For a scalar, the Value of the returned
            // object is taken instead.
            if (predicate is SqlNonQueryPredicate)
            {
                var execParams = DbAdapter.ExecuteNonReader(securityToken, domain, cmd, dbParameters, execCtx.Handler);
                if (execParams.Parameters.TryGetParameterByName("Result", out var nonReaderParameter))
                {
                    nonReaderResult = nonReaderParameter.Value;
                }
            }
            else if (predicate is SqlScalarPredicate)
            {
                var nonReaderResultParameters = DbAdapter.ExecuteNonReader(securityToken, domain, cmd, dbParameters, execCtx.Handler);
                nonReaderResult = nonReaderResultParameters.Value;
            }

            // A null value from either branch reaches IsPositive unchanged, so the database
            // adapter alone decides how null counts.
            if (DbAdapter.IsPositive(nonReaderResult))
            {
                ProcessVariantResult(execCtx, securityToken, domain, decisionDataCommand, predicate, variant.ParameterMap, nonReaderResult, parameters, out outputParameters);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Expands the reference table into an inline decision and evaluates it with the same
        /// parameters. Its outcome and outputs become this variant's outcome and outputs.
        /// </summary>
        protected virtual bool ProcessReferenceTablePredicate(ExecutionContext execCtx, SecurityToken securityToken, string domain,
            DecisionDataCommand decisionDataCommand, DecisionVariant variant, ReferenceTablePredicate predicate, ParameterCollection parameters, out ParameterCollection outputParameters)
        {
            var decisionCommand = CreateDecisionCommandFromVariant(execCtx, securityToken, domain, decisionDataCommand, variant, predicate, parameters);

            return ExecuteDecision(execCtx, securityToken, domain, decisionCommand, parameters, out outputParameters);
        }

        /// <summary>
        /// Builds one object query that returns, for each row of the referenced object, its Id and
        /// a value column plus a type column for every output parameter mapped to an attribute. The
        /// query also returns a condition column and its type column. Each row then becomes a
        /// variant whose predicate is the row's condition text and whose outputs are built from the
        /// row's values.
        /// </summary>
        protected virtual DecisionDataCommand CreateDecisionCommandFromVariant(ExecutionContext execCtx, SecurityToken securityToken, string domain,
            DecisionDataCommand decisionDataCommand, DecisionVariant variant, ReferenceTablePredicate predicate, ParameterCollection parameters)
        {
            // Object and attribute references are written between @ signs, for example @Obj.Id@
            // for the Id attribute of an object Obj.
            var query = new ObjectSelectQuery("@" + predicate.ObjectCode + "@");

            query.Columns.Add(new ObjectSelectColumn(string.Format("@{0}.{1}@", predicate.ObjectCode, PrimaryAttributeCode), PrimaryAttributeCode));

            // Records which parameters got columns. Only these are read back from the rows, so map
            // entries that are not DecisionActionExpression, or that have no AttributeCode, are
            // left out of the generated variants.
            var addedParameterNames = new List<string>();
            foreach (var expression in variant.ParameterMap)
            {
                var item = expression;
                if (item.Value is DecisionActionExpression decisionActionExpression)
                {
                    if (decisionActionExpression.AttributeCode != null)
                    {
                        addedParameterNames.Add(item.Key.Name);

                        query.Columns.Add(new ObjectSelectColumn(
                            string.Format("@{0}.{1}@", predicate.ObjectCode, decisionActionExpression.AttributeCode), item.Key.Name));
                        // The type column comes from a row attribute when AttributeCodeType is
                        // set. Otherwise it is the expression's fixed Type as a numeric constant,
                        // the same for every row. For a parameter Rate mapped to attribute Val,
                        // this adds @Obj.Val@ as Rate and a RATE_TYPE column.
                        if (!string.IsNullOrEmpty(decisionActionExpression.AttributeCodeType))
                        {
                            query.Columns.Add(new ObjectSelectColumn(
                                string.Format("@{0}.{1}@", predicate.ObjectCode, decisionActionExpression.AttributeCodeType), GetTypeAttributeName(item.Key.Name)));
                        }
                        else
                        {
                            query.Columns.Add(new ObjectSelectColumn(ObjectExpression.Constant(ObjectConstant.Number((int)decisionActionExpression.Type)),
                                                                     GetTypeAttributeName(item.Key.Name)));
                        }
                    }
                }
            }

            // The condition column is always selected. Its type comes from an attribute only for
            // AttributeCondition rules that name a type attribute; in every other case it is the
            // predicate's rule type as a numeric constant.
            query.Columns.Add(new ObjectSelectColumn(string.Format("@{0}.{1}@", predicate.ObjectCode, predicate.ConditionAttributeCode), ConditionAttributeCode));

            if (!string.IsNullOrEmpty(predicate.ConditionAttributeTypeCode) && predicate.ConditionRuleType == ConditionRuleType.AttributeCondition)
            {
                query.Columns.Add(new ObjectSelectColumn(string.Format("@{0}.{1}@", predicate.ObjectCode, predicate.ConditionAttributeTypeCode), GetTypeAttributeName(ConditionAttributeCode)));
            }
            else
            {
                query.Columns.Add(new ObjectSelectColumn(ObjectExpression.Constant(ObjectConstant.Number((int)predicate.ConditionRuleType)),
                                                         GetTypeAttributeName(ConditionAttributeCode)));
            }

            // Rows become variants in the order they are returned, so this sort decides which row
            // wins when several conditions are positive.
            if (!string.IsNullOrEmpty(predicate.Sort))
            {
                query.OrderBy.Add(new ObjectOrderByTerm(ObjectExpression.Attribute(string.Format("@{0}.{1}@", predicate.ObjectCode, predicate.Sort)), predicate.SortOrder));
            }

            // The query runs with the decision command's parameter definitions and placeholders
            // and with the caller's parameter values.
            var dataCommand = new PaginatedObjectSelectDataCommand
            {
                Code = "decisionCommandFromVariant",
                Name = "decisionCommandFromVariant",
                Query = query,
                CommandType = CommandType.Text,
                ParameterCollection = decisionDataCommand.ParameterCollection,
                PlaceholdersCollection = decisionDataCommand.PlaceholdersCollection
            };

            ReaderResult result = DirectAdapter.Execute(execCtx, securityToken, domain, dataCommand, parameters) as ReaderResult;

            // The generated command keeps the code, name, text, parameter definitions and
            // placeholders of the original, but none of its variants.
            var outputDataCommand = new DecisionDataCommand
            {
                Code = decisionDataCommand.Code,
                Name = decisionDataCommand.Name,
                CommandText = decisionDataCommand.CommandText,
                ParameterCollection = decisionDataCommand.ParameterCollection,
                PlaceholdersCollection = decisionDataCommand.PlaceholdersCollection
            };

            var decisionVariants = new List<DecisionVariant>();
            // With no primary table the generated command has no variants, so the nested decision
            // returns false.
            if (result.Primary != null)
            {
                foreach (DataRow row in result.Primary.Rows)
                {
                    var parameterMap = new Dictionary<Parameter, Expression>();
                    foreach (var item in variant.ParameterMap)
                    {
                        if (!addedParameterNames.Contains(item.Key.Name))
                        {
                            continue;
                        }

                        // The type is converted with the enum default as the fallback. Value and
                        // condition columns are looked up by their upper-cased alias, to match the
                        // upper-case names that GetTypeAttributeName produces.
                        var type = row[GetTypeAttributeName(item.Key.Name)];

                        ConditionParameterType argeTypeParam = ConvertHelper.SafeObjectToEnum(type, default(ConditionParameterType));
                        var value = ConvertHelper.SafeObjectToString(row[item.Key.Name.ToUpper()]);
                        // The type selects the expression kind: Constant keeps the row text as its
                        // value, and the two SQL kinds use the row text as command text. Any other
                        // type throws, naming the parameter.
                        if (argeTypeParam == ConditionParameterType.Constant)
                        {
                            parameterMap[item.Key] = new ConstantExpression { Value = value };
                        }
                        else if (argeTypeParam == ConditionParameterType.SqlNonQuery)
                        {
                            parameterMap[item.Key] = new SqlNonQueryExpression { CommandText = value };
                        }
                        else if (argeTypeParam == ConditionParameterType.SqlScalar)
                        {
                            parameterMap[item.Key] = new SqlScalarExpression { CommandText = value };
                        }
                        else
                        {
                            throw new InvalidOperationException(string.Format(LocManager.Exceptions.DecisionAdapter_DecisionOutputParameterExpressionTypeMustBeDefined,
                                                                              item.Key.Name));
                        }
                    }

                    // A row with empty condition text raises an error instead of being skipped.
                    var conditionCommandText = ConvertHelper.SafeObjectToString(row[ConditionAttributeCode.ToUpper()]);

                    if (!string.IsNullOrEmpty(conditionCommandText))
                    {
                        // The lookup name is CONDITIONATTRIBUTECODE_TYPE. Only the two SQL
                        // predicate types are accepted; any other value throws.
                        var conditionRuleType = ConvertHelper.SafeObjectToEnum(row[GetTypeAttributeName(ConditionAttributeCode.ToUpper())],
                                                                               default(ConditionRuleType));
                        Predicate outputPredicate = null;
                        if (conditionRuleType == ConditionRuleType.SqlNonQueryPredicate)
                        {
                            outputPredicate = new SqlNonQueryPredicate { CommandText = conditionCommandText };
                        }
                        else if (conditionRuleType == ConditionRuleType.SqlScalarPredicate)
                        {
                            outputPredicate = new SqlScalarPredicate { CommandText = conditionCommandText };
                        }
                        else
                        {
                            throw new InvalidOperationException(LocManager.Exceptions.DecisionAdapter_DecisionConditionExpressionTypeMustBedefined);
                        }

                        // Generated variants are never catch-all, so a decision built from rows
                        // can match only through its SQL conditions.
                        var outputVariant = new DecisionVariant
                        {
                            IsCatchAll = false,
                            ParameterMap = parameterMap,
                            Predicate = outputPredicate
                        };

                        decisionVariants.Add(outputVariant);
                    }
                    else
                    {
                        throw new InvalidOperationException(LocManager.Exceptions.DecisionAdapter_DecisionConditionExpressionTypeMustBedefined);
                    }
                }
            }

            outputDataCommand.AddDecisionVariantRange(decisionVariants);

            return outputDataCommand;
        }

        /// <summary>
        /// Derives the alias of a type column; for example, "Discount" gives "DISCOUNT_TYPE". A
        /// null name fails validation.
        /// </summary>
        protected virtual string GetTypeAttributeName(string x)
        {
            ValidationHelper.ValidateNotNullString(x, "x");
            return (x + "_Type").ToUpper();
        }

        /// <summary>
        /// Builds a fresh output collection with one text output parameter of size 255 for each map
        /// entry. Each parameter is named after the map key and holds the evaluated value
        /// normalised by GetReturnValue. A false evaluation stores null, which GetReturnValue turns
        /// into DBNull.Value.
        /// </summary>
        protected virtual void ProcessVariantResult(ExecutionContext execCtx, SecurityToken securityToken, string domain, DecisionDataCommand decisionDataCommand, Predicate predicate, Dictionary<Parameter, Expression> parameterMap, object result, ParameterCollection parameters, out ParameterCollection outputParameters)
        {
            outputParameters = new ParameterCollection();

            foreach (var item in parameterMap)
            {
                object resultValue = null;
                if (!EvaluateExpression(execCtx, securityToken, domain, decisionDataCommand, item.Value, parameters, out resultValue))
                {
                    resultValue = null;
                }

                object returnValue = GetReturnValue(resultValue);

                outputParameters.Add(new Parameter(item.Key.Name, ParameterType.btype_text, 255, ParameterDirection.Output, returnValue));
            }

        }

        /// <summary>
        /// Constants return their stored value without a database call, and both SQL kinds go
        /// through ProcessNonReaderExpression. Unsupported kinds throw instead of returning false.
        /// </summary>
        protected bool EvaluateExpression(ExecutionContext execCtx, SecurityToken securityToken, string domain, DecisionDataCommand decisionDataCommand, Expression expression, ParameterCollection parameters, out object result)
        {
            ValidationHelper.ValidateNotNullObject(expression, "expression");
            var constantExpr = expression as ConstantExpression;
            if (constantExpr != null)
            {
                result = constantExpr.Value;
                return true;
            }

            var sqlScalarExpr = expression as SqlScalarExpression;
            if (sqlScalarExpr != null)
            {
                result = ProcessNonReaderExpression(execCtx, securityToken, domain, decisionDataCommand, expression, parameters);
                return true;
            }

            var nonReaderExpr = expression as SqlNonQueryExpression;
            if (nonReaderExpr != null)
            {
                result = ProcessNonReaderExpression(execCtx, securityToken, domain, decisionDataCommand, expression, parameters);
                return true;
            }

            throw new InvalidOperationException(string.Format("Expression type '{0}' is not supported.", expression.GetType().Name));
        }

        /// <summary>
        /// Follows the same steps as ProcessNonReaderPredicate, but declares Result as text of size
        /// 1024 and returns the raw value without testing it.
        /// </summary>
        protected virtual object ProcessNonReaderExpression(ExecutionContext execCtx, SecurityToken securityToken, string domain, DecisionDataCommand decisionDataCommand, Expression expression, ParameterCollection parameters)
        {
            var sqlParameters = new ParameterCollection(decisionDataCommand.ParameterCollection);
            sqlParameters.AddParameter(new Parameter("Result", ParameterType.btype_text, 1024, ParameterDirection.Output));

            SqlDataCommand cmd = null;
            if (expression is SqlNonQueryExpression)
            {
                cmd = new NonQuerySqlDataCommand
                {
                    Code = "cmd",
                    CommandText = (expression as SqlNonQueryExpression).CommandText,
                    CommandType = CommandType.Text,
                    ParameterCollection = sqlParameters,
                    PlaceholdersCollection = decisionDataCommand.PlaceholdersCollection
                };
            }
            else if (expression is SqlScalarExpression)
            {
                cmd = new ScalarSqlDataCommand
                {
                    Code = "cmd",
                    CommandText = (expression as SqlScalarExpression).CommandText,
                    CommandType = CommandType.Text,
                    ParameterCollection = sqlParameters,
                    PlaceholdersCollection = decisionDataCommand.PlaceholdersCollection
                };
            }
            else
            {
                throw new InvalidOperationException(string.Format("Expression type '{0}' is not supported.", expression.GetType().Name));
            }

            var dbParameters = new ParameterCollection(parameters);
            dbParameters.AddParameter(new Parameter("Result", ParameterType.btype_text, 1024, ParameterDirection.Output));
            object nonReaderResult = null;
            if (expression is SqlNonQueryExpression)
            {
                var execParams = DbAdapter.ExecuteNonReader(securityToken, domain, cmd, dbParameters, execCtx.Handler);
                if (execParams.Parameters.TryGetParameterByName("Result", out var nonReaderParameter))
                {
                    nonReaderResult = nonReaderParameter.Value;
                }
            }
            else if (expression is SqlScalarExpression)
            {
                var nonReaderResultParameters = DbAdapter.ExecuteNonReader(securityToken, domain, cmd, dbParameters, execCtx.Handler);
                nonReaderResult = nonReaderResultParameters.Value;
            }

            return nonReaderResult;
        }

        /// <summary>
        /// Does nothing, and the adapters created in the constructor are not released here.
        /// </summary>
        public void Disconnect()
        {
        }

        #endregion

        #region IResolvedCommandAdapter Members

        /// <summary>
        /// Treats primitives, all value types such as DateTime or decimal, and strings as simple.
        /// The argument must not be null; GetReturnValue handles null before calling this method.
        /// </summary>
        protected virtual bool IsSimpleType(object x)
        {
            return x.GetType().IsPrimitive ||
                   x.GetType().IsValueType ||
                   x.GetType() == typeof (string);
        }

        /// <summary>
        /// Normalises an evaluated value for an output parameter. Null and DBNull both become
        /// DBNull.Value, simple values pass unchanged, and any other object goes through
        /// GetSpecificReturnValue.
        /// </summary>
        protected virtual object GetReturnValue(object x)
        {
            if (x == null ||
                Convert.IsDBNull(x))
            {
                return DBNull.Value;
            }

            return IsSimpleType(x)
                       ? x
                       : GetSpecificReturnValue(x);
        }

        /// <summary>
        /// Returns the object unchanged. An override can convert complex values before they are
        /// stored in output parameters.
        /// </summary>
        protected virtual object GetSpecificReturnValue(object parameter)
        {
            return parameter;
        }

        /// <summary>
        /// Reports every command as valid with an empty ValidationInfo, without inspecting its
        /// arguments.
        /// </summary>
        public bool Validate(SecurityToken token, string domain, string versionCode, DataCommand command, ParameterCollection parameters, out ValidationInfo validationInfo)
        {
            validationInfo = new ValidationInfo();
            return true;
        }

        /// <summary>
        /// Always throws InvalidOperationException, whatever the input; a subclass can override it.
        /// </summary>
        public virtual string Resolve(SecurityToken token, string domain, string versionCode, DataCommand command, ParameterCollection parameters)
        {
            throw new InvalidOperationException("Resolve could not be applied to command of this type");
        }

        #endregion
    }
}
