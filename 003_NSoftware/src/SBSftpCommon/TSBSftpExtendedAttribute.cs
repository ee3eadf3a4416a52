/*
 * Base class for one SFTP extension entry, made of a type name and a data blob. Subclasses
 * override LoadFromBuffer to parse FExtData and SaveToBuffer to fill both fields. Write calls
 * SaveToBuffer, then encodes the type and the data as two consecutive SSH strings. The class also
 * holds text settings, namely UTF-8 use, a custom Encoding, and a remote charset with converters
 * to and from "unicode". Assign carries these settings over along with the bytes.
 */
using System;
using System.Text;
using SBUtils;
using SBSFTPCommon;
using SBSSHCommon;
using SBConstants;
using SBChSConv;
using SBBaseClasses;
using static SBUtils.__Global;

namespace SBSftpCommon
{
	public class TSBSftpExtendedAttribute : TSBDisposableBase
	{
		internal byte[] FExtType;
		internal byte[] FExtData;
		internal bool FUseUTF8;
		internal Encoding FCustomEncoding;
		internal string FRemoteCharset;
		internal TPlConverter FRemoteEncodingToLocal;
		internal TPlConverter FRemoteEncodingFromLocal;
		/// <summary>
		/// A null or empty value frees both converters and clears the charset. Otherwise the pair
		/// is created on first use, one from the remote charset to "unicode" and one back, and both
		/// are pointed at the new name.
		/// </summary>
		internal void SetRemoteCharset(string Value)
		{
			if (string.IsNullOrEmpty(Value))
			{
				if (FRemoteEncodingToLocal != null)
				{
					object Obj = FRemoteEncodingToLocal;
					FreeAndNil(ref Obj);
					FRemoteEncodingToLocal = (TPlConverter)Obj;
					Obj = FRemoteEncodingFromLocal;
					FreeAndNil(ref Obj);
					FRemoteEncodingFromLocal = (TPlConverter)Obj;
				}
				FRemoteCharset = "";
				return;
			};
			if (FRemoteEncodingToLocal == null)
			{
				FRemoteEncodingToLocal = new TPlConverter();
				FRemoteEncodingFromLocal = new TPlConverter();

				FRemoteEncodingToLocal.DstCharsetName = "unicode";
				FRemoteEncodingFromLocal.SrcCharsetName = "unicode";
			};
			FRemoteCharset = Value;
			FRemoteEncodingToLocal.SrcCharsetName = Value;
			FRemoteEncodingFromLocal.DstCharsetName = Value;
		}
		public TSBSftpExtendedAttribute() : base()
		{
			FUseUTF8 = true;
			FCustomEncoding = null;
			FRemoteCharset = "";
			FRemoteEncodingToLocal = null;
			FRemoteEncodingFromLocal = null;
		}
		public override void Destroy()
		{
			if (FRemoteEncodingToLocal != null)
            {
                object Obj = FRemoteEncodingToLocal;
                FreeAndNil(ref Obj);
                FRemoteEncodingToLocal = (TPlConverter)Obj;
                Obj = FRemoteEncodingFromLocal;
                FreeAndNil(ref Obj);
                FRemoteEncodingFromLocal = (TPlConverter)Obj;
			}
			ReleaseArray(ref FExtData);
			ReleaseString(ref FRemoteCharset);
            base.Destroy();
		}
		/// <summary>
		/// Takes the type and data through CloneArray and shares the Encoding reference. It goes
		/// through the RemoteCharset setter, so this object builds its own converter pair.
		/// </summary>
		public virtual void Assign(TSBSftpExtendedAttribute Source)
		{
			if (!(Source is TSBSftpExtendedAttribute))					
				throw new EElSFTPError("Invalid parameter");
			FExtType = CloneArray(Source.FExtType);
			FExtData = CloneArray(Source.FExtData);
			FUseUTF8 = Source.FUseUTF8;
			FCustomEncoding = Source.FCustomEncoding;
			this.RemoteCharset = Source.RemoteCharset;
		}
		/// <summary>
		/// Delegates to Dest.Assign, so the destination's override decides what is taken over and
		/// whether the types must match.
		/// </summary>
		public virtual void AssignTo(TSBSftpExtendedAttribute Dest)
		{
			if (!(Dest is TSBSftpExtendedAttribute))					
				throw new EElSFTPError("Invalid parameter");
			Dest.Assign(this);
		}
		/// <summary>
		/// The base type recognises nothing and always reports failure.
		/// </summary>
		public virtual bool LoadFromBuffer()
		{
			bool Result;
			Result = false;
			return Result;
		}
		/// <summary>
		/// This base version empties both fields, so Write on a plain attribute encodes an empty
		/// type and empty data.
		/// </summary>
		public virtual void SaveToBuffer()
		{
			SetLength(ref FExtType, 0);
			SetLength(ref FExtData, 0);
		}
		/// <summary>
		/// Returns the encoded type string followed by the encoded data string. If an exception is
		/// raised and DefaultExceptionHandler returns false, the exception is swallowed and an
		/// empty array is returned. Otherwise it is rethrown.
		/// </summary>
		public byte[] Write()
		{
			byte[] Dest;
			byte[] Rslt = new byte[1];
			try
			{
				this.SaveToBuffer();
				byte[] RName = SBSSHUtils.__Global.WriteString(FExtType, false);
				byte[] EData = SBSSHUtils.__Global.WriteString(FExtData, false);
				Dest = SBUtils.__Global.SBConcatArrays(RName, EData);
				ReleaseArray(ref RName);
				ReleaseArray(ref EData);
				return Dest;
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					throw;
				SetLength(ref Rslt, 0);
			}
			return Rslt;
		}
		public byte[] ExtType
		{
			get { return FExtType; }
			set { FExtType = value; }
		}
		public byte[] ExtData
		{
			get { return FExtData; }
			set { FExtData = value; }
		}
		public bool UseUTF8
		{
			get { return FUseUTF8; }
			set { FUseUTF8 = value; }
		}
		public Encoding CustomEncoding
		{
			get { return FCustomEncoding; }
			set { FCustomEncoding = value; }
		}		
		public string RemoteCharset
		{
			get { return FRemoteCharset; }
			set { this.SetRemoteCharset(value); }
		}
	}
}
