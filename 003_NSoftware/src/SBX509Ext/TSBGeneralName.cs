/*
 * Lists the kinds of general name as a plain enum.
 */
namespace SBX509Ext
{
  public enum TSBGeneralName : int
  {
    gnRFC822Name,
    gnDNSName,
    gnDirectoryName,
    gnEdiPartyName,
    gnUniformResourceIdentifier,
    gnIPAddress,
    gnRegisteredID,
    gnOtherName,
    gnUnknown,
    /// <summary>
    /// gnPermanentIdentifier is 9 and comes after gnUnknown (8), so range checks must not treat
    /// gnUnknown as the highest value.
    /// </summary>
    gnPermanentIdentifier
  }
}
