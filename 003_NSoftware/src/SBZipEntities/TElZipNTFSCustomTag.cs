/*
 * Holds an NTFS extra-block tag with any type number and an unparsed byte body. Loading copies
 * Size bytes from the buffer into a fresh array. Saving copies them out only if the caller's Size
 * leaves room. Otherwise it returns false with Size set to the length required.
 */
namespace SBZipEntities
{
	using System;

    using SBZIPExtraDataRoutines;
    using SBZipUtils;

	/// <summary>
	/// TElZipNTFSTag descendant class representing an arbitrary ZalreNo NTFS extra block tag.
	/// </summary>
	public class TElZipNTFSCustomTag : TElZipNTFSTag
	{
		protected byte[] FTagData;
		/// <summary>
		/// A null body counts as zero bytes.
		/// </summary>
		protected override int GetBodySize()
		{
			int Result;
			Result = FTagData != null ? FTagData.Length : 0;
			return Result;
		}
		/// <summary>
		/// Any tag type value is stored as given.
		/// </summary>
		protected override void SetTagType(uint Value)
		{
			FTagType = Value;
		}
		public TElZipNTFSCustomTag() : base()
		{
			FTagType = 0;
			SBUtils.Unit.SetLength( ref FTagData, 0 );
		}
		public override void Destroy()
		{
			SBUtils.Unit.ReleaseArray( ref FTagData );
			base.Destroy();
		}
		public override void Assign(TElZipNTFSTag Source)
		{
			base.Assign( Source );
			if (!(Source is TElZipNTFSCustomTag))
				throw new EElZipError( "Invalid type cast" );
			FTagType = ((TElZipNTFSCustomTag)(Source)).TagType;
			// The body is cloned, so the two tags do not share their data.
			FTagData = SBUtils.Unit.CloneArray( ((TElZipNTFSCustomTag)(Source)).TagData );
		}
		public override void LoadFromBuffer(byte[] Buffer, int Index, int Size)
		{
			SBUtils.Unit.SetLength( ref FTagData, Size );
            SBUtils.Unit.SBMove(Buffer, Index, FTagData, 0, Size);
		}
		public override bool SaveToBuffer(ref byte[] Buffer, int Index, ref int Size)
		{
			bool Result;
            int NeededSize = FTagData != null ? FTagData.Length : 0;
            // For example, a 6-byte body with Size 0 returns false and sets Size to 6. With Size 8
            // it copies 6 bytes and sets Size to 6.
            if (Size < NeededSize)
			{
				Result = false;
				Size = NeededSize;
				return Result;
			}
			Size = NeededSize;
			Result = true;
            SBUtils.Unit.SBMove(FTagData, 0, Buffer, Index, NeededSize);
			return Result;
		}
		public byte[] TagData
		{
			get
			{
				byte[] result;
				result = FTagData;
				return result;
			}
			set
			{
				// The setter stores the reference as given, without copying it.
				FTagData = value;
			}
		}
	}

}
