using System;
using System.Runtime.InteropServices;

namespace SBWinCrypt
{
	/// <summary>
	/// CRYPTUI_SELECTCERTIFICATE_STRUCTW of cryptui.h, the argument of CryptUIDlgSelectCertificateW
	/// (the Windows certificate selection dialog); wide-string fields, pointers as IntPtr.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct CRYPTUI_SELECTCERTIFICATE_STRUCT
	{
		public uint dwSize;
		public IntPtr hwndParent;
		public uint dwFlags;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string szTitle;
		public uint dwDontUseColumn;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string szDisplayString;
		public IntPtr pFilterCallback;
		public IntPtr pDisplayCallback;
		public IntPtr pvCallbackData;
		public uint cDisplayStores;
		public IntPtr rghDisplayStores;
		public uint cStores;
		public IntPtr rghStores;
		public uint cPropSheetPages;
		public IntPtr rgPropSheetPages;
		public IntPtr hSelectedCertStore;
	}
}

namespace SBWinCertStorage
{
	public partial class TElWinCertStorage
	{
		/// <summary>A string as a Windows wide string: UTF-16 little-endian bytes, without the terminator.</summary>
		protected internal static byte[] StrToWideStr(string S)
		{
			return System.Text.Encoding.Unicode.GetBytes(S ?? string.Empty);
		}

		/// <summary>
		/// A DER private key as a PRIVATEKEYBLOB for CryptImportKey: the blob type (RSA or DSS) follows
		/// the certificate's public-key algorithm. False, with Size set to the length needed, when
		/// Buffer is too small; false with Size 0 for other algorithms or a key that does not parse.
		/// </summary>
		protected internal static bool WriteMSKeyBlobEx(byte[] Key, ref byte[] Buffer, ref int Size, SBAlgorithmIdentifier.TElAlgorithmIdentifier Alg)
		{
			int BlobType;
			if (Alg is SBAlgorithmIdentifier.TElRSAAlgorithmIdentifier)
				BlobType = SBMSKeyBlob.__Global.SB_KEY_BLOB_RSA;
			else if (Alg is SBAlgorithmIdentifier.TElDSAAlgorithmIdentifier)
				BlobType = SBMSKeyBlob.__Global.SB_KEY_BLOB_DSS;
			else
			{
				Size = 0;
				return false;
			}
			return SBMSKeyBlob.__Global.WriteMSKeyBlob(Key, ref Buffer, ref Size, BlobType);
		}
	}
}
