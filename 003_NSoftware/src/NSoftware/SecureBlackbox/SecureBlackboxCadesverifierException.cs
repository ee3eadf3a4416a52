using System;
using System.Security.Permissions;
namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// SecureBlackboxException Extension.
	/// </summary>
	[Serializable]
	public class SecureBlackboxCadesverifierException : SecureBlackboxException
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public SecureBlackboxCadesverifierException() : base() {}
		
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name='msg'>Message.</param>
		public SecureBlackboxCadesverifierException(String msg) : base(msg) {}
		
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name='msg'>Message.</param>
		/// <param name='e'>SystemException.</param>
		public SecureBlackboxCadesverifierException(String msg, System.Exception e) : base(msg, e) {}
		
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name='e'>Exception.</param>
		internal SecureBlackboxCadesverifierException(nsoftware.SecureBlackbox.sbx200n e) : base(e) {}
	}
}
