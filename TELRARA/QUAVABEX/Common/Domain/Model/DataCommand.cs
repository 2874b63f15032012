/*
 * Models serializable data commands and the decision objects they carry. A BaseDataCommand keeps
 * command text with lazily created parameter and placeholder collections. FillParameters and
 * FillPlaceholders load values into these collections, and ApplyPlaceholders then writes
 * placeholder values into CommandText, so it must run after FillPlaceholders. Subclasses add SQL,
 * paged query, C#, extension and decision-variant details, and GetHashKey is overridden per type
 * to key on Code plus text or query. DataAdapter and DataMeta keep internal lists that are created
 * on first read and are exposed only as IEnumerable.
 */
using System;
using TELRARA.Framework.Service.Parameters;
using System.Collections.Generic;
using System.Linq;
using TELRARA.Framework.Util;
using TELRARA.QUAVABEX.Common.Domain.Placeholders;
using TELRARA.Persistence.Query.ObjectQuery;
using System.Data;
using TELRARA.Persistence.Query.Common;
using TELRARA.QUAVABEX.RuleEngine.Domain;
using TELRARA.Config.Common.Domain.Rule;
using TELRARA.Framework.Exceptions;
using System.Collections.Specialized;

namespace TELRARA.QUAVABEX.Common.Domain.Model
{
    /// <summary>
    /// Clase base para un comando de datos.
    /// </summary>
    [Serializable]
    public class DataCommand
    {
        private string nameField;
        private string codeField;
        private bool isAsyncField;

        /// <summary>
        /// Obtiene o establece el nombre del comando de datos
        /// </summary>
        public string Name { get { return nameField; } set { nameField = value; } }

        /// <summary>
        /// Obtiene o establece el código de la definición del comando de datos
        /// </summary>
        public string Code { get { return codeField; } set { codeField = value; } }

        /// <summary>
        /// Obtiene o establece el valor que indica si la ejecución del comando debe de ser asíncrona
        /// </summary>
        public bool IsAsync { get { return isAsyncField; } set { isAsyncField = value; } }

        /// <summary>
        /// Returns the decimal text of Code's string hash, so codes with equal hashes share a key,
        /// and a null Code throws.
        /// </summary>
        public virtual string GetHashKey()
        {

            return Code.GetHashCode().ToString();
        }
    }

    /// <summary>
    /// The lazy collection properties, the fill and apply methods, and the GetHashKey override
    /// below are shared by every subclass.
    /// </summary>
    [Serializable]
    public class BaseDataCommand : DataCommand
    {
        #region Properties

        /// <summary>
        /// These fields start null. The getters create empty collections on first read, so reading
        /// through the properties never returns null; the setters pass values through
        /// ValidateNotNullObject.
        /// </summary>
        private ParameterCollection parametersField;
        private PlaceholderCollection placeholdersField;
        private string commandTextField;

        /// <summary>
        /// Gets or sets the command text.
        /// </summary>
        /// <value>The command text.</value>

        public string CommandText { get { return commandTextField; } set { commandTextField = value; } }

        /// <summary>
        /// Gets or sets the parameters
        /// </summary>
        /// <value>The parameters.</value>
        public ParameterCollection ParameterCollection { get { if (parametersField == null) parametersField = new ParameterCollection(); return parametersField; } set { ValidationHelper.ValidateNotNullObject(value, "parameters"); parametersField = value; } }

        /// <summary>
        /// Reads through ParameterCollection, so even enumerating creates the collection if it is
        /// still null.
        /// </summary>
        public IEnumerable<Parameter> Parameters { get { return ParameterCollection.AsEnumerable(); } }

        /// <summary>
        /// Gets or sets the placeholders.
        /// </summary>
        /// <value>The placeholders.</value>
        public PlaceholderCollection PlaceholdersCollection { get { if (placeholdersField == null) { placeholdersField = new PlaceholderCollection(); } return placeholdersField; } set { ValidationHelper.ValidateNotNullObject(value, "placeholders"); placeholdersField = value; } }

        public IEnumerable<Placeholder> Placeholders { get { return PlaceholdersCollection.AsEnumerable(); } }

        #endregion Properties

