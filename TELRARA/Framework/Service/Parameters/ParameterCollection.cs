using System;
using System.Collections.Generic;
using System.Linq;
using TELRARA.Framework.Exceptions;
using TELRARA.Framework.Util;

namespace TELRARA.Framework.Service.Parameters
{
    /// <summary>
    /// Collection of the parameter objects
    /// </summary>
    [Serializable]
    public class ParameterCollection : List<Parameter>
    {
        /// <summary>
        /// Static EMPTY collection
        /// </summary>
        public static readonly ParameterCollection EMPTY = new ParameterCollection();

        /// <summary>
        /// Creates a new instance of the <see cref="ParameterCollection"/> class
        /// </summary>
        public ParameterCollection()
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="ParameterCollection"/> class
        /// </summary>
        /// <param name="list">List of parameters</param>
        public ParameterCollection(IEnumerable<Parameter> list) : base(list)
        {
        }

        /// <summary>
        /// Gets parameter by name.
        /// Raises <see cref="ParameterNotFoundException"/> when parameter not found.
        /// </summary>
        /// <param name="name">Parameter name</param>
        /// <returns>Found parameter</returns>
        public Parameter GetParameterByName(string name)
        {
            ValidationHelper.ValidateNotNullString(name, "name");

            try
            {
                // Single throws InvalidOperationException both when nothing matches and when more
                // than one matches. Both cases are reported as ParameterNotFoundException, so "Id"
                // and "ID" added through List.Add look like a missing name.
                return this.Single(x => x.Name.ToLower() == name.ToLower());
            }
            catch (InvalidOperationException)
            {
                throw new ParameterNotFoundException(name);    
            }
        }

       
        /// <summary>
        /// Gets parameter by name.
        /// </summary>
        /// <param name="name">Parameter name</param>
        /// <param name="parameter">Found parameter</param>
        /// <returns>true when parameter was found</returns>
        public bool TryGetParameterByName(string name, out Parameter parameter)
        {
            ValidationHelper.ValidateNotNullString(name, "name");

            // Matching ignores case, so "UserId" finds "userid". Unlike GetParameterByName,
            // duplicate matches are not caught here and SingleOrDefault's exception propagates.
            parameter = this.SingleOrDefault(x => x.Name.ToLower() == name.ToLower());

            return (parameter != null);
        }

        /// <summary>
        /// Adds parameter to the collection
        /// </summary>
        /// <param name="parameter">Parameter</param>
        /// <exception cref="ParameterExistException"></exception>
        public void AddParameter(Parameter parameter)
        {
            ValidationHelper.ValidateNotNullObject(parameter, "parameter");

            // This uniqueness check runs only here; calling the inherited List.Add directly can
            // store names that differ only in case.
            if(this.Count(x => x.Name.ToLower() == parameter.Name.ToLower()) > 0)
            {
                throw new ParameterExistException(parameter.Name);
            }

            this.Add(parameter);
        }

        /// <summary>
        /// Gets or sets parameter value.
        /// If no parameter exist with specified name, then new parameter will be added
        /// </summary>
        /// <param name="name">Parameter name</param>
        /// <returns>Parameter object</returns>
        public Parameter this[string name]
        {
            get
            {
                // Reading a missing name adds a btype_text parameter as a side effect, so lookups
                // through this indexer grow the collection. A null name throws
                // NullReferenceException.
                var parameter = this.SingleOrDefault(x => x.Name.ToLower() == name.ToLower());

                if(parameter == null)
                {
                    parameter = new Parameter(name, ParameterType.btype_text);
                    this.Add(parameter);
                }

                return parameter;
            }
        }

        /// <summary>
        /// Merges values from source parameters
        /// </summary>
        /// <param name="parameters">Parameters for merge</param>
        public void Merge(ParameterCollection parameters)
        {
            ValidationHelper.ValidateNotNullObject(parameters, "parameters");

            Parameter existingParameter;

            foreach (var parameter in parameters)
            {
                // local parameters should overwrite security token parameters
                if (!TryGetParameterByName(parameter.Name, out existingParameter))
                {
                    // The source instance itself is added, not a copy, so later changes to it show
                    // in both collections.
                    AddParameter(parameter);
                }
                else
                {
                    // The existing instance stays in place and keeps its identity, but all of its
                    // fields are replaced by the incoming ones.
                    parameter.CopyTo(existingParameter);
                }
            }
        }
    }
}
