/*
 * A value-type hash context whose copies share the three array fields but not BufferSize.
 */
namespace SBWhirlpool
{
  public struct TWhirlpoolContext
  {
    internal byte[] BitsHashed;
    internal byte[] Buffer;
    internal uint BufferSize;
    internal long[] State;
  }
}