        /// <summary>
        /// Updates this command's declared parameters in place, matching the supplied ones by name.
        /// Supplied parameters with no declared counterpart are ignored, and the supplied
        /// collection is not changed. Every filled value goes through ConvertValue, which in this
        /// class returns it as is.
        /// </summary>
        public void FillParameters(ParameterCollection parameters)
        {
            ValidationHelper.ValidateNotNullObject(parameters, "parameters");

            Parameter cmdParam;
            foreach (Parameter arg in ParameterCollection)
            {
                cmdParam = null;
                try
                {
                    // A missing name is fatal only for a non-nullable parameter; a nullable one
                    // falls through with cmdParam still null.
                    cmdParam = parameters.GetParameterByName(arg.Name);
                }
                catch (ParameterNotFoundException e)
                {
                    if (!arg.IsNullable)
                        throw e;
                }
                // Default branch: nothing was supplied, or a nullable parameter was supplied with
                // a null or empty-text value. Example: a nullable Id with default 5 and supplied
                // "" keeps 5; without a default it becomes DBNull.Value.
                if (cmdParam == null || (arg.IsNullable && (cmdParam.Value == null || String.IsNullOrEmpty(cmdParam.Value.ToString()))))
                {
                    if (arg.Value != null)
                    {
                        continue;
                    }
                    else
                        arg.Value = DBNull.Value;

                }
                else
                {
                    // Reached when a value was supplied and the parameter is non-nullable, or when
                    // the supplied value is non-empty. A non-nullable parameter with default "A"
                    // and supplied "" keeps "A"; otherwise the supplied value wins, even a null
                    // one when there is no default.
                    if (arg.Value != null && (cmdParam.Value == null || String.IsNullOrEmpty(cmdParam.Value.ToString())))
                    {
                        arg.Value = ConvertValue(arg.Value, cmdParam.Type, arg.Type);
                    }
                    else
                    {
                        arg.Value = ConvertValue(cmdParam.Value, cmdParam.Type, arg.Type);
                    }
                }
            }
        }

        /// <summary>
        /// Copies values into placeholders whose names match a key, ignoring case. Unmatched
        /// placeholders keep their value and extra keys are ignored. A key holding several values
        /// yields them comma-joined, as NameValueCollection's indexer returns them.
        /// </summary>
        public void FillPlaceholders(NameValueCollection placeholders)
        {
            ValidationHelper.ValidateNotNullObject(placeholders, "parameters");

            foreach (Placeholder placeholder in PlaceholdersCollection)
            {
                if (placeholders.AllKeys.Contains(placeholder.Name, StringComparer.InvariantCultureIgnoreCase))
                    placeholder.Value = placeholders[placeholder.Name];
            }
        }

        /// <summary>
        /// Checks that both types are non-null and returns the value unchanged, so no conversion
        /// happens here. FillParameters calls this for every filled value, so a null Type on either
        /// parameter fails there. Subclasses can override it.
        /// </summary>
        [Obsolete]
        protected virtual object ConvertValue(object value, ParameterType sourceType, ParameterType targetType)
        {
            ValidationHelper.ValidateNotNullObject(sourceType, "sourceType");
            ValidationHelper.ValidateNotNullObject(targetType, "targetType");

            return value;
        }


        public void ApplyPlaceholders()
        {
            PlaceholdersCollection.ForEach(placeholder =>
                CommandText =CommandText.Replace(
                    String.Format("@{0}@", !string.IsNullOrEmpty(placeholder.Alias) ? placeholder.Alias : placeholder.Name),
                    !string.IsNullOrEmpty(placeholder.ExpectedValues[placeholder.Value]) ? placeholder.ExpectedValues[placeholder.Value] : placeholder.Value));
        }

        public void AddParameter(Parameter parameter)
        {
            ValidationHelper.ValidateNotNullObject(parameter, "parameter");
            ParameterCollection.AddParameter(parameter);
        }

        /// <summary>
        /// ToList snapshots the sequence before adding, so it is enumerated only once; the items
        /// themselves are not null-checked here, unlike in AddParameter.
        /// </summary>
        public void AddParameters(IEnumerable<Parameter> parameters)
        {
            ValidationHelper.ValidateNotNullObject(parameters, "parameters");

            parameters.ToList().ForEach(item => ParameterCollection.AddParameter(item));
        }

