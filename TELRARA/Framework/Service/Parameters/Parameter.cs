using System;
using System.Data;
using TELRARA.Framework.Util;

namespace TELRARA.Framework.Service.Parameters
{
    /// <summary>
    /// Query parameter
    /// </summary>
    [Serializable]
    public class Parameter
    {
        /// <summary>
        /// Gets or sets the parameter name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets parameter type
        /// </summary>
        public ParameterType Type { get; set; }

        /// <summary>
        /// Gets or sets the parameter value
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// Gets or sets parameter direction
        /// </summary>
        public ParameterDirection Direction { get; set; }

        /// <summary>
        /// Gets or sets parameter size
        /// </summary>
        public int? Size { get; set; }

        /// <summary>
        /// Gets or sets parameter nullable flag
        /// </summary>
        public bool IsNullable { get; set; }

        /// <summary>
        /// Gets or sets the parameter source column
        /// </summary>
        public string SourceColumn { get; set; }

        /// <summary>
        /// Gets or sets the source version
        /// </summary>
        public DataRowVersion SourceVersion { get; set; }

        /// <summary>
        /// Gets or sets the like mask
        /// </summary>
        public string LikeMask { get; set; }

        /// <summary>
        /// Gest or sets default value of the parameter. It will be used if <see cref="Parameter.Value"/> is null or empty string.
        /// </summary>
        public object DefaultValue { get; set; }

        /// <summary>
        /// Gets or sets a value, indicating that parameter value is mandatory. 
        /// If this parameter does not have value set - the execution should be stopped and service return error.
        /// </summary>
        public bool IsRequired { get; set; }

        /// <summary>
        /// Creates new instance of the <see cref="Parameter"/> class
        /// </summary>
        public Parameter() : this(string.Empty)
        {
        }

        /// <summary>
        /// Creates new instance of the <see cref="Parameter"/> class
        /// </summary>
        /// <param name="name">Parameter name</param>
        public Parameter(string name) : this(name, ParameterType.btype_text, null, ParameterDirection.Input, null)
        {
        }

        /// <summary>
        /// Creates new instance of the <see cref="Parameter"/> class
        /// </summary>
        /// <param name="name">Parameter name</param>
        /// <param name="type">Parameter type</param>
        public Parameter(string name, ParameterType type) : this(name, type, null, ParameterDirection.Input, null)
        {
        }

        /// <summary>
        /// Creates new instance of the <see cref="Parameter"/> class
        /// </summary>
        /// <param name="name">Parameter name</param>
        /// <param name="type">Parameter type</param>
        /// <param name="direction">Direction</param>
        public Parameter(string name, ParameterType type, ParameterDirection direction)
            : this(name, type, null, direction, null)
        {
        }

        /// <summary>
        /// Creates new instance of the <see cref="Parameter"/> class
        /// </summary>
        /// <param name="name">Parameter name</param>
        /// <param name="type">Parameter type</param>
        /// <param name="direction">Direction</param>
        /// <param name="value">Value</param>
        public Parameter(string name, ParameterType type, ParameterDirection direction, object value)
            : this(name, type, null, direction, value)
        {
        }

        /// <summary>
        /// Creates new instance of the <see cref="Parameter"/> class
        /// </summary>
        /// <param name="name">Parameter name</param>
        /// <param name="type">Parameter type</param>
        /// <param name="size">Size</param>
        /// <param name="direction">Direction</param>
        public Parameter(string name, ParameterType type, int? size, ParameterDirection direction)
            : this(name, type, size, direction, null)
        {
        }

        /// <summary>
        /// Creates new instance of the <see cref="Parameter"/> class
        /// </summary>
        /// <param name="name">Parameter name</param>
        /// <param name="type">Parameter type</param>
        /// <param name="size">Size</param>
        /// <param name="direction">Direction</param>
        /// <param name="value">Value</param>
        public Parameter(string name, ParameterType type, int? size, ParameterDirection direction, object value)
        {
            // Name is not checked; a null Name makes ParameterCollection lookups throw
            // NullReferenceException because they call ToLower on every stored name.
            Name = name;
            Type = type;
            Direction = direction;
            Value = value;
            Size = size;
            // Every constructor chains here, so all parameters start nullable with SourceVersion
            // Default. IsRequired starts false, while DefaultValue, LikeMask and SourceColumn
            // start null. The parameterless form yields an empty Name, btype_text, Input, and null
            // Size and Value.
            IsNullable = true;
            SourceVersion = DataRowVersion.Default;
        }

        /// <summary>
        /// Copies values from current instance to target target object 
        /// </summary>
        /// <param name="parameter">Target parameter</param>
        public void CopyTo(Parameter parameter)
        {
            // The target must not be null; it is changed in place and no new object is created.
            ValidationHelper.ValidateNotNullObject(parameter, "parameter");

            // Every field of the target is overwritten, including Name and a null Value. Merge
            // relies on this, so a source with Value null clears the existing value. Value is
            // copied by reference for reference types.
            parameter.Name = Name;
            parameter.Type = Type;
            parameter.DefaultValue = DefaultValue;
            parameter.Direction = Direction;
            parameter.IsNullable = IsNullable;
            parameter.IsRequired = IsRequired;
            parameter.LikeMask = LikeMask;
            parameter.Name = Name;
            parameter.Size = Size;
            parameter.SourceColumn = SourceColumn;
            parameter.SourceVersion = SourceVersion;
            parameter.Value = Value;
        }
    }
}
