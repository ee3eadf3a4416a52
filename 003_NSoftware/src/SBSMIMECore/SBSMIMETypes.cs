/*
 * Three-state S/MIME flag, null first, and S/MIME message kinds.
 */
namespace SBSMIMECore
{
    public enum TElSMimeBoolState { smbsNull, smbsFalse, smbsTrue }
    public enum TElSMimeType { smtUnknown, smtSignOnly, smtCryptOnly, smtSignAndCrypt }
}