        /// <summary>
        /// Same snapshot approach for placeholders; items are added without a null check.
        /// </summary>
        public void AddPlaceholders(IEnumerable<Placeholder> placeholders)
        {
            ValidationHelper.ValidateNotNullObject(placeholders, "placeholders");

            placeholders.ToList().ForEach(item => PlaceholdersCollection.AddPlaceholder(item));
        }

        /// <summary>
        /// The key is Code followed by the hash text of CommandText, e.g. Code Q1 with hash -123
        /// gives Q1-123. A null Code adds nothing, and a null CommandText throws.
        /// </summary>
        public override string GetHashKey()
        {
            return Code + CommandText.GetHashCode().ToString();
        }
    }
    /// <summary>
    /// Clase base para rescatar los predicados.
    /// </summary>
    [Serializable]
    public abstract class Predicate
    {
        protected Predicate()
        {
        }
    }
    /// <summary>
    /// Has no data of its own; DecisionVariant's IsCatchAll is a separate flag and is not set from
    /// this type here.
    /// </summary>
    [Serializable]
    public class CatchAllPredicate : Predicate
    {
        public CatchAllPredicate()
        {
        }
    }
    /// <summary>
    /// Clase base para recoger expresiones.
    /// </summary>
    [Serializable]
    public class Expression
    {
        public Expression()
        {
        }
    }

    /// <summary>
    /// Wraps a literal value of any type as an expression.
    /// </summary>
    [Serializable]
    public class ConstantExpression : Expression
    {
        private object valueField;
        public object Value { get { return valueField; } set { valueField = value; } }

        public ConstantExpression()
        {
        }
    }

    /// <summary>
    /// Adds nothing to BaseDataCommand; only its type sets it apart.
    /// </summary>
    [Serializable]
    public class ObjectContextDataCommand : BaseDataCommand
    {
        public ObjectContextDataCommand()
        {
        }
    }

    /// <summary>
    /// Describes an expression by attribute code, attribute type code and a ConditionParameterType,
    /// and carries no value of its own.
    /// </summary>
    [Serializable]
    public class DecisionActionExpression : Expression
    {
        private string attributeCodeField;
        public string AttributeCode { get { return attributeCodeField; } set { attributeCodeField = value; } }

        private string attributeCodeTypeField;
        public string AttributeCodeType { get { return attributeCodeTypeField; } set { attributeCodeTypeField = value; } }

        private ConditionParameterType typeField;
        public ConditionParameterType Type { get { return typeField; } set { typeField = value; } }

        public DecisionActionExpression()
        {
        }
    }

    /// <summary>
    /// Attaches an OperationModel to a C# command and inherits CompiledName and the //include
    /// library parsing.
    /// </summary>
    public class OperationCommand : CSharpDataCommand
    {
        private OperationModel operationModelField;
        public OperationModel Model { get { return operationModelField; } set { operationModelField = value; } }
    }

    /// <summary>
    /// Holds SQL text for a non-query expression, with no parameters or placeholders of its own.
    /// </summary>
    [Serializable]
    public class SqlNonQueryExpression : Expression
    {
        #region Properties

        private string commandTextField;

        /// <summary>
        /// Gets or sets the command text.
        /// </summary>
        /// <value>The command text.</value>
        public string CommandText { get { return commandTextField; } set { commandTextField = value; } }

        #endregion Properties
    }

    /// <summary>
    /// Adds an ObjectSelectQuery to BaseDataCommand; the constructor defaults CommandType to Text
    /// and AddPagingParams to false.
    /// </summary>
    [Serializable]
    public class PaginatedObjectSelectDataCommand : BaseDataCommand
    {
        public PaginatedObjectSelectDataCommand()
        {
            CommandType = CommandType.Text;
            AddPagingParams = false;
        }
        #region Properties

        private bool addPagingParamsField;
        public bool AddPagingParams { get { return addPagingParamsField; } set { addPagingParamsField = value; } }
        private CommandType commandTypeField;
        public CommandType CommandType { get { return commandTypeField; } set { commandTypeField = value; } }
        private ObjectSelectQuery queryField;
        public ObjectSelectQuery Query { get { return queryField; } set { queryField = value; } }

        #endregion Properties

