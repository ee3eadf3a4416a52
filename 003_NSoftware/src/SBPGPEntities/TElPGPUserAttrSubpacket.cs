/*
 * Models OpenPGP user attribute subpackets: a base class with a settable type byte and an image
 * subclass that keeps header and image bytes. SaveToBuffer follows the same two-call sizing as the
 * signature subpackets: a null or too-small buffer only sets Size, and a second call writes the
 * body. Assign copies the base fields and then the image fields. Compare reports whether two image
 * subpackets carry the same format, image data and header bytes.
 */
using System;
using System.Security;

using SBUtils;
using SBConstants;
using SBTypes;
using SBPGPCommon;
using System.Security.Cryptography.X509Certificates;
using SBPGPKeys;
using SBPGPEncoding;

namespace SBPGPEntities
{
	// Base UserAttr subpacket
	public class TElPGPUserAttrSubpacket : SBBaseClasses.TSBDisposableBase
	{
		
		protected internal byte FSubpacketType;
		protected internal byte FLengthType;
		
		protected internal virtual void LoadFromBuffer( byte[] Buffer, int Size)
		{
		}

		protected internal virtual void SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			Size = 0;
		}
		
		public TElPGPUserAttrSubpacket ()
		{
			FSubpacketType = 0;
			FLengthType = 0;
		}
		
		public override void Destroy()
		{
			base.Destroy();
		}
		
		public virtual void Assign(object Source)
		{
			if ( !(Source is TElPGPUserAttrSubpacket) )
				throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");

			FSubpacketType = (byte)((Source as TElPGPUserAttrSubpacket).FSubpacketType);
			FLengthType = (byte)((Source as TElPGPUserAttrSubpacket).FLengthType);
		}
		
		public virtual void AssignTo(object Dest)
		{
			if ( !(Dest is TElPGPUserAttrSubpacket) )
				throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");

			(Dest as TElPGPUserAttrSubpacket).Assign(this);
		}

		/// <summary>
		/// The base never reports a match; only an override can return true.
		/// </summary>
		public virtual bool Compare(TElPGPUserAttrSubpacket Source)
		{
			bool result = false;

			return result;
		}
		
		public byte SubpacketType
		{
			get
			{
				return FSubpacketType;
			}
			set
			{
				FSubpacketType = value;
			}
		}
	}

	public class TElPGPUserAttrImageSubpacket : TElPGPUserAttrSubpacket
	{
		
		protected internal byte FHeaderVersion;
		protected internal byte[] FHeaderBytes;
		protected internal byte FImageFormat;
		protected internal byte[] FImageData;
		
		/// <summary>
		/// Writes only when HeaderVersion is 1; otherwise Size is left as passed. Bytes 0-1 hold
		/// the header length 16, low byte first. Byte 2 is version 1, byte 3 the format and bytes
		/// 4-15 the header bytes, followed by the image data. A 100-byte image gives Size 116.
		/// </summary>
		protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			if ( FHeaderVersion == 1 )
			{
				if ( Buffer != null && Size >= 16 + ( FImageData != null ? FImageData.Length : 0 ) )
				{
					Buffer[0] = 0x10;
					Buffer[1] = 0;
					Buffer[2] = 1;
					Buffer[3] = FImageFormat;

					// A non-empty FHeaderBytes has exactly 12 bytes copied from it, so it needs at
					// least 12. An empty or null one leaves bytes 4 to 15 zero.
					if ((FHeaderBytes != null ? FHeaderBytes.Length : 0) > 0)
						SBUtils.__Global.SBMove(FHeaderBytes, 0, Buffer, 4, 12);
					else
					{
						int i;

						for (i = 4; i <= 15; i++)
							Buffer[i] = 0;
					}

					SBUtils.__Global.SBMove(FImageData, 0, Buffer, 16, FImageData != null ? FImageData.Length : 0);

					Size = 16 + ( FImageData != null ? FImageData.Length : 0 );
				}
				else
					Size = 16 + ( FImageData != null ? FImageData.Length : 0 );
			}
			
			
		}

		protected internal void SetImageData(byte[] Data)
		{
			FImageData = (byte[])(SBUtils.__Global.CloneArray(Data));
		}
		
		public TElPGPUserAttrImageSubpacket()
		{
			// Type 1 is the image attribute, and the image data starts as an empty array rather
			// than null.
			FSubpacketType = 1;
			SBUtils.__Global.SetLength(ref FImageData, 0);
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FHeaderBytes);
			SBUtils.__Global.ReleaseArray(ref FImageData);
			base.Destroy();
		}
		
		public override void Assign(object Source)
		{
			base.Assign(Source);

			if ( !(Source is TElPGPUserAttrImageSubpacket) )
				throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");

			FHeaderVersion = (byte)((Source as TElPGPUserAttrImageSubpacket).FHeaderVersion);
			FImageFormat = (byte)((Source as TElPGPUserAttrImageSubpacket).FImageFormat);
			FImageData = (byte[])(SBUtils.__Global.CloneArray((Source as TElPGPUserAttrImageSubpacket).FImageData));
			FHeaderBytes = (byte[])(SBUtils.__Global.CloneArray((Source as TElPGPUserAttrImageSubpacket).FHeaderBytes));
		}
		
		public override void AssignTo(object Dest)
		{
			if ( !(Dest is TElPGPUserAttrImageSubpacket) )
				throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");

			(Dest as TElPGPUserAttrImageSubpacket).Assign(this);
		}

		/// <summary>
		/// HeaderVersion is not compared. A null array and an empty one count as equal, since both
		/// give length 0, and a Source of another class returns false.
		/// </summary>
		public override bool Compare(TElPGPUserAttrSubpacket Source)
		{
			int len;
			bool result = false;
			TElPGPUserAttrImageSubpacket Self = this; 
			if (!(Source is TElPGPUserAttrImageSubpacket))
				return result;

			if (Self.ImageFormat != (Source as TElPGPUserAttrImageSubpacket).ImageFormat)
				return result;

			len = FImageData != null ? FImageData.Length : 0;
			if (len !=
				((Source as TElPGPUserAttrImageSubpacket).FImageData != null ? (Source as TElPGPUserAttrImageSubpacket).FImageData.Length : 0))
				return result;

			if (len > 0 && !SBUtils.__Global.CompareMem(FImageData, 0,
				(Source as TElPGPUserAttrImageSubpacket).FImageData, 0, len))
				return result;

			len = FHeaderBytes != null ? FHeaderBytes.Length : 0;
			if (len !=
				((Source as TElPGPUserAttrImageSubpacket).FHeaderBytes != null ? (Source as TElPGPUserAttrImageSubpacket).FHeaderBytes.Length : 0))
				return result;

			if (len > 0 && !SBUtils.__Global.CompareMem(FHeaderBytes, 0,
				(Source as TElPGPUserAttrImageSubpacket).FHeaderBytes, 0, len))
				return result;

			result = true;

			return result;
		}
		
		public byte HeaderVersion
		{
			get
			{
				return FHeaderVersion;
			}
			set
			{
				FHeaderVersion = value;
			}
		}
		
		public byte ImageFormat
		{
			get
			{
				return FImageFormat;
			}
			set
			{
				FImageFormat = value;
			}
		}
		
		public byte[] ImageData
		{
			get
			{
				return FImageData;
			}
			set
			{
				// Goes through SetImageData, which stores CloneArray of the value rather than the
				// value itself.
				TElPGPUserAttrImageSubpacket Self = this; 
				Self.SetImageData(value);
			}
		}
	}
}
