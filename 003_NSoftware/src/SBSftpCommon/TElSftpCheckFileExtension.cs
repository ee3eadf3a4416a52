/*
 * Carries the parameters of a check-file extended request and converts them to and from the raw
 * FExtType/FExtData pair kept by TSBSftpExtendedAttribute. SaveToBuffer picks the handle form or
 * the name form by whether Handle is non-empty, then writes the fields in a fixed order.
 * LoadFromBuffer reverses that order and chooses the form from FExtType. The file name goes
 * through SSHEncodeString/SSHDecodeString with the inherited UTF-8 and encoding settings, so both
 * calls need the same settings. MetaClass provides a singleton factory for creating instances by
 * type.
 */
using System;
using SBUtils;
using SBSftpCommon;

namespace SBSftpCommon
{
	public class TElSftpCheckFileExtension : TSBSftpExtendedAttribute
	{
		internal string FName;
		internal byte[] FHandle;
		internal string FHashAlgorithms;
		internal long FStartOffset;
		internal long FLength;
		internal uint FBlockSize;
		
		
		public TElSftpCheckFileExtension() : base()
		{
			// Default list used when the caller sets none; it is written as a plain byte string,
			// not through the SSH name encoding.
			FHashAlgorithms = "md5,sha1,sha224,sha256,sha384,sha512,crc32";
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FName);
			SBUtils.__Global.ReleaseArray(ref FHandle);
			SBUtils.__Global.ReleaseString(ref FHashAlgorithms);
			base.Destroy();
		}
		
		public override void Assign(TSBSftpExtendedAttribute Source)
		{
			base.Assign(Source);
			// If Source is a different type, base.Assign has already copied the shared fields by
			// the time this error is raised.
			if (!(Source is TElSftpCheckFileExtension))
				throw new EElSFTPError("Invalid parameter");
			FName = (Source as TElSftpCheckFileExtension).FName;
			// The handle is cloned so the two objects do not share one array; strings are
			// immutable and can be shared.
			FHandle = SBUtils.__Global.CloneArray((Source as TElSftpCheckFileExtension).FHandle);
			FHashAlgorithms = (Source as TElSftpCheckFileExtension).FHashAlgorithms;
			FStartOffset = (Source as TElSftpCheckFileExtension).FStartOffset;
			FLength = (Source as TElSftpCheckFileExtension).FLength;
			FBlockSize = (Source as TElSftpCheckFileExtension).FBlockSize;
		}
		
		public override bool LoadFromBuffer()
		{
			bool IsHandle;
			int Index, Len, Len1;
			byte[] Tmp;
			bool result = false;
			if (SBUtils.__Global.CompareContent(FExtType, __Global.SSH_EXT_CHECK_FILE_HANDLE))
				IsHandle = true;
			else
			{
				if (SBUtils.__Global.CompareContent(FExtType, __Global.SSH_EXT_CHECK_FILE_NAME))
					IsHandle = false;
				else
					return result;
			}

			Index = 0;
			Len = (FExtData != null) ? FExtData.Length : 0 ;
			// 28 bytes is the smallest possible body: the 4-byte length of an empty handle or
			// name, the 4-byte length of an empty hash list, two 8-byte values and a 4-byte block
			// size (4+4+8+8+4).
			if (Len < 28)
				return result;

			try
			{
				if (IsHandle)
				{
					FHandle = SBSSHUtils.__Global.ReadBuffer(FExtData, Index, Len);
					FName = "";
				}
				else
				{
					Tmp = SBSSHUtils.__Global.ReadBuffer(FExtData, Index, Len);
					FName = SBSSHCommon.__Global.SSHDecodeString(Tmp,FUseUTF8, FCustomEncoding, FRemoteEncodingToLocal);
					SBUtils.__Global.ReleaseArray(ref Tmp);
					FHandle = SBUtils.__Global.EmptyArray();
				}
				// Steps past the first field by its stored length plus the 4-byte prefix; a
				// 16-byte handle moves Index from 0 to 20.
				Len1 = (int)(SBSSHUtils.__Global.ReadLength(FExtData, Index, Len) + 4);
				Index = Index + Len1;
				FHashAlgorithms = SBSSHUtils.__Global.ReadString(FExtData, Index, Len);
				Len1 = (int)(SBSSHUtils.__Global.ReadLength(FExtData, Index, Len) + 4);
				Index = Index + Len1;
				FStartOffset = SBSSHUtils.__Global.ReadUINT64(FExtData, Index, Len);
				Index = Index + 8;
				FLength = SBSSHUtils.__Global.ReadUINT64(FExtData, Index, Len);
				Index = Index + 8;
				FBlockSize = SBSSHUtils.__Global.ReadLength(FExtData, Index, Len);
				result = true;
			}
			catch (Exception E)
			{
				// DefaultExceptionHandler decides whether to rethrow. If it does not, false is
				// returned, and any fields read before the failure keep their new values.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					throw;
			}
			
			return result;
		}
		
