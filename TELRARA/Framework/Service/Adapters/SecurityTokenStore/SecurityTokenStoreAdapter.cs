using TELRARA.Framework.Security;
using TELRARA.Framework.Service.Adapters.FileStore;
using TELRARA.Framework.Util;

namespace TELRARA.Framework.Service.Adapters.SecurityTokenStore
{
	/// <summary>
	/// Provides security token store functionality using the operating sytem's file system.
	/// </summary>
	public class SecurityTokenStoreAdapter : TemporaryFileStoreAdapter, ISecurityTokenStoreAdapter
	{
		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="SecurityTokenStoreAdapter"/> class.
		/// </summary>
		/// <param name="baseDir">The base dir.</param>
		public SecurityTokenStoreAdapter(string baseDir) : base(baseDir)
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="SecurityTokenStoreAdapter"/> class.
		/// </summary>
		/// <param name="baseDir">The base dir.</param>
		/// <param name="sid">The sid.</param>
		public SecurityTokenStoreAdapter(string baseDir, string sid) : base(baseDir, sid)
		{ }

		#endregion

		#region ISecurityTokenStoreAdapter Members

		/// <summary>
		/// Gets the security token from the store based on its sid.
		/// </summary>
		/// <param name="sid">The sid.</param>
		/// <returns>The secutity token repersented by a <see cref="SecurityToken"/>.</returns>
		public SecurityToken Get(string sid)
		{
			// The sid supplies both the stored entry to read and the sid of the returned token.
			// The text must be the SecurityTokenData XML that Save writes, so Get and Save must
			// change together.
			return new SecurityToken(sid, SerializationHelper.GetObjectAfterXmlSerializationText<SecurityTokenData>(ReadAllText(sid)));
		}

		/// <summary>
		/// Saves the specified security token in the store.
		/// </summary>
		/// <param name="sid">The sid.</param>
		/// <param name="token">The secutity token repersented by a <see cref="SecurityToken"/>.</param>
		public void Save(string sid, SecurityToken token)
		{
			// Only SecurityTokenData is stored. The sid is the key, not part of the XML, and Get
			// attaches it again. A null token throws here before anything is written.
			WriteAllText(sid, SerializationHelper.GetObjectXmlSerializationText<SecurityTokenData>(token.SecurityTokenData));
		}

	    /// <summary>
	    /// Deletes a file from the store denoted by sid.
	    /// </summary>
	    /// <param name="sid">The sid.</param>
	    public void DeleteSidFile(string sid)
	    {
	        // Removes the entry that Save wrote under the same sid.
	        Delete(sid);
	    }

	    #endregion
	}
}
