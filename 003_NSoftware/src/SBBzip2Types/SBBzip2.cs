/*
 * Declares the data holders and constants for a bzip2 compressor and decompressor. bz_stream
 * carries the caller's input and output buffers with their counters and holds an EState and a
 * DState reference. Each of those states has its own strm field of type bz_stream. The state
 * classes keep working values and fixed-size tables between calls, with array lengths tied to the
 * constants in __Global. __Global also supplies the action, return, mode and state numbers; Unit
 * inherits it, so the constants can be reached under either name.
 */
#pragma warning disable 1591

using System.IO;

using SBBzip2Utils;










namespace SBBzip2Types
{
	public class bz_stream
	{
		
		public TSBByteArrayPointer next_in;
		
		public int avail_in;
		
		/// <summary>
		/// The totals are split into two 32-bit halves: the full count is hi32 × 2^32 plus lo32
		/// read as unsigned. For example, 5,000,000,000 bytes gives hi32 1 and lo32 705,032,704.
		/// </summary>
		public int total_in_lo32;
		
		public int total_in_hi32;
		
		public TSBByteArrayPointer next_out;
		
		public int avail_out;
		
		public int total_out_lo32;
		
		public int total_out_hi32;
		
		
		/// <summary>
		/// The stream holds both kinds of state; EState and DState each carry a strm field of type
		/// bz_stream.
		/// </summary>
		public EState state_e;
		
		public DState state_d;
		public bz_stream()
		{
		}
	}
	
	public class DState
	{
		
		public bz_stream strm;
		
		public int state;
		
		public byte state_out_ch;
		
		public int state_out_len;
		
		public bool blockRandomised;
		
		public int rNToGo;
		
		public int rTPos;
		
		public uint bsBuff;
		
		public int bsLive;
		
		public uint blockSize100k;
		
		public bool smallDecompress;
		
		public int currBlockNo;
		
		public int verbosity;
		
		public int origPtr;
		
		public uint tPos;
		
		public int k0;
		
		public int nblock_used;

		
		/// <summary>
		/// Sized 258 in the constructor, the same as BZ_MAX_ALPHA_SIZE; cftabCopy below has the
		/// same length, so a full copy fits.
		/// </summary>
		public int[] cftab;

		public TSBUInt32Array tt;
		
		
		public TSBUInt16Array ll16;
		
		public TSBByteArray ll4;
		
		public uint storedBlockCRC;
		
		public uint storedCombinedCRC;
		
		public uint calculatedBlockCRC;
		
		public uint calculatedCombinedCRC;

		
		public int nInUse;

		
		/// <summary>
		/// 257 slots is one more than the 256 possible byte values; seqToUnseq and unzftab use the
		/// same length.
		/// </summary>
		public bool[] inUse = new bool[257];

		
		public bool[] inUse16 = new bool[17];

		
		public byte[] seqToUnseq = new byte[257];

		
		/// <summary>
		/// 4097 is MTFA_SIZE plus one, and mtfbase's 17 is 256 / MTFL_SIZE (16) plus one.
		/// </summary>
		public byte[] mtfa = new byte[4097];

		
		public int[] mtfbase = new int[17];

		
		/// <summary>
		/// 18003 is one more than BZ_MAX_SELECTORS (18002); selectorMtf matches it.
		/// </summary>
		public byte[] selector = new byte[18003];

		
		public byte[] selectorMtf = new byte[18003];

		
		public int[] unzftab = new int[257];

		
		/// <summary>
		/// Seven entries is BZ_N_GROUPS (6) plus one; limit, base, perm and minLens use the same
		/// count.
		/// </summary>
		public TSBByteArray[] len = new TSBByteArray[7];

		
		public TSBInt32Array[] limit = new TSBInt32Array[7];

		
		public TSBInt32Array[] @base = new TSBInt32Array[7];

		
		public TSBInt32Array[] perm = new TSBInt32Array[7];

		
		public int[] minLens = new int[7];


		
		public int[] cftabCopy = new int[258];
		
		
		/// <summary>
		/// These save_ fields hold values that must survive between calls, next to the state number
		/// in the state field.
		/// </summary>
		public int save_i;
		
		public int save_j;
		
		public int save_t;
		
		public int save_alphaSize;
		
		public int save_nGroups;
		
		public int save_nSelectors;
		
		public int save_EOB;
		
		public int save_groupNo;
		
		public int save_groupPos;
		
		public int save_nextSym;
		
		public int save_nblockMAX;
		
		public int save_nblock;
		
		public int save_es;
		
