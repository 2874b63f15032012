using System;

namespace TELRARA.Framework.Service.Adapters.Domain
{
	/// <summary>
	/// Database adapter context.
	/// </summary>
	public class DbAdapterContext
	{
		/// <summary>
		/// Returns default instance of <see cref="DbAdapterContext"/>.
		/// </summary>
        public static readonly DbAdapterContext Default = new DbAdapterContext();

		/// <summary>
		/// Gets a value indicating whether [default case sensitivity].
		/// </summary>
		/// <value>
		/// 	<c>true</c> if [default case sensitivity]; otherwise, <c>false</c>.
		/// </value>
		public bool DefaultCaseSensitivity { get; set; }
		/// <summary>
		/// Gets the max open connection attempt.
		/// </summary>
		/// <value>The max open connection attempt.</value>
		public int MaxOpenConnectionAttempt { get; set; }
		/// <summary>
		/// Gets the timeout connection attempt.
		/// </summary>
		/// <value>The timeout connection attempt.</value>
		public int TimeoutConnectionAttempt { get; set; }
		/// <summary>
		/// Gets the case sensitive statements.
		/// </summary>
		/// <value>The case sensitive statements.</value>
		public string CaseSensitiveStatements { get; set; }
		/// <summary>
		/// Gets the case insensitive statements.
		/// </summary>
		/// <value>The case insensitive statements.</value>
		public string CaseInSensitiveStatements { get; set; }
		/// <summary>
		/// Gets the validate SQL statement.
		/// </summary>
		/// <value>The validate SQL statement.</value>
		public string ValidateSqlStatement { get; set; }

		/// <summary>
		/// Object constructor.
		/// </summary>
        public DbAdapterContext()
        {
        	// These defaults also apply to the shared static Default instance, so changing
        	// Default's properties affects every caller that uses it. The statement strings start
        	// as null.
        	DefaultCaseSensitivity = false;
        	// Case-insensitive by default. Up to 10 connection attempts.
        	MaxOpenConnectionAttempt = 10;
        	// The unit of this timeout is defined by the code that reads it.
        	TimeoutConnectionAttempt = 100;
        }
	}
}
