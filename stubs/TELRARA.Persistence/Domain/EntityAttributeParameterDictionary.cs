// Stand-in for the TELRARA Persistence platform service (DAL model, SQL for object queries and object
// changes), which this program calls and does not contain: the parameters of a generated object change.
using System.Collections.Generic;
using TELRARA.Framework.Service.Parameters;
using TELRARA.Persistence.Common.Domain.Entity;

namespace TELRARA.Persistence.Common.Domain.Query
{
	/// <summary>
	/// The parameter of a generated statement for each attribute it sets.
	/// </summary>
	public class EntityAttributeParameterDictionary : Dictionary<EntityScalarAttribute, Parameter>
	{
		public ParameterCollection GetParameters()
		{
			return new ParameterCollection(Values);
		}
	}
}
