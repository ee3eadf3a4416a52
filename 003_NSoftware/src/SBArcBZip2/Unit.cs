/*
 * Defines the BZip2 error types and two processing units that plug the SBBzip2 codec into the
 * TElArcProcessingUnit pipeline. Each unit runs the same cycle: InitializeProcessing builds a
 * codec context from the unit's settings, ProcessBlock hands every non-empty input block to the
 * codec, and FinalizeProcessing closes the context. Codec output is not returned from these calls;
 * it arrives through a callback that passes each chunk to DoOutputData. The context field is state
 * shared by all three calls, so they must run in that order, and settings only take effect if set
 * before InitializeProcessing.
 */
namespace SBArcBZip2
{
	using System;

	using SBBzip2;
	using SBArcBase;
	using SBBaseClasses;
	using SBUtils;
	using SBArcCommon;

	#region Internal exception classes


	/// <summary>
	/// Base error for BZip2 work, derived from ESecureBlackboxError; every constructor passes its
	/// arguments straight to the matching base constructor and adds no state.
	/// </summary>
	internal class EElBZip2Error : ESecureBlackboxError
	{

		/// <summary>
		/// Message only, with no error code; the overloads below add codes, an inner exception, or
		/// format parameters in fixed int/string combinations.
		/// </summary>
		public EElBZip2Error(string AMessage) : base(AMessage) 
		{
		}

		public EElBZip2Error(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) 
		{
		}

		public EElBZip2Error(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) 
		{
		}

		public EElBZip2Error(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) 
		{
		}

		public EElBZip2Error(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) 
		{
		}

		public EElBZip2Error(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) 
		{
		}

		public EElBZip2Error(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) 
		{
		}

		public EElBZip2Error(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElBZip2Error(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElBZip2Error(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElBZip2Error(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElBZip2Error(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) 
		{
		}

		public EElBZip2Error(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) 
		{
		}

		public EElBZip2Error(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) 
		{
		}

		public EElBZip2Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) 
		{
		}

		public EElBZip2Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) 
		{
		}

		public EElBZip2Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElBZip2Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElBZip2Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

	} // EElBZip2Error
		
	/// <summary>
	/// Derives from EElBZip2Error, so a handler that catches EElBZip2Error also catches this type
	/// unless it catches this type first.
	/// </summary>
	internal class EElBZip2FatalError : EElBZip2Error
	{

		public EElBZip2FatalError(string AMessage) : base(AMessage) 
		{
		}

		public EElBZip2FatalError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) 
		{
		}

		public EElBZip2FatalError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) 
		{
		}

		public EElBZip2FatalError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) 
		{
		}