		public int save_N;
		
		public int save_curr;
		
		public int save_zt;
		
		public int save_zn;
		
		public int save_zvec;
		
		public int save_zj;
		
		public int save_gSel;
		
		public int save_gMinlen;
		
		public TSBInt32Array save_gLimit;
		
		public TSBInt32Array save_gBase;
		
		public TSBInt32Array save_gPerm;

		/// <summary>
		/// Every fixed-size table is allocated at construction; tt, ll16, ll4 and the save_g arrays
		/// are left unassigned here.
		/// </summary>
		public DState()
		{
			
			cftab = new int[258];
		}
	}
	
	public class EState
	{
		
		public bz_stream strm;
		
		public int mode;
		
		public int state;
		
		public uint avail_in_expect;
		
		public TSBUInt32Array arr1;
		
		public TSBUInt32Array arr2;
		
		public TSBUInt32Array ftab;
		
		public int origPtr;
		
		public TSBUInt32ArrayPointer ptr;
		
		public TSBByteonUInt32Array block;
		
		public TSBUInt16onUInt32Array mtfv;
		
		public TSBByteonUInt32Array zbits;
		
		public int workFactor;
		
		public uint state_in_ch;
		
		public int state_in_len;
		
		public int rNToGo;
		
		public int rTPos;
		
		public int nblock;
		
		public int nblockMAX;
		
		public int numZ;
		
		public int state_out_pos;
		
		public int nInUse;
		
		public uint bsBuff;
		
		public int bsLive;
		
		public uint blockCRC;
		
		public uint combinedCRC;
		
		public int verbosity;
		
		public int blockNo;
		
		public int blockSize100k;
		
		public int nMTF;

		
		public bool[] inUse = new bool[257];

		
		public byte[] unseqToSeq = new byte[257];

		
		/// <summary>
		/// 259 counters is BZ_MAX_ALPHA_SIZE (258) plus one.
		/// </summary>
		public int[] mtfFreq = new int[259];

		
		public byte[] selector = new byte[18003];

		
		public byte[] selectorMtf = new byte[18003];

		
		/// <summary>
		/// The table has 259 rows of 5 values each, one row more than the largest alphabet.
		/// </summary>
		public uint[,] len_pack = new uint[259, 5];

		
		public TSBByteArray[] len = new TSBByteArray[7];

		
		/// <summary>
		/// Seven per-table arrays, BZ_N_GROUPS plus one, matching len and rfreq.
		/// </summary>
		public TSBInt32Array[] code = new TSBInt32Array[7];

		
		public TSBInt32Array[] rfreq = new TSBInt32Array[7];
	}
	
	public class __Global
	{
		
		public const string CRLF = "\r\n";
		
		
		public const int BZ_HDR_B = 0x42;
		
		public const int BZ_HDR_Z = 0x5A;
		
		public const int BZ_HDR_h = 0x68;
		
		public const int BZ_HDR_0 = 0x30;
		
		public const int BZ_MAX_ALPHA_SIZE = 258;
		
		public const int BZ_MAX_CODE_LEN = 23;
		
		public const int BZ_RUNA = 0;
		
		public const int BZ_RUNB = 1;
		
		public const int BZ_N_GROUPS = 6;
		
		public const int BZ_G_SIZE = 50;
		
		public const int BZ_N_ITERS = 4;
		
		public const int BZ_MAX_SELECTORS = 18002;
		
		public const int BZ_LESSER_ICOST = 0;
		
		public const int BZ_GREATER_ICOST = 15;
		
		public const int BZ_RUN = 0;
		
		public const int BZ_FLUSH = 1;
		
		public const int BZ_FINISH = 2;
		
		/// <summary>
		/// Return codes split by sign: zero and positive values report progress or stream end,
		/// negatives are errors, and BZ_NULL (-999) stands apart from both ranges.
		/// </summary>
		public const int BZ_OK = 0;
		
		public const int BZ_RUN_OK = 1;
		
		public const int BZ_FLUSH_OK = 2;
		
		public const int BZ_FINISH_OK = 3;
		
		public const int BZ_STREAM_END = 4;
		
		public const int BZ_SEQUENCE_ERROR = (-1);
		
		public const int BZ_PARAM_ERROR = (-2);
		
		public const int BZ_MEM_ERROR = (-3);
		
		public const int BZ_DATA_ERROR = (-4);
		
		public const int BZ_DATA_ERROR_MAGIC = (-5);
		
		public const int BZ_IO_ERROR = (-6);
		
		public const int BZ_UNEXPECTED_EOF = (-7);
		
