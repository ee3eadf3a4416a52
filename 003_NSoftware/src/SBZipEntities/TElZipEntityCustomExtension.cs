/*
 * Holds an extra-data extension with any type number and a body kept as raw bytes, with no
 * parsing. LoadFromBuffer copies the given slice into a new array. SaveToBuffer uses a size
 * handshake. If the caller's Size is too small, it returns false and reports the size needed.
 * Otherwise it copies the bytes and reports how many were written.
 */
namespace SBZipEntities
{
	using System;

	using SBZIPExtraDataRoutines;
    using SBZipUtils;

	/// <summary>
	/// TElZipEntityExtension descendant class representing an arbitrary ZalreNo Zip extra block extension.
	/// </summary>
	public class TElZipEntityCustomExtension : TElZipEntityExtension
	{
		protected byte[] FExtensionData;
		/// <summary>
		/// A null data array counts as size 0, here and in SaveToBuffer.
		/// </summary>
		protected override int GetBodySize()
		{
			int Result;
			Result = FExtensionData != null ? FExtensionData.Length : 0;
			return Result;
		}
		/// <summary>
		/// Any type value is accepted, with no check.
		/// </summary>
		protected override void SetExtensionType(uint Value)
		{
			FExtensionType = Value;
		}
		public TElZipEntityCustomExtension() : base()
		{
			FExtensionType = 0;
			SBUtils.Unit.SetLength( ref FExtensionData, 0 );
		}
		public override void Destroy()
		{
			SBUtils.Unit.ReleaseArray( ref FExtensionData );
			base.Destroy();
		}
		public override void Assign(TElZipEntityExtension Source)
		{
			base.Assign( Source );
			if (!(Source is TElZipEntityCustomExtension))
				throw new EElZipError( "Invalid type cast" );
			FExtensionType = ((TElZipEntityCustomExtension)(Source)).ExtensionType;
			// The data is cloned, so the copy does not share its array with Source.
			FExtensionData = SBUtils.Unit.CloneArray( ((TElZipEntityCustomExtension)(Source)).ExtensionData );
		}
		public override void LoadFromBuffer(byte[] Buffer, int Index, int Size)
		{
			SBUtils.Unit.SetLength( ref FExtensionData, Size );
			SBUtils.Unit.SBMove(Buffer, Index, FExtensionData, 0, Size);
		}
		public override bool SaveToBuffer(ref byte[] Buffer, int Index, ref int Size)
		{
            bool Result;
            int NeededSize = FExtensionData != null ? FExtensionData.Length : 0;
            // For example, with 10 data bytes and Size 4, it returns false and sets Size to 10, so
            // the caller can grow its buffer and call again.
            if (Size < NeededSize)
			{
				Result = false;
				Size = NeededSize;
				return Result;
			}
			Size = NeededSize;
            Result = true;
            SBUtils.Unit.SBMove(FExtensionData, 0, Buffer, Index, NeededSize);

			return Result;
		}
		public byte[] ExtensionData
		{
			get
			{
				byte[] result;
				result = FExtensionData;
				return result;
			}
			// The setter keeps the caller's array reference. Null is allowed, since the size code
			// treats it as empty.
			set
			{
				FExtensionData = value;
			}
		}
	}

}
