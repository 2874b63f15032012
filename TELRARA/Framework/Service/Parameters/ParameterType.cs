using System;
using Oracle.DataAccess.Client;
using System.Data;

namespace TELRARA.Framework.Service.Parameters
{
	/// <summary>
	///     Value Object that encapsulate the  SystemType of a IParameter
	/// </summary>
    [Serializable]
	public class ParameterType
	{
		#region Singleton Instances of ParameterTypes
        /// <summary>
        /// Text System Type
        /// </summary>
        public static readonly ParameterType btype_text = new ParameterType(SystemType.btype_text);
        /// <summary>
        /// LargeText System Type
        /// </summary>
        public static readonly ParameterType btype_large_text = new ParameterType(SystemType.btype_large_text);
        /// <summary>
        /// Integer System Type
        /// </summary>
        public static readonly ParameterType btype_integer = new ParameterType(SystemType.btype_integer);
        /// <summary>
        /// Number System Type
        /// </summary>
        public static readonly ParameterType btype_number = new ParameterType(SystemType.btype_number);
        /// <summary>
        /// Currency System Type
        /// </summary>
        public static readonly ParameterType btype_currency = new ParameterType(SystemType.btype_currency);
        /// <summary>
        /// Picture System Type
        /// </summary>
        public static readonly ParameterType btype_picture = new ParameterType(SystemType.btype_picture);
        /// <summary>
        /// Date System Type
        /// </summary>
        public static readonly ParameterType btype_date = new ParameterType(SystemType.btype_date);
        /// <summary>
        /// Time System Type
        /// </summary>
        public static readonly ParameterType btype_time = new ParameterType(SystemType.btype_time);
		#endregion

		#region Public Properties
		/// <summary>
		/// SystemType
		/// </summary>
        private SystemType _systemType;

        /// <summary>
        /// SystemType
        /// </summary>
        public SystemType SystemType
        {
            get { return _systemType; }
            // Equals and GetHashCode both read this value, so changing it after the instance is
            // placed in a hashed collection leaves the instance filed under its old hash.
            set { _systemType = value; }
        }

        /// <summary>
        /// Indicates if the parameter is a text parameter type
        /// </summary>
        public bool IsText
        {
            get { return SystemType == SystemType.btype_text; }
        }

        /// <summary>
        /// Indicates if the parameter is a large text parameter type
        /// </summary>
        public bool IsLargeText
        {
            get { return SystemType == SystemType.btype_large_text; }
        }

        /// <summary>
        /// Indicates if the parameter is a any type of date parameter
        /// </summary>
        public bool IsDateTime
        {
            // True for both date and time. Callers that need to tell them apart must check
            // SystemType.
            get { return SystemType == SystemType.btype_date || SystemType == SystemType.btype_time; }
        }

        /// <summary>
        /// Indicates if the parameter requires size
        /// </summary>
        public bool MustHaveSize
        {
            // Only text takes a length. This matches GetOracleColumnTypeDeclaration, where text is
            // the only case that reads the length argument.
            get { return SystemType == SystemType.btype_text; }
        }

        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public ParameterType() : this(SystemType.btype_text)
        {
        }
		/// <summary>
		/// Constructor
		/// </summary>
        /// <param name="systemType">Kind of SystemType</param>
        public ParameterType(SystemType systemType)
		{
			SystemType = systemType;
		}
		#endregion

		#region Singleton
        /// <summary>
        /// Create a Text <see cref="ParameterType"/>
        /// </summary>
        /// <returns>New <see cref="ParameterType"/></returns>
		public static ParameterType Text()
		{
            // Each factory returns a new instance, unlike the static fields. Compare with Equals,
            // because == is not overloaded here and compares references.
            return new ParameterType(SystemType.btype_text);
		}
        /// <summary>
        /// Create a LargeText <see cref="ParameterType"/>
        /// </summary>
        /// <returns>New <see cref="ParameterType"/></returns>
        public static ParameterType LargeText()
        {
            return new ParameterType(SystemType.btype_large_text);
        }
        /// <summary>
        /// Create an Integer <see cref="ParameterType"/>
        /// </summary>
        /// <returns>New <see cref="ParameterType"/></returns>
        public static ParameterType Integer()
        {
            return new ParameterType(SystemType.btype_integer);
        }
        /// <summary>
        /// Create a Number <see cref="ParameterType"/>
        /// </summary>
        /// <returns>New <see cref="ParameterType"/></returns>
        public static ParameterType Number()
        {
            return new ParameterType(SystemType.btype_number);
        }
        /// <summary>
        /// Create a Currency <see cref="ParameterType"/>
        /// </summary>
        /// <returns>New <see cref="ParameterType"/></returns>
        public static ParameterType Currency()
        {
            return new ParameterType(SystemType.btype_currency);
        }
        /// <summary>
        /// Create a Picture <see cref="ParameterType"/>
        /// </summary>
        /// <returns>New <see cref="ParameterType"/></returns>
        public static ParameterType Picture()
        {
            return new ParameterType(SystemType.btype_picture);
        }
        /// <summary>
        /// Create a Date <see cref="ParameterType"/>
        /// </summary>
        /// <returns>New <see cref="ParameterType"/></returns>
        public static ParameterType Date()
        {
            return new ParameterType(SystemType.btype_date);
        }
        /// <summary>
        /// Create a Time <see cref="ParameterType"/>
        /// </summary>
        /// <returns>New <see cref="ParameterType"/></returns>
        public static ParameterType Time()
        {
            return new ParameterType(SystemType.btype_time);
        }

