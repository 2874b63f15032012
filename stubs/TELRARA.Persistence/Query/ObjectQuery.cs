// Stand-in for the TELRARA Persistence platform service (DAL model, SQL for object queries and object
// changes), which this program calls and does not contain: the object query model.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using TELRARA.Persistence.Query.Common;

namespace TELRARA.Persistence.Query.Common
{
	/// <summary>
	/// Sort direction of an object query term.
	/// </summary>
	public enum OrderByDirection
	{
		Asc = 0,
		Desc = 1
	}
}

namespace TELRARA.Persistence.Query.ObjectQuery
{
	/// <summary>
	/// A constant value of an object query.
	/// </summary>
	[Serializable]
	public class ObjectConstant
	{
		public object Value { get; private set; }

		public static ObjectConstant Number(int value)
		{
			return new ObjectConstant { Value = value };
		}

		public override string ToString()
		{
			return Convert.ToString(Value, CultureInfo.InvariantCulture);
		}
	}

	/// <summary>
	/// An expression of an object query: an attribute written "@ENTITY.ATTRIBUTE@", or a constant.
	/// </summary>
	[Serializable]
	public class ObjectExpression
	{
		/// <summary>
		/// The attribute, as "@ENTITY.ATTRIBUTE@"; null for a constant.
		/// </summary>
		public string AttributeExpression { get; private set; }

		/// <summary>
		/// The constant; null for an attribute.
		/// </summary>
		public ObjectConstant ConstantValue { get; private set; }

		public static ObjectExpression Constant(ObjectConstant constant)
		{
			return new ObjectExpression { ConstantValue = constant };
		}

		public static ObjectExpression Attribute(string attributeExpression)
		{
			return new ObjectExpression { AttributeExpression = attributeExpression };
		}

		public override string ToString()
		{
			return AttributeExpression ?? ("#" + ConstantValue);
		}
	}

	/// <summary>
	/// A column of an object query.
	/// </summary>
	[Serializable]
	public class ObjectSelectColumn
	{
		public ObjectSelectColumn(string attributeExpression, string alias)
			: this(ObjectExpression.Attribute(attributeExpression), alias)
		{
		}

		public ObjectSelectColumn(ObjectExpression expression, string alias)
		{
			Expression = expression;
			Alias = alias;
		}

		public ObjectExpression Expression { get; private set; }

		public string Alias { get; private set; }
	}

	/// <summary>
	/// A sort term of an object query.
	/// </summary>
	[Serializable]
	public class ObjectOrderByTerm
	{
		public ObjectOrderByTerm(ObjectExpression expression, OrderByDirection direction)
		{
			Expression = expression;
			Direction = direction;
		}

		public ObjectExpression Expression { get; private set; }

		public OrderByDirection Direction { get; private set; }
	}

	/// <summary>
	/// A query over the objects of one entity, written "@ENTITY@".
	/// </summary>
	[Serializable]
	public class ObjectSelectQuery
	{
		public ObjectSelectQuery(string objectCode)
		{
			ObjectCode = objectCode;
			Columns = new List<ObjectSelectColumn>();
			OrderBy = new List<ObjectOrderByTerm>();
		}

		public string ObjectCode { get; private set; }

		public List<ObjectSelectColumn> Columns { get; private set; }

		public List<ObjectOrderByTerm> OrderBy { get; private set; }

		/// <summary>
		/// Gets a key that is equal for equal queries.
		/// </summary>
		public int GetHashKey()
		{
			StringBuilder text = new StringBuilder(ObjectCode);
			foreach (ObjectSelectColumn column in Columns)
			{
				text.Append('|').Append(column.Expression).Append(' ').Append(column.Alias);
			}
			foreach (ObjectOrderByTerm term in OrderBy)
			{
				text.Append("|>").Append(term.Expression).Append(' ').Append(term.Direction);
			}

			return text.ToString().GetHashCode();
		}
	}
}
