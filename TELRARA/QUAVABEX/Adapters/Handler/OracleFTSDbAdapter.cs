using System;
using System.Data;
using System.Data.Common;
using TELRARA.QUAVABEX.Common.Adapters.Interfaces;
using TELRARA.Framework.Service.Adapters.Domain;
using TELRARA.Framework.Util;
using Oracle.DataAccess.Client;
using TELRARA.Framework.Service.Parameters;
namespace TELRARA.QUAVABEX.Adapters.Handler
{
	/// <summary>
	/// Implementacion de <see cref="IFTSStoreAdapter"/> para Oracle.
	/// </summary>
	internal class OracleFTSDbAdapter : BaseFTSDbAdapter
	{
        /// <summary>
        /// Constructor de <see cref="OracleFTSDbAdapter"/>
        /// </summary>
        /// <param name="configuration">Configuración.</param>
        /// <param name="context">Contexto.</param>
        public OracleFTSDbAdapter(DbAdapterConfiguration configuration, DbAdapterContext context) : base(configuration, context)
        {
        }

		/// <summary>
		/// Procesa la creación de la sesión utilizando el procedimiento almacendado FTS_CREATESESSION en Oracle.
		/// </summary>
		/// <param name="sid">Id de sesión.</param>
		protected override void DoCreateSession(string sid)
		{
			using(var command = GetStoredProcCommand("FTS_CREATESESSION"))
			{
				var codeParameter = new OracleParameter("v_Code", OracleDbType.NVarchar2, 255);				
				command.Parameters.Add(codeParameter);
				
				var createdDateParameter = new OracleParameter("v_CreatedDate", OracleDbType.Date, 255);				
				command.Parameters.Add(createdDateParameter);
				
				var errorCodeParameter = new OracleParameter("v_ErrorCode", OracleDbType.Int32, ParameterDirection.ReturnValue);				
				command.Parameters.Add(errorCodeParameter);
				
				// Opened before the try block, so CloseConnection runs only once the open has
				// succeeded.
				this.OpenConnection();
				
				try
				{
					codeParameter.Value = sid;
					// Local server time, not UTC.
					createdDateParameter.Value = DateTime.Now;
					
					command.ExecuteNonQuery();
				}
				finally
				{
					this.CloseConnection();
				}
			}
		}

		/// <summary>
		/// Procesa la creación de los datos de sesión utilizado el procedimiento almacenado FTS_CREATESESSIONDATA en Oracle.
		/// </summary>
		/// <param name="sid">Id de sesión.</param>
		/// <param name="values">Valores.</param>
		protected override void DoCreateSessionData(string sid, object[] values)
		{
			ValidationHelper.ValidateNotNullString(sid, "sid");
			ValidationHelper.ValidateNotNullObject(values, "values");
			
			using(var command = GetStoredProcCommand("FTS_CREATESESSIONDATA"))
			{
				var codeParameter = new OracleParameter("v_Code", OracleDbType.NVarchar2, 255);				
				command.Parameters.Add(codeParameter);
				
				var valueParameter = new OracleParameter("v_Value", OracleDbType.NVarchar2, 255);				
				command.Parameters.Add(valueParameter);
				
				var errorCodeParameter = new OracleParameter("v_ErrorCode", OracleDbType.Int32, ParameterDirection.ReturnValue);				
				command.Parameters.Add(errorCodeParameter);
				
				this.OpenConnection();
				
				try
				{
					// Prepared once and reused. The code stays fixed and only v_Value changes, so
					// each element gives one procedure call. An empty array executes nothing but
					// still opens and closes the connection.
					command.Prepare();
					
					codeParameter.Value = sid;
					
					foreach(var value in values)
					{
						valueParameter.Value = value;
						command.ExecuteNonQuery();
					}
				}
				finally
				{
					this.CloseConnection();
				}
			}
		}
		/// <summary>
        /// Crea un objeto comando para Oracle.
        /// </summary>
        /// <returns>Objeto comando creado.</returns>
        public override DbCommand CreateCommand()
		{
			// BindByName makes ODP.NET match parameters by name rather than by the order they were
			// added, so the order of the Add calls need not follow the procedure's parameter list.
			return new OracleCommand {
                BindByName = true
            };
		}

		/// <summary>
		/// Crea un proveedor específico para Oracle.
		/// </summary>
		/// <returns>Proveedor creado.</returns>
		public override DbProviderFactory CreateProviderFactory()
		{
			// A new factory instance is returned on every call.
			return new OracleClientFactory();
		}

		/// <summary>
		/// Configura el tipo de dato del parámetro indicado.
		/// </summary>
		/// <param name="dbParameter">Parámetro utilizado en la base de datos.</param>
		/// <param name="parameter">Parámetro utilizado en el servicio.</param>
		public override void ConfigureParameterDbType(DbParameter dbParameter, Parameter parameter)
		{
			ValidationHelper.ValidateNotNullObject(dbParameter, "dbParameter");
			ValidationHelper.ValidateNotNullObject(parameter, "parameter");
			
			(dbParameter as OracleParameter).OracleDbType = parameter.Type.ToOracleDbType();
		}
	}
}
