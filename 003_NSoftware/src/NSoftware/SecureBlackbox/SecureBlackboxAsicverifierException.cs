/*
 * Defines the serializable Asicverifier exception type; every constructor passes its arguments to
 * the matching SecureBlackboxException base constructor.
 */
using System;

using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox
{

	/// <summary>
	/// The Exception class for Asicverifier Component.
	/// </summary>
	[Serializable]
  public class SecureBlackboxAsicverifierException : SecureBlackboxException
  {
    public SecureBlackboxAsicverifierException()
      : base()
    {
    }

    public SecureBlackboxAsicverifierException(String msg)
      : base(msg)
    {
    }

    public SecureBlackboxAsicverifierException(String msg, Exception e)
      : base(msg, e)
    {
    }
    
    /// <summary>
    /// Internal, so only code in this assembly can wrap a CoreException this way.
    /// </summary>
    internal SecureBlackboxAsicverifierException(CoreException e)
      : base(e)
    {
    }


  }
}