		public override void SaveToBuffer()
		{
			byte[] Tmp1;
			byte[][] TempBuffers;
			// A non-empty handle takes precedence: Name is then ignored and the handle form is
			// written.
			if (((FHandle != null) ? FHandle.Length : 0) > 0)
			{
				FExtType = __Global.SSH_EXT_CHECK_FILE_HANDLE;
				FExtData = SBSSHUtils.__Global.WriteString(FHandle, false);
			}
			else
			{
				FExtType = __Global.SSH_EXT_CHECK_FILE_NAME;
				Tmp1 = SBSSHCommon.__Global.SSHEncodeString(FName, FUseUTF8, FCustomEncoding, FRemoteEncodingFromLocal);
				FExtData = SBSSHUtils.__Global.WriteString(Tmp1, false);
				SBUtils.__Global.ReleaseArray(ref Tmp1);
			}
			TempBuffers = new byte[5][];
			// FExtData holds only the first field at this point; it is replaced by the full
			// concatenation below.
			TempBuffers[0] = FExtData;
			Tmp1 = SBUtils.__Global.BytesOfString(FHashAlgorithms);
			TempBuffers[1] = SBSSHUtils.__Global.WriteString(Tmp1, false);
			SBUtils.__Global.ReleaseArray(ref Tmp1);
			TempBuffers[2] = SBUtils.__Global.GetBytes64(FStartOffset);
			TempBuffers[3] = SBUtils.__Global.GetBytes64(FLength);
			TempBuffers[4] = SBUtils.__Global.GetBytes32(FBlockSize);
			FExtData = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { TempBuffers[0], 
				TempBuffers[1], TempBuffers[2], TempBuffers[3], TempBuffers[4] });
			int i__1, stop__2;
			stop__2 = 4;
			i__1 = 0;
			// Releases all five intermediate buffers, indexes 0 through 4, after they have been
			// joined.
			if (i__1 <= stop__2)
			{
				stop__2++;
				do {
					SBUtils.__Global.ReleaseArray(ref TempBuffers[i__1]);
					i__1++;
				} while (i__1 != stop__2);
			}
		}
		
		public string Name
		{
			get { return FName; }
			set { FName = value; }
		}
		
		public byte[] Handle
		{
			get { return FHandle; }
			set { FHandle = value; }
		}
		
		public string HashAlgorithms
		{
			get { return FHashAlgorithms; }
			set { FHashAlgorithms = value; }
		}
		
		public long StartOffset
		{
			get { return FStartOffset; }
			set { FStartOffset = value; }
		}
		
		public long DataLength
		{
			get { return FLength; }
			set { FLength = value; }
		}
		
		public uint BlockSize
		{
			get { return FBlockSize; }
			set { FBlockSize = value; }
		}
		
		public virtual TElSftpCheckFileExtension.MetaClass GetMetaClass()
		{
			return TElSftpCheckFileExtension.MetaClass.Instance;
		}

		public class MetaClass
		{
			public static readonly MetaClass Instance;

			protected MetaClass()
			{
			}
			
			static MetaClass()
			{
				Instance = new MetaClass();
			}

			public virtual System.Type ActualType()
			{
				return typeof(TElSftpCheckFileExtension);
			}

			public virtual object @new()
			{
				return new TElSftpCheckFileExtension();
			}
		}
	}
}