		#endregion

        #region public methods
		/// <summary>
		/// Convert a String to ParameterType
		/// </summary>
		/// <param name="s">String to convert</param>
		/// <returns>corresponding <see cref="ParameterType"/></returns>
		public static ParameterType Parse(string s)
		{
			// Matching ignores case, so "BTYPE_TEXT" and "btype_text" give the same type. Null
			// throws ArgumentNullException and an unknown name throws ArgumentException. A numeric
			// string is also accepted, even one that matches no named value; such a value falls
			// into the default branch of every mapping below.
			return new ParameterType((SystemType)Enum.Parse(typeof(SystemType),s,true));
		}

        /// <summary>
        /// Map the kind of systemType to a Sql Server DbType
        /// </summary>
        /// <returns>corresponding Sql Server Type</returns>
        public SqlDbType ToSqlServerDbType()
        {
            switch (SystemType)
            {
                // Text and large text both map to NVarChar, so SQL Server parameters do not
                // distinguish them by type.
                case SystemType.btype_text:
                    return SqlDbType.NVarChar;
                case SystemType.btype_large_text:
                    return SqlDbType.NVarChar;
                case SystemType.btype_integer:
                    return SqlDbType.Int;
                case SystemType.btype_number:
                    return SqlDbType.Decimal;
                case SystemType.btype_currency:
                    return SqlDbType.Decimal;
                case SystemType.btype_picture:
                    return SqlDbType.Image;
                case SystemType.btype_date:
                    return SqlDbType.Date;
                // Time maps to a full date-time here, and also in the Oracle and DbType mappings,
                // while ToClrType returns TimeSpan for it.
                case SystemType.btype_time:
                    return SqlDbType.DateTime;
                // Values outside the named members fall back to text, as in every other mapping in
                // this class.
                default:
                    return SqlDbType.NVarChar;
            }
        }
    
        /// <summary>
        /// Map the kind of systemType to an Oracle DbType
        /// </summary>
        /// <returns>corresponding Oracle Type</returns>
        public OracleDbType ToOracleDbType()
        {
            switch (SystemType)
            {
                case SystemType.btype_text:
                    return OracleDbType.NVarchar2;
                case SystemType.btype_large_text:
                    return OracleDbType.NClob;
                case SystemType.btype_integer:
                    return OracleDbType.Int32;
                case SystemType.btype_number:
                    return OracleDbType.Decimal;
                case SystemType.btype_currency:
                    return OracleDbType.Decimal;
                case SystemType.btype_picture:
                    return OracleDbType.Blob;
                case SystemType.btype_date:
                    return OracleDbType.Date;
                case SystemType.btype_time:
                    return OracleDbType.Date;
                default:
                    return OracleDbType.NVarchar2;
            }
        }

        /// <summary>
        /// Map the kind of systemType to an Oracle DbType without scale and precision (This is an exemption for operations like creating a table)
        /// </summary>
        /// <returns>corresponding Oracle Type in string format</returns>
        public string ToOracleDbTypeWithoutScaleAsString()
        {
            switch (SystemType)
            {
                // Integer, number and currency all become "number". Only
                // GetOracleColumnTypeDeclaration adds precision and scale, and it does so only for
                // number and currency.
                case SystemType.btype_text:
                    return "nvarchar2";
                case SystemType.btype_large_text:
                    return "nclob";
                case SystemType.btype_integer:
                    return "number";
                case SystemType.btype_number:
                    return "number";
                case SystemType.btype_currency:
                    return "number";
                case SystemType.btype_picture:
                    return "blob";
                case SystemType.btype_date:
                    return "date";
                case SystemType.btype_time:
                    return "date";
                default:
                    return "nvarchar2";
            }
        }