        /// <summary>
        /// Keys on Code plus the query's own hash key rather than CommandText, so Query must be set
        /// before this is called.
        /// </summary>
        public override string GetHashKey()
        {
            return Code + Query.GetHashKey().ToString();
        }
    }

    /// <summary>
    /// Holds SQL text for a non-query predicate.
    /// </summary>
    [Serializable]
    public class SqlNonQueryPredicate : Predicate
    {
        #region Properties

        private string commandTextField;

        /// <summary>
        /// Gets or sets the command text.
        /// </summary>
        /// <value>The command text.</value>
        public string CommandText { get { return commandTextField; } set { commandTextField = value; } }

        #endregion Properties
    }

    /// <summary>
    /// Holds SQL text for a scalar expression.
    /// </summary>
    [Serializable]
    public class SqlScalarExpression : Expression
    {
        #region Properties

        private string commandTextField;

        /// <summary>
        /// Gets or sets the command text.
        /// </summary>
        /// <value>The command text.</value>
        public string CommandText { get { return commandTextField; } set { commandTextField = value; } }

        #endregion Properties
    }

    /// <summary>
    /// Describes a predicate over an object by its code, a condition attribute and its type code, a
    /// ConditionRuleType, and a sort field with its direction.
    /// </summary>
    [Serializable]
    public class ReferenceTablePredicate : Predicate
    {
        private string objectCodeField;
        public string ObjectCode { get { return objectCodeField; } set { objectCodeField = value; } }

        private string conditionAttributeCodeField;
        public string ConditionAttributeCode { get { return conditionAttributeCodeField; } set { conditionAttributeCodeField = value; } }

        private string conditionAttributeTypeCodeField;
        public string ConditionAttributeTypeCode { get { return conditionAttributeTypeCodeField; } set { conditionAttributeTypeCodeField = value; } }

        private ConditionRuleType conditionRuleTypeField;
        public ConditionRuleType ConditionRuleType { get { return conditionRuleTypeField; } set { conditionRuleTypeField = value; } }

        private string sortField;
        public string Sort { get { return sortField; } set { sortField = value; } }

        private OrderByDirection sortOrderField;
        public OrderByDirection SortOrder { get { return sortOrderField; } set { sortOrderField = value; } }
    }

    /// <summary>
    /// Holds command text for an object predicate.
    /// </summary>
    [Serializable]
    public class ObjectPredicate : Predicate
    {
        private string commandTextField;

        /// <summary>
        /// Gets or sets the command text.
        /// </summary>
        /// <value>The command text.</value>
        public string CommandText { get { return commandTextField; } set { commandTextField = value; } }
    }

    /// <summary>
    /// Holds SQL text for a scalar predicate.
    /// </summary>
    [Serializable]
    public class SqlScalarPredicate : Predicate
    {
        #region Properties

        private string commandTextField;

        /// <summary>
        /// Gets or sets the command text.
        /// </summary>
        /// <value>The command text.</value>
        public string CommandText { get { return commandTextField; } set { commandTextField = value; } }

        #endregion Properties
    }

    /// <summary>
    /// Pairs a predicate with a map from parameters to expressions, plus a catch-all flag.
    /// </summary>
    [Serializable]
    public class DecisionVariant
    {
        private Predicate predicateField;
        public Predicate Predicate { get { return predicateField; } set { predicateField = value; } }

        private bool isCatchAllField;
        public bool IsCatchAll { get { return isCatchAllField; } set { isCatchAllField = value; } }

        private Dictionary<Parameter, Expression> parameterMapField;
        /// <summary>
        /// Keys match by Parameter's own equality, which is reference equality unless that type
        /// overrides Equals and GetHashCode. The map is created on first read, also after being set
        /// to null.
        /// </summary>
        public Dictionary<Parameter, Expression> ParameterMap { get { if (parameterMapField == null) parameterMapField = new Dictionary<Parameter, Expression>(); return parameterMapField; } set { parameterMapField = value; } }
    }
    /// <summary>
    /// A plain list of variants with no added behaviour.
    /// </summary>
    [Serializable]
    public class DecisionVariantCollection : List<DecisionVariant>
    {
    }

    /// <summary>
    /// Keeps variants in insertion order; Variants exposes them as IEnumerable while the list
    /// itself stays internal.
    /// </summary>
    [Serializable]
    public class DecisionDataCommand : BaseDataCommand
    {
        #region Properties

