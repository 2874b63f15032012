using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using TELRARA.Framework.Service.Parameters;
using TELRARA.Framework.Util;

namespace TELRARA.QUAVABEX.Common.Domain.Result
{
	/// <summary>
	/// Represents a non reader result
	/// </summary>
	public class NonReaderResult : BaseResult
	{
		private ParameterCollection parametersField;

		/// <summary>
		/// Gets or sets the value.
		/// </summary>
		/// <value>The value.</value>
		public object Value { get; set; }

		/// <summary>
		/// Gets or sets the name of the value element.
		/// </summary>
		/// <value>The name of the value element.</value>
		public string ValueElementName { get; set; }

		/// <summary>
		/// Gets the parameters.
		/// </summary>
		/// <value>The parameters.</value>
		public ParameterCollection Parameters
		{
			get
			{
				if (parametersField == null)
				{
					parametersField = new ParameterCollection();
				}
				return parametersField;
			}
			set
			{
				parametersField = value;
			}
		}

		/// <summary>
		/// Initializes a new NonReaderResult instance with a given command code and value.
		/// </summary>
		/// <param name="code">The command code.</param>
		/// <param name="value">The value.</param>
		public NonReaderResult(string code, object value)
			: base(code)
		{
			Value = value;
		}

		/// <summary>
		/// Initializes a new NonReaderResult instance with a given command code, value and parameters.
		/// </summary>
		/// <param name="code">The command code.</param>
		/// <param name="value">The value.</param>
		/// <param name="parameters">The list of parameters.</param>
		public NonReaderResult(string code, object value, ParameterCollection parameters)
			: this(code, value)
		{
			Parameters = new ParameterCollection(parameters);
		}

		/// <summary>
		/// Renders the specified parent.
		/// </summary>
		/// <param name="parent">The parent.</param>
		/// <param name="wrap">Flag indicating whether command wrapper sholud be added</param>
		protected override void Render(XElement parent, bool wrap)
		{
			XElement command = AddCommandWrapper(parent, wrap);

			// The value goes under RETVAL unless ValueElementName names another element. A null
			// Value yields an empty element.
			command.Add(new XElement((ValueElementName ?? "RETVAL"), Value));

			foreach (Parameter item in Parameters)
			{
				// Only parameters that carry data back are rendered; Input parameters are skipped.
				if (item.Direction == ParameterDirection.InputOutput || 
					item.Direction == ParameterDirection.Output ||
					item.Direction == ParameterDirection.ReturnValue)
				{
					object o = item.Value;
					// Each item of an XElement sequence becomes its own element, named after the
					// parameter in upper case and holding the item's children, not the item
					// itself. For parameter "rows" with two items this adds two ROWS elements.
					if (o is IEnumerable<XElement>)
					{
						IEnumerable<XElement> array = o as IEnumerable<XElement>;
						if (array.Count() > 0)
						{
							foreach (XElement element in array)
							{
								XElement t = new XElement(item.Name.ToUpper());
								t.Add(element.Elements());
								command.Add(t);
							}
						}
						else
						{
							// An empty sequence is written as SYS_EMPTY_ARRAY, so it still
							// produces an element.
							command.Add(new XElement(item.Name.ToUpper(), "SYS_EMPTY_ARRAY"));
						}
					}
					else
					{
						// Any other value, including null, goes into one upper-cased element.
						command.Add(new XElement(item.Name.ToUpper(), o));
					}
				}
			}
		}

		/// <summary>
		/// Converts this instance to long.
		/// </summary>
		/// <returns></returns>
		public long AsLong()
		{
			return ConvertHelper.SafeObjectToLong(Value);
		}
	}
}