        /// <summary>
        /// Map the kind of systemType to a normal DbType
        /// </summary>
        /// <returns>corresponding DbType</returns>
        public DbType ToDbType()
        {
            switch (SystemType)
            {
                case SystemType.btype_text:
                    return DbType.String;
                case SystemType.btype_large_text:
                    return DbType.String;
                case SystemType.btype_integer:
                    return DbType.Int32;
                case SystemType.btype_number:
                    return DbType.Decimal;
                case SystemType.btype_currency:
                    return DbType.Decimal;
                case SystemType.btype_picture:
                    return DbType.Binary;
                case SystemType.btype_date:
                    return DbType.Date;
                case SystemType.btype_time:
                    return DbType.DateTime;
                default:
                    return DbType.String;
            }
        }

        /// <summary>
        /// Map the kind of systemType to a Clr Type
        /// </summary>
        /// <returns>corresponding Clr Type</returns>
        public Type ToClrType()
        {
            switch (SystemType)
            {
                case SystemType.btype_text:
                    return typeof(string);
                case SystemType.btype_large_text:
                    return typeof(string);
                case SystemType.btype_integer:
                    return typeof(int);
                case SystemType.btype_number:
                    return typeof(decimal);
                case SystemType.btype_currency:
                    return typeof(decimal);
                case SystemType.btype_picture:
                    return typeof(byte[]);
                case SystemType.btype_date:
                    return typeof(DateTime);
                case SystemType.btype_time:
                    // This is the only case where the CLR type is not a date-time while the
                    // database types are.
                    return typeof(TimeSpan);
                default:
                    return typeof(string);
            }
        }

        /// <summary>
        /// Get Oracle column declaration for table creation command
        /// </summary>
        /// <param name="length">Size of the column</param>
        /// <param name="precision">Precision of the column (changes precision of number columns)</param>
        /// <param name="scale">Scale of the column (changes scale of number columns)</param>
        /// <returns>Column type declaration for Oracle, example: nvarchar2(255), number(18, 2), blob, etc.</returns>
        public string GetOracleColumnTypeDeclaration(int? length, int? precision, int? scale)
        {
            // The base name comes from ToOracleDbTypeWithoutScaleAsString, so a new type must be
            // handled consistently in both methods.
            var oracleDbTypeAsString = this.ToOracleDbTypeWithoutScaleAsString();

            switch (SystemType)
            {
                case SystemType.btype_text:
                    // A null, zero or negative length falls back to 255. Length 50 gives
                    // "nvarchar2(50)", and null gives "nvarchar2(255)".
                    return string.Format("{0}({1})", oracleDbTypeAsString, (length.HasValue && length.Value > 0) ? (int?)length : (int?)255);

                case SystemType.btype_number:
                    // Precision and scale fall back to 18 and 2 when null, zero or negative. A
                    // scale of 0 therefore cannot be requested: precision 10 with scale 0 gives
                    // "number(10,2)".
                    return string.Format("{0}({1},{2})", oracleDbTypeAsString, (precision.HasValue && precision.Value > 0) ? (int?)precision : (int?)18, (scale.HasValue && scale.Value > 0) ? (int?)scale : (int?)2);

                case SystemType.btype_currency:
                    // Currency uses the same declaration and defaults as number.
                    return string.Format("{0}({1},{2})", oracleDbTypeAsString, (precision.HasValue && precision.Value > 0) ? (int?)precision : (int?)18, (scale.HasValue && scale.Value > 0) ? (int?)scale : (int?)2);

                // Integer becomes a bare "number" with no precision. Large text, picture, date and
                // time ignore all three arguments.
                default:
                    return oracleDbTypeAsString;
            }
        }
        #endregion
 
        #region equals, to string, gethashcode and operators
        /// <summary>
		/// Equals override
		/// </summary>
		/// <param name="obj">object to compare</param>
		/// <returns>equal</returns>
        public override bool Equals(object obj)
        {
            // Equality depends only on SystemType, so two separate instances of the same type are
            // equal, and an instance of a subclass can also compare equal.
            ParameterType other = obj as ParameterType;
            if (other == null) return false;
            return (other.SystemType == this.SystemType);
        }

		/// <summary>
		/// ToString override
		/// </summary>
		/// <returns>string representation</returns>
        public override string ToString()
        {
            // Returns the enum member name, which Parse accepts back. For an undefined value it
            // returns the number, which Parse also accepts.
            return SystemType.ToString();
        }

		/// <summary>
		/// GetHashCode override
		/// </summary>
		/// <returns>hashcode number</returns>
        public override int GetHashCode()
        {
            // Uses the same value as Equals, so equal instances always produce the same hash.
            return SystemType.GetHashCode();
        }

		#endregion
	}
}
