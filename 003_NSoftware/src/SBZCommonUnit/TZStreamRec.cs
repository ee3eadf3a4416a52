/*
 * Holds a stream record's state: input and output arrays with their current indexes, bytes
 * available and totals so far, a message, an internal object, allocator callbacks and flags.
 */
namespace SBZCommonUnit
{
	public class TZStreamRec
	{
		public byte[] next_in;
		public uint next_in_index;
		public int avail_in;
		public int total_in;
		public byte[] next_out;
		public uint next_out_index;
		public int avail_out;
		public int total_out;
		public string msg;
		public object @internal;
		public SBZCommonUnit.TAlloc zalloc;
		public SBZCommonUnit.TFree zfree;
		public byte[] AppData;
		public int data_type;
		public uint adler;
		public int reserved;
		public bool deflate64;
	}

}