        DecisionVariantCollection decisionVariantsField;
        internal DecisionVariantCollection DecisionVariantsList { get { if (decisionVariantsField == null) decisionVariantsField = new DecisionVariantCollection(); return decisionVariantsField; } set { decisionVariantsField = value; } }
        public IEnumerable<DecisionVariant> Variants { get { return DecisionVariantsList; } }

        #endregion Properties

        public void AddDecisionVariant(DecisionVariant variant)
        {
            ValidationHelper.ValidateNotNullObject(variant, "variant");
            DecisionVariantsList.Add(variant);
        }
        /// <summary>
        /// AddRange does not check the items, so null variants can enter this way but not through
        /// AddDecisionVariant.
        /// </summary>
        public void AddDecisionVariantRange(IEnumerable<DecisionVariant> variants)
        {
            ValidationHelper.ValidateNotNullObject(variants, "variants");
            DecisionVariantsList.AddRange(variants);
        }
    }

    /// <summary>
    /// Carries a byte array, a class name, a method name and one argument string exactly as set;
    /// nothing here reads or checks them.
    /// </summary>
    [Serializable]
    public class ExtensionDataCommand : BaseDataCommand
    {
        #region Properties

        private byte[] extensionField;
        private string classNameField;
        private string methodNameField;
        private string methodArgsField;

        /// <summary>
        /// Gets or sets the Extension.
        /// </summary>
        /// <value>The Extension.</value>
        public byte[] Extension { get { return extensionField; } set { extensionField = value; } }

        /// <summary>
        /// Gets or sets the class name.
        /// </summary>
        /// <value>The class name.</value>
        public string ClassName { get { return classNameField; } set { classNameField = value; } }

        /// <summary>
        /// Gets or sets the method name of the assembly.
        /// </summary>
        /// <value>The name.</value>
        public string MethodName { get { return methodNameField; } set { methodNameField = value; } }

        /// <summary>
        /// Gets or sets the argument of the method.
        /// </summary>

        public string MethodArgs { get { return methodArgsField; } set { methodArgsField = value; } }

        #endregion Properties
    }
    /// <summary>
    /// Colección de predicados
    /// </summary>
    [Serializable]
    public class PredicateCollection : List<Predicate>
    {

        #region Constructors

        public PredicateCollection()
        {
        }

        #endregion Constructors
    }

    /// <summary>
    /// The constructor defaults to the Text command type, no paging parameters and case-insensitive
    /// mode; ReturnAliases stays null until it is set.
    /// </summary>
    [Serializable]
    public class SqlDataCommand : BaseDataCommand
    {

        #region Hiden Constructors

        public SqlDataCommand()
        {
            CommandType = System.Data.CommandType.Text;
            AddPagingParams = false;
            CaseSensitive = false;
        }

        #endregion Hiden Constructors

        #region Properties
        private bool addPagingParamsField;
        public bool AddPagingParams { get { return addPagingParamsField; } set { addPagingParamsField = value; } }
        private CommandType commandTypeField;
        public CommandType CommandType { get { return commandTypeField; } set { commandTypeField = value; } }
        private string[] returnAliasesField;
        public string[] ReturnAliases { get { return returnAliasesField; } set { returnAliasesField = value; } }

        private bool caseSensitiveField;
        public bool CaseSensitive { get { return caseSensitiveField; } set { caseSensitiveField = value; } }

        #endregion Properties
    }

    /// <summary>
    /// Adds no members; only its type differs from SqlDataCommand.
    /// </summary>
    [Serializable]
    public class ReaderSqlDataCommand : SqlDataCommand
    {

    }

    /// <summary>
    /// Adds no members; only its type differs from ReaderSqlDataCommand.
    /// </summary>
    [Serializable]
    public class PaginatedReaderSqlDataCommand : ReaderSqlDataCommand
    {

    }

    [Serializable]
    public class CSharpDataCommand : BaseDataCommand
    {
        public string compiledNameField;
        /// <summary>
        /// Falls back to Name when no compiled name is set or it is empty, e.g. Name Calc with
        /// compiledNameField "" yields Calc.
        /// </summary>
        public string CompiledName { get { if (String.IsNullOrEmpty(compiledNameField)) return Name; return compiledNameField; } set { compiledNameField = value; } }

