/*
 * Holds Argon2 settings and buffers in TSBArgon2Context, and a position within the memory-filling
 * work as a pass, lane, slice and index in TSBArgon2Position.
 */
using System;


namespace SBArgon2
{
  internal struct TSBArgon2Position
	{
	  internal uint Pass;
	  internal uint Lane;
	  internal byte Slice;
	  internal uint Index;
	}

	public struct TSBArgon2Context 
	{
	  public byte[] OutputBuffer;
	  public byte[] PasswordBuffer;
	  public byte[] SaltBuffer;
	  public byte[] SecretBuffer;
	  public byte[] AssocData;
	  public uint OutputLength;
	  public uint TimeCost;
	  public uint MemoryCost;
	  public uint Lanes;
	  public uint Threads;
	  public uint Version;
	}
}
