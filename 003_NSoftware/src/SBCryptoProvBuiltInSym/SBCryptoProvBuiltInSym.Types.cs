/*
 * Declares symmetric cipher padding, mode and direction enums, the state kept for GCM, and the
 * delegate type for a buffer-processing routine.
 */
using System;
using System.Collections.Generic;
using List = System.Collections.Generic.List<object>;

namespace SBCryptoProvBuiltInSym
{
	public enum TSBBuiltInSymmetricCipherPadding
	{ 
		cpNone,                      
		cpPKCS5,                     
		cpANSIX923                   
	}

	public enum TSBBuiltInSymmetricCryptoMode
	{ 
		cmDefault,                   
		cmECB,                       
		cmCBC,                       
		cmCTR,                       
		cmCFB8,                      
		cmCCM,                       
		cmGCM,                       
		cmAEADChaCha20Poly1305       
	}

	public enum TSBBuiltInSymmetricCryptoOperation
	{ 
		coNone,                      
		coEncryption,                
		coDecryption                 
	}

	/// <summary>
	/// H0 and H1 hold GCM's 128-bit hash subkey as two 64-bit halves, and ASize and PSize count
	/// associated and plaintext data for GCM's final length block.
	/// </summary>
	public struct TSBGCMContext
	{
	  internal uint IV0;
	  internal uint IV1;
	  internal uint IV2;
	  internal uint IV3;

	  internal ulong H0;
	  internal ulong H1;

	  internal ulong Y0;
	  internal ulong Y1;

	  internal ulong Ctr0;
	  internal ulong Ctr1;

	  internal ulong ASize;
	  internal ulong PSize;

	  internal ulong[] HTable;      
	}

	/// <summary>
	/// OutBuffer is ref, so the routine may replace the output array rather than only write into
	/// it.
	/// </summary>
	public delegate void TSBSymmetricCryptoProcessingFunction(byte[] Buffer, int InIndex, ref byte[] OutBuffer, int OutIndex, int Size);
}