		public const int BZ_OUTBUFF_FULL = (-8);
		
		public const int BZ_CONFIG_ERROR = (-9);
		
		public const int BZ_NULL = (-999);
		
		public const int BZ_M_IDLE = 1;
		
		public const int BZ_M_RUNNING = 2;
		
		public const int BZ_M_FLUSHING = 3;
		
		public const int BZ_M_FINISHING = 4;
		
		public const int BZ_S_OUTPUT = 1;
		
		public const int BZ_S_INPUT = 2;
		
		public const int BZ_N_RADIX = 2;
		
		public const int BZ_N_QSORT = 12;
		
		public const int BZ_N_SHELL = 18;
		
		/// <summary>
		/// Evaluates to 2 + 12 + 18 + 2 = 34.
		/// </summary>
		public const int BZ_N_OVERSHOOT = (BZ_N_RADIX + BZ_N_QSORT + BZ_N_SHELL + 2);
		
		/// <summary>
		/// Decoder state numbers: idle and output are 1 and 2, and the parsing states run from 10
		/// to 50 without gaps.
		/// </summary>
		public const int BZ_X_IDLE = 1;
		
		public const int BZ_X_OUTPUT = 2;
		
		public const int BZ_X_MAGIC_1 = 10;
		
		public const int BZ_X_MAGIC_2 = 11;
		
		public const int BZ_X_MAGIC_3 = 12;
		
		public const int BZ_X_MAGIC_4 = 13;
		
		public const int BZ_X_BLKHDR_1 = 14;
		
		public const int BZ_X_BLKHDR_2 = 15;
		
		public const int BZ_X_BLKHDR_3 = 16;
		
		public const int BZ_X_BLKHDR_4 = 17;
		
		public const int BZ_X_BLKHDR_5 = 18;
		
		public const int BZ_X_BLKHDR_6 = 19;
		
		public const int BZ_X_BCRC_1 = 20;
		
		public const int BZ_X_BCRC_2 = 21;
		
		public const int BZ_X_BCRC_3 = 22;
		
		public const int BZ_X_BCRC_4 = 23;
		
		public const int BZ_X_RANDBIT = 24;
		
		public const int BZ_X_ORIGPTR_1 = 25;
		
		public const int BZ_X_ORIGPTR_2 = 26;
		
		public const int BZ_X_ORIGPTR_3 = 27;
		
		public const int BZ_X_MAPPING_1 = 28;
		
		public const int BZ_X_MAPPING_2 = 29;
		
		public const int BZ_X_SELECTOR_1 = 30;
		
		public const int BZ_X_SELECTOR_2 = 31;
		
		public const int BZ_X_SELECTOR_3 = 32;
		
		public const int BZ_X_CODING_1 = 33;
		
		public const int BZ_X_CODING_2 = 34;
		
		public const int BZ_X_CODING_3 = 35;
		
		public const int BZ_X_MTF_1 = 36;
		
		public const int BZ_X_MTF_2 = 37;
		
		public const int BZ_X_MTF_3 = 38;
		
		public const int BZ_X_MTF_4 = 39;
		
		public const int BZ_X_MTF_5 = 40;
		
		public const int BZ_X_MTF_6 = 41;
		
		public const int BZ_X_ENDHDR_2 = 42;
		
		public const int BZ_X_ENDHDR_3 = 43;
		
		public const int BZ_X_ENDHDR_4 = 44;
		
		public const int BZ_X_ENDHDR_5 = 45;
		
		public const int BZ_X_ENDHDR_6 = 46;
		
		public const int BZ_X_CCRC_1 = 47;
		
		public const int BZ_X_CCRC_2 = 48;
		
		public const int BZ_X_CCRC_3 = 49;
		
		public const int BZ_X_CCRC_4 = 50;
		
		public const int MTFA_SIZE = 4096;
		
		public const int MTFL_SIZE = 16;
		
		public const int BZ_MAX_UNUSED = 5000;
		
		/// <summary>
		/// Starts as null and is shared by every user of __Global or Unit.
		/// </summary>
		public static FileStream NOFILE = null;

	}
	/// <summary>
	/// Adds no members; it exists so the inherited constants can also be named through Unit.
	/// </summary>
	public class Unit : __Global
	{
		
		
		public Unit()
		{
		}
	}
	/// <summary>
	/// Holds one static FileStream for the whole process; it starts as null.
	/// </summary>
	internal static class TOpenedFile
	{
		
		public static FileStream hoy;

	}

}

#pragma warning restore 1591
