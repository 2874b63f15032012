// Stand-in for the TELRARA Config platform service (runtime rule configuration), which this program
// calls and does not contain: the enumerations of its rule model.
using System.Xml.Serialization;

namespace TELRARA.Config.Common.Domain.Rule
{
	/// <summary>
	/// Kind of a rule; decides which data command a rule becomes.
	/// </summary>
	public enum RuleType
	{
		GenericSQLScalar = 0,
		GenericSQLReader = 1,
		GenericSQLPaginatedReader = 2,
		GenericSQLNonQuery = 3,
		XmlData = 4,
		Csharp = 5,
		Extension = 6,
		SpringNET = 7,
		Decision = 8,

		/// <summary>
		/// A rule given only by its body: an SQL reader.
		/// </summary>
		[XmlIgnore]
		Default = GenericSQLReader,

		/// <summary>
		/// An ordinary SQL rule (resolved and validated as SQL).
		/// </summary>
		[XmlIgnore]
		REGULAR_RULE = GenericSQLReader
	}

	/// <summary>
	/// How a rule parameter is passed.
	/// </summary>
	public enum RuleParameterBehavior
	{
		In = 0,
		Out = 1,
		InOut = 2,
		Placeholder = 3
	}

	/// <summary>
	/// Kind of the predicate of a decision condition.
	/// </summary>
	public enum ConditionExpressionType
	{
		Sql = 0,
		NonQuerySql = 1,
		Object = 2,
		Table = 3
	}

	/// <summary>
	/// Kind of the value a decision condition gives to a parameter.
	/// </summary>
	public enum ConditionParameterExpressionType
	{
		Constant = 0,
		Sql = 1,
		NonQuerySql = 2
	}

	/// <summary>
	/// Kind of a parameter value read from a reference table (stored as a number).
	/// </summary>
	public enum ConditionParameterType
	{
		Constant = 0,
		SqlNonQuery = 1,
		SqlScalar = 2
	}

	/// <summary>
	/// Kind of a condition read from a reference table (stored as a number).
	/// </summary>
	public enum ConditionRuleType
	{
		AttributeCondition = 0,
		SqlNonQueryPredicate = 1,
		SqlScalarPredicate = 2
	}
}
