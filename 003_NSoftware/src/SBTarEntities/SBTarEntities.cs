/*
 * Delegate types for tar archive callbacks; handlers write the error callback's ref TryContinue,
 * and the raiser reads it back.
 */
namespace SBTarEntities
{
  public delegate void TSBTarArchiveErrorEvent(object Sender, int ErrorCode, string ErrorMessage, ref bool TryContinue);


  public delegate void TSBTarFileHeaderLoadedEvent(object Sender, TElTarFileHeader Header, string FileName);
}