		public EElBZip2FatalError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) 
		{
		}

		public EElBZip2FatalError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) 
		{
		}

		public EElBZip2FatalError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) 
		{
		}

		public EElBZip2FatalError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElBZip2FatalError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElBZip2FatalError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElBZip2FatalError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElBZip2FatalError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) 
		{
		}

		public EElBZip2FatalError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) 
		{
		}

		public EElBZip2FatalError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) 
		{
		}

		public EElBZip2FatalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) 
		{
		}

		public EElBZip2FatalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) 
		{
		}

		public EElBZip2FatalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElBZip2FatalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElBZip2FatalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

	} // EElBZip2FatalError

	/// <summary>
	/// Also derives from EElBZip2Error and carries the same set of forwarding constructors, so it
	/// differs from its siblings only by type.
	/// </summary>
	internal class EElBZip2OperationCancelledError : EElBZip2Error
	{

		public EElBZip2OperationCancelledError(string AMessage) : base(AMessage) 
		{
		}

		public EElBZip2OperationCancelledError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) 
		{
		}

		public EElBZip2OperationCancelledError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) 
		{
		}

		public EElBZip2OperationCancelledError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) 
		{
		}

		public EElBZip2OperationCancelledError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) 
		{
		}

		public EElBZip2OperationCancelledError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) 
		{
		}

		public EElBZip2OperationCancelledError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) 
		{
		}

		public EElBZip2OperationCancelledError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElBZip2OperationCancelledError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElBZip2OperationCancelledError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElBZip2OperationCancelledError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElBZip2OperationCancelledError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) 
		{
		}

		public EElBZip2OperationCancelledError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) 
		{
		}

		public EElBZip2OperationCancelledError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) 
		{
		}

		public EElBZip2OperationCancelledError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) 
		{
		}

		public EElBZip2OperationCancelledError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) 
		{
		}

		public EElBZip2OperationCancelledError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElBZip2OperationCancelledError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElBZip2OperationCancelledError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

	} // EElBZip2OperationCancelledError

	#endregion Internal exception classes

	#region Processing units


	/// <summary>
	/// Decompresses: bytes coming in through ProcessBlock are treated as BZip2 data, and the
	/// decoded bytes leave through DoOutputData.
	/// </summary>
	public class TElBZip2DecompressingUnit : TElArcProcessingUnit
	{
		/// <summary>
		/// Passed to InitializeDecompression; the constructor sets it to 0.
		/// </summary>
		protected uint FVerbosity;
		/// <summary>
		/// Passed to InitializeDecompression as its third argument; the constructor sets it to
		/// false.
		/// </summary>
		protected bool FSmall;
		/// <summary>
		/// Codec state, created in InitializeProcessing and passed by ref to every codec call so
		/// each update lands back in this field for the next block.
		/// </summary>
		protected TBzip2Context FBZip2Ctx;

		/// <summary>
		/// Output callback for the codec: forwards each chunk unchanged to DoOutputData and returns
		/// true on every call; Param is not read, and every call here passes null for it.
		/// </summary>
		protected bool DecomprOutput(byte[] Buffer, int StartIndex, int Size, Object Param)
		{
			DoOutputData(Buffer, StartIndex, Size);
			bool result = true;

			return result;
		}

		/// <summary>
		/// Verbosity 0 and Small false are also the values the codec gets if neither property is
		/// changed before InitializeProcessing.
		/// </summary>
		public TElBZip2DecompressingUnit() : base()
		{
			FVerbosity = 0;
			FSmall = false;
		}

		/// <summary>
		/// The base class is set up first, so its state is ready before the codec starts producing
		/// output through DoOutputData.
		/// </summary>
		public override void InitializeProcessing()
		{
			base.InitializeProcessing();

			// Reads FVerbosity and FSmall only here, so changing Verbosity or Small after this
			// call has no effect until the next initialization.
			SBBzip2.__Global.InitializeDecompression(ref this.FBZip2Ctx, 
				this.FVerbosity, this.FSmall);
		}

		/// <summary>
		/// Size is taken by ref but never written, so the caller's value comes back unchanged.
		/// </summary>
		public override void ProcessBlock(byte[] Buffer, int Index, ref int Size)
		{
			// Skips the codec for a size of zero or less; without this, a negative Size would turn
			// into a very large uint in the cast below.
			if (Size > 0)
			{
				// Decoded bytes may come out during this call through DecomprOutput, perhaps
				// several times or not at all, depending on how much input the codec has buffered.
				SBBzip2.__Global.Decompress(ref this.FBZip2Ctx, Buffer, Index, (uint)(Size), 
					new TSBBzip2OutputFunc(this.DecomprOutput), null);
			}
		}

		/// <summary>
		/// Finalizes the codec before the base class, so any output the codec makes while finishing
		/// still goes through DoOutputData before base.FinalizeProcessing runs.
		/// </summary>
		public override void FinalizeProcessing()
		{
			// Receives the same callback as ProcessBlock, so output produced at the end reaches
			// the same place as output produced mid-stream.
			SBBzip2.__Global.FinalizeDecompression(ref this.FBZip2Ctx,
				new TSBBzip2OutputFunc(this.DecomprOutput), null);

			base.FinalizeProcessing();
		}

		/// <summary>
		/// Stored as is with no range check; the value reaches the codec at the next
		/// InitializeProcessing.
		/// </summary>
		public uint Verbosity 
		{ 
			get { return this.FVerbosity; }
			set { this.FVerbosity = value; } 
		}

		/// <summary>
		/// Stored as is; like Verbosity, it affects only a context created after it is set.
		/// </summary>
		public bool Small 
		{ 
			get { return this.FSmall; }
			set { this.FSmall = value; } 
		}

	} // TElBZip2DecompressingUnit

	/// <summary>
	/// Compresses: raw bytes from ProcessBlock go into the BZip2 codec, and the compressed stream
	/// leaves through DoOutputData.
	/// </summary>
	public class TElBZip2CompressingUnit : TElArcProcessingUnit
	{
		/// <summary>
		/// Codec state, created in InitializeProcessing and passed by ref so it carries over from
		/// block to block until FinalizeCompression.
		/// </summary>
		protected TBzip2Context FBZip2Ctx;
		protected uint FCompressionLevel;
		protected uint FVerbosity;
		protected uint FWorkFactor;

		/// <summary>
		/// Output callback for the codec: forwards each compressed chunk to DoOutputData and
		/// returns true every time; Param is ignored.
		/// </summary>
		protected bool ComprOutput(byte[] Buffer, int StartIndex, int Size, Object Param)
		{
			DoOutputData(Buffer, StartIndex, Size);
			bool result = true;

			return result;
		}

		/// <summary>
		/// FVerbosity is not set here and keeps the uint default of 0.
		/// </summary>
		public TElBZip2CompressingUnit() : base()
		{
			// Defaults are level 9 and work factor 30; the setters below change them without any
			// range check.
			FCompressionLevel = 9;
			FWorkFactor = 30;
		}

		/// <summary>
		/// Calls base first, then builds the context from the current level, verbosity and work
		/// factor; settings changed afterwards wait for the next initialization.
		/// </summary>
		public override void InitializeProcessing()
		{
			base.InitializeProcessing();

			// The level is cast to int for the codec call; a stored value above int.MaxValue would
			// wrap to a negative number under this unchecked cast.
			SBBzip2.__Global.InitializeCompression(ref this.FBZip2Ctx, 
				(int)this.FCompressionLevel, this.FVerbosity, this.FWorkFactor);
		}

		/// <summary>
		/// Blocks of size zero or less are skipped, and Size is left as passed; compressed output
		/// may come out during this call or be held until later blocks or finalization.
		/// </summary>
		public override void ProcessBlock(byte[] Buffer, int Index, ref int Size)
		{
			if (Size > 0)
			{
				SBBzip2.__Global.Compress(ref this.FBZip2Ctx, Buffer, Index, (uint)Size, 
					new TSBBzip2OutputFunc(this.ComprOutput), null);
			}
		}

		/// <summary>
		/// Finalizes the codec first, so the compressed stream's last bytes are delivered through
		/// ComprOutput before base.FinalizeProcessing runs.
		/// </summary>
		public override void FinalizeProcessing()
		{
			SBBzip2.__Global.FinalizeCompression(ref this.FBZip2Ctx, 
				new TSBBzip2OutputFunc(this.ComprOutput), null);

			base.FinalizeProcessing();
		}
		
		/// <summary>
		/// The value is cast to int when the context is created; values outside the codec's
		/// accepted range are passed to it unchanged.
		/// </summary>
		public uint CompressionLevel 
		{ 
			get { return this.FCompressionLevel; }
			set { this.FCompressionLevel = value; } 
		}
		
		public uint Verbosity 
		{ 
			get { return this.FVerbosity; }
			set { this.FVerbosity = value; } 
		}

		/// <summary>
		/// Stored as is and passed as the last argument of InitializeCompression; the default is
		/// 30.
		/// </summary>
		public uint WorkFactor 
		{ 
			get { return this.FWorkFactor; }
			set { this.FWorkFactor = value; } 
		}

	} // TElBZip2CompressingUnit

	#endregion Processing units
}