        /// <summary>
        /// Matches a line starting with //include( followed by word characters, spaces, dots and
        /// commas, then a closing parenthesis and a newline. Multiline lets ^ match at any line
        /// start and IgnoreCase accepts //INCLUDE. A final line with no newline does not match.
        /// </summary>
        private static readonly System.Text.RegularExpressions.Regex includeRegex = new System.Text.RegularExpressions.Regex(@"^//include\(([\w\s\.\,]+)\)\s*\n", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Multiline);
        static object includeRegexLock = new object();
        private static System.Text.RegularExpressions.Regex IncludeRegex
        {
            get
            {
                // The lock covers only fetching the shared instance; matching runs outside it.
                lock (includeRegexLock)
                {
                    return includeRegex;
                }
            }
        }

        /// <summary>
        /// Only the first //include line is read. Example: "//include(Lib.A, Lib.B ,Lib.A)\n"
        /// yields Lib.A and Lib.B. A blank entry such as " " survives RemoveEmptyEntries and
        /// becomes an empty name after Trim. Distinct is case-sensitive, and a null CommandText
        /// throws.
        /// </summary>
        public IEnumerable<string> GetReferenceLibs()
        {
            List<string> libs = new List<string>();
            System.Text.RegularExpressions.Match libsMatch = IncludeRegex.Match(CommandText);
            if (libsMatch.Success && libsMatch.Groups.Count > 1 && libsMatch.Groups[1].Success)
                libs.AddRange(libsMatch.Groups[1].Value.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries).Select(a => a.Trim()));
            return libs.Distinct();
        }
    }

    /// <summary>
    /// The command list is internal, has no setter and is created on first read. AsEnumerable hands
    /// back that same list typed as IEnumerable, so Commands reflects later additions.
    /// </summary>
    [Serializable]
    public class DataAdapter
    {
        private string nameField;
        public string Name { get { return nameField; } set { nameField = value; } }

        DataCommandCollection dataCommandsField;
        internal DataCommandCollection DataCommandsList { get { if (dataCommandsField == null) dataCommandsField = new DataCommandCollection(); return dataCommandsField; } }
        public IEnumerable<DataCommand> Commands { get { return DataCommandsList.AsEnumerable(); } }
    }

    [Serializable]
    public class DataAdapterCollection : List<DataAdapter>
    {
        public DataAdapterCollection() { }

        /// <summary>
        /// Copies the given adapters; a null list throws, unlike DataAttributeMetaCollection, which
        /// treats null as empty.
        /// </summary>
        public DataAdapterCollection(IEnumerable<DataAdapter> list)
            : base(list)
        {
        }
    }

    /// <summary>
    /// Describes one attribute by name only.
    /// </summary>
    public class DataAttributeMeta
    {
        private string nameField;
        public string Name { get { return nameField; } set { nameField = value; } }
    }

    public class DataAttributeMetaCollection : List<DataAttributeMeta>
    {
        public DataAttributeMetaCollection() { }

        /// <summary>
        /// A null list yields an empty collection instead of throwing.
        /// </summary>
        public DataAttributeMetaCollection(IEnumerable<DataAttributeMeta> list)
            : base(list ?? Enumerable.Empty<DataAttributeMeta>())
        {
        }
    }

    [Serializable]
    public class DataCommandCollection : List<DataCommand>
    {
        public DataCommandCollection() { }

        /// <summary>
        /// Copies the given commands; a null list throws, as the List&lt;T&gt; constructor does.
        /// </summary>
        public DataCommandCollection(IEnumerable<DataCommand> list)
            : base(list)
        {
        }
    }

    /// <summary>
    /// Like DataAdapter: a name plus an internal attribute list that is created on first read and
    /// exposed through Attributes as IEnumerable.
    /// </summary>
    [Serializable]
    public class DataMeta
    {
        private string nameField;
        public string Name { get { return nameField; } set { nameField = value; } }

        DataAttributeMetaCollection attributesField;
        internal DataAttributeMetaCollection AttributesList { get { if (attributesField == null) attributesField = new DataAttributeMetaCollection(); return attributesField; } }

        public IEnumerable<DataAttributeMeta> Attributes { get { return AttributesList.AsEnumerable(); } }
    }
}
