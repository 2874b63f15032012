using System;
namespace TELRARA.Security.Exceptions
{
    /// <summary>
    /// Represents an error occured while performing DB query.
    /// </summary>
    public class PrincipalDbAdapterException : Exception
    {
        private int errorCode;

        /// <summary>
        /// Initializes a new instance of <see cref="PrincipalDbAdapterException"/> class.
        /// </summary>
        public PrincipalDbAdapterException(int errorCode)
            : base(FormatMessage(errorCode))
        {
            this.ErrorCode = errorCode;
        }

        /// <summary>
        /// Gets error code.
        /// </summary>
        public int ErrorCode
        {
            get { return errorCode; }
            // The setter is private, so the code is fixed once the constructor has run.
            private set { errorCode = value; }
        }

        /// <summary>
        /// This is static because it runs in the base constructor call; for example, code 7 gives
        /// "PrincipalDbAdapter encountered error '7'".
        /// </summary>
        private static String FormatMessage(int errorCode)
        {
            return String.Format("PrincipalDbAdapter encountered error '{0}'", errorCode);
        }
    }
}
