/*
 * Value types for tar entry records: a base header, an optional UStar header flagged by HasUStar,
 * and a 64-bit position and size.
 */
namespace SBTar
{
  public struct TElTarEntryLow
  {
    internal TElBaseTarHeaderLow Base;
    internal bool HasUStar;
    internal TElUStarTarHeaderLow UStar;
    internal long FilePos;
    internal long FileSize;
  }

  public struct TElUStarTarHeaderLow
  {
    internal byte[] Magic;
    internal byte[] UName;
    internal byte[] GName;
    internal byte[] DevMajor;
    internal byte[] DevMinor;
  }
}
