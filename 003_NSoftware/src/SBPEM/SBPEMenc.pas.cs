/*
 * Wraps PEM encoding and decoding in a component, and adds a PEM-specific exception type. The
 * component keeps header, passphrase, algorithm code and cipher mode as settings. PEMEncode and
 * PEMDecode each call the SBPEM routine twice: first with Size 0, then again after resizing the
 * output to whatever Size the first call left. Afterwards they trim the output or empty it. Decode
 * writes back into FHeader, so Header reflects the last decoded block.
 */
using System;
using SBUtils;


namespace SBPEM
{
	/// <summary>
	/// Exception type for PEM failures; every constructor passes its arguments unchanged to the
	/// matching base constructor.
	/// </summary>
	public class EElPEMError : SBBaseClasses.ESecureBlackboxError
	{
		public EElPEMError(string AMessage) : base(AMessage) { }
		public EElPEMError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
		public EElPEMError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) { }
		public EElPEMError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) { }
		public EElPEMError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) { }
		public EElPEMError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }
		public EElPEMError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }
		public EElPEMError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElPEMError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElPEMError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElPEMError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElPEMError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
		public EElPEMError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
		public EElPEMError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) { }
		public EElPEMError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
		public EElPEMError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
		public EElPEMError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
		public EElPEMError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
		public EElPEMError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
	}

	/// <summary>
	/// Empty subclass that exposes SBPEM.__Global's members under the name Unit.
	/// </summary>
	public class Unit : SBPEM.__Global
	{
	}

	public class TElPEMProcessor : SBBaseClasses.TSBComponentBase
	{
		/// <summary>
		/// Header text read by PEMEncode and overwritten by PEMDecode, which passes it by ref to
		/// Decode.
		/// </summary>
		protected string FHeader;
		protected string FPassphrase;
		/// <summary>
		/// Algorithm code used only when PEMEncode is asked to encrypt; PEMDecode never reads it.
		/// </summary>
		protected int FEncryptionAlgorithm;
		protected SBSymmetricCrypto.TSBSymmetricCryptoMode FEncryptionMode;
		public TElPEMProcessor(SBBaseClasses.TSBComponentBase AOwner) : base()
		{
			// Defaults are algorithm code 28675 and CBC mode; Header and Passphrase stay null
			// until set.
			FEncryptionAlgorithm = 28675;
			FEncryptionMode = SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC;
		}
		
		/// <summary>
		/// Returns the second EncodeEx result; on success OutBuffer ends with exactly Size bytes,
		/// on failure it is emptied.
		/// </summary>
		public bool PEMEncode(byte[] InBuffer, ref byte[] OutBuffer, bool Encrypt)
		{
			bool result;
			int Size;
			int Algorithm;
			bool R;
			// With Encrypt false the fixed code 28682 replaces the configured algorithm, while
			// mode and passphrase are still passed along.
			if (Encrypt)
			{
				Algorithm = FEncryptionAlgorithm;
			}
			else
				Algorithm = 28682;
			// The first call's return value is discarded; only the Size it leaves behind is used,
			// to allocate OutBuffer before the second call.
			Size = 0;
			SBPEM.__Global.EncodeEx(InBuffer, ref OutBuffer, ref Size, FHeader, Algorithm, FEncryptionMode, FPassphrase);
			SBUtils.__Global.SetLength(ref OutBuffer, Size);
			R = SBPEM.__Global.EncodeEx(InBuffer, ref OutBuffer, ref Size, FHeader, Algorithm, FEncryptionMode, FPassphrase);
			if (R)
			{
				// If the second call reports Size 118 into a 120-byte buffer, the buffer is cut to
				// 118.
				if (((OutBuffer == null) ? 0 : OutBuffer.Length) != Size)
					SBUtils.__Global.SetLength(ref OutBuffer, Size);
			}
			else
				SBUtils.__Global.SetLength(ref OutBuffer, 0);
			result = R;
			return result;
		}
		
		/// <summary>
		/// Only a first Decode returning 7427 followed by a second returning 0 keeps decoded
		/// output. Every other path empties OutBuffer and returns the last code, so a 0 from the
		/// first call also comes back with an empty buffer.
		/// </summary>
		public int PEMDecode(byte[] InBuffer, ref byte[] OutBuffer)
		{
			int result;
			int Size;
			int R;
			Size = 0;
			R = SBPEM.__Global.Decode(InBuffer, ref OutBuffer, FPassphrase, ref Size, ref FHeader);
			// 7427 is the only first-call result that leads to a retry with OutBuffer resized to
			// the reported Size.
			if (R == (int)(7427))
			{
				SBUtils.__Global.SetLength(ref OutBuffer, Size);
				R = SBPEM.__Global.Decode(InBuffer, ref OutBuffer, FPassphrase, ref Size, ref FHeader);
				if (R == (int)(0))
				{
					if (((OutBuffer == null) ? 0 : OutBuffer.Length) != Size)
						SBUtils.__Global.SetLength(ref OutBuffer, Size);
				}
				else
					SBUtils.__Global.SetLength(ref OutBuffer, 0);
			}
			else
				SBUtils.__Global.SetLength(ref OutBuffer, 0);
			result = R;
			return result;
		}

		/// <summary>
		/// Set before PEMEncode; PEMDecode replaces it with whatever Decode writes back.
		/// </summary>
		public string Header
		{
			get { return FHeader; }
			set
			{
				FHeader = value;
			}
		}

		/// <summary>
		/// Passed to both EncodeEx and Decode, including when PEMEncode runs with Encrypt false.
		/// </summary>
		public string Passphrase
		{
			get { return FPassphrase; }
			set
			{
				FPassphrase = value;
			}
		}

		public int EncryptionAlgorithm
		{
			get { return FEncryptionAlgorithm; }
			set
			{
				FEncryptionAlgorithm = value;
			}
		}

		public SBSymmetricCrypto.TSBSymmetricCryptoMode EncryptionMode
		{
			get { return FEncryptionMode; }
			set
			{
				FEncryptionMode = value;
			}
		}
	}
}
