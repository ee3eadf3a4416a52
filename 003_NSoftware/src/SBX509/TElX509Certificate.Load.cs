using System;
using System.IO;
using SBBaseClasses;
using static SBX509.__Global;

namespace SBX509
{
	/// <summary>
	/// The buffer loaders, key loaders, copy and comparison members the other parts of the
	/// certificate class call.
	/// </summary>
	public partial class TElX509Certificate
	{
		public void LoadFromBuffer(byte[] Buffer)
		{
			LoadFromBuffer(Buffer, 0, Buffer == null ? 0 : Buffer.Length);
		}

		/// <summary>
		/// Parses a DER certificate. Bytes after the certificate are dropped; data that is not a
		/// certificate raises EElCertificateError and leaves CertificateSize 0.
		/// </summary>
		public void LoadFromBuffer(byte[] Buffer, int StartIndex, int Count)
		{
			ClearData();
			FCertificateExtensions.ClearExtensions();
			if (Buffer == null || Count <= 0 || StartIndex < 0 || StartIndex + Count > Buffer.Length)
				RaiseInvalidCertificateException(SB_X509_ERROR_NO_CERTIFICATE);
			FPData = SBUtils.__Global.CloneArray(Buffer, StartIndex, Count);
			FAllSize = Count;
			try
			{
				ReadCertificate();
			}
			catch
			{
				FAllSize = 0;
				throw;
			}
		}

		public void LoadKeyFromBuffer(byte[] Buffer)
		{
			LoadKeyFromBuffer(Buffer, 0, Buffer == null ? 0 : Buffer.Length);
		}

		/// <summary>
		/// Loads the private key in the raw form of the certificate's key algorithm (for RSA a
		/// PKCS#1 RSAPrivateKey) into the key material made from the certificate's public key.
		/// </summary>
		public void LoadKeyFromBuffer(byte[] Buffer, int StartIndex, int Count)
		{
			if (FKeyMaterial == null)
				throw new EElX509Error(SB_X509_ERROR_NO_CERTIFICATE, SNoCertificateFound);
			FKeyMaterial.StoreFormat = SBPublicKeyCrypto.TSBKeyStoreFormat.ksfRaw;
			FKeyMaterial.LoadSecret(Buffer, StartIndex, Count);
		}

		public int LoadFromBufferPEM(byte[] Buffer, string PassPhrase)
		{
			return LoadFromBufferPEM(Buffer, 0, Buffer == null ? 0 : Buffer.Length, PassPhrase);
		}

		/// <summary>
		/// Reads every PEM block of the buffer: a CERTIFICATE block loads the certificate, a
		/// private key block (raw, PKCS#8 or encrypted PKCS#8) loads its key afterwards. Returns 0,
		/// or the PEM or key error code of the first block that fails.
		/// </summary>
		public int LoadFromBufferPEM(byte[] Buffer, int StartIndex, int Count, string PassPhrase)
		{
			return LoadPEMBlocks(Buffer, StartIndex, Count, PassPhrase, true);
		}

		public int LoadKeyFromBufferPEM(byte[] Buffer, string PassPhrase)
		{
			return LoadKeyFromBufferPEM(Buffer, 0, Buffer == null ? 0 : Buffer.Length, PassPhrase);
		}

		/// <summary>
		/// As LoadFromBufferPEM, but only private key blocks are taken.
		/// </summary>
		public int LoadKeyFromBufferPEM(byte[] Buffer, int StartIndex, int Count, string PassPhrase)
		{
			return LoadPEMBlocks(Buffer, StartIndex, Count, PassPhrase, false);
		}

		private int LoadPEMBlocks(byte[] Buffer, int StartIndex, int Count, string PassPhrase, bool LoadCertificate)
		{
			byte[] Data = SBUtils.__Global.CloneArray(Buffer, StartIndex, Count);
			byte[] Begin = SBUtils.__Global.BytesOfString("-----BEGIN ");
			byte[] End = SBUtils.__Global.BytesOfString("-----END ");
			byte[] PendingKey = null;
			string PendingKeyHeader = null;
			bool Found = false;
			int Pos = 0;
			while (true)
			{
				int BlockStart = IndexOf(Data, Begin, Pos);
				if (BlockStart < 0)
					break;
				int EndStart = IndexOf(Data, End, BlockStart);
				if (EndStart < 0)
					break;
				int EndLine = IndexOf(Data, SBUtils.__Global.BytesOfString("-----"), EndStart + End.Length);
				if (EndLine < 0)
					break;
				Pos = EndLine + 5;
				byte[] Block = SBUtils.__Global.CloneArray(Data, BlockStart, Pos - BlockStart);
				byte[] Decoded = new byte[Block.Length];
				int Size = Decoded.Length;
				string Header = "";
				int R = SBPEM.__Global.Decode(Block, ref Decoded, PassPhrase, ref Size, ref Header);
				if (R != 0)
					return R;
				SBUtils.__Global.SetLength(ref Decoded, Size);
				Header = (Header ?? "").Trim();
				if (Header.EndsWith("CERTIFICATE") && !Header.Contains("REQUEST") && LoadCertificate)
				{
					if (!Found)
					{
						LoadFromBuffer(Decoded);
						Found = true;
					}
				}
				else if (Header.EndsWith("PRIVATE KEY") && PendingKey == null)
				{
					PendingKey = Decoded;
					PendingKeyHeader = Header;
				}
			}
			if (LoadCertificate && !Found)
				return SB_X509_ERROR_NO_CERTIFICATE;
			if (PendingKey != null)
			{
				try
				{
					if (PendingKeyHeader == "PRIVATE KEY" || PendingKeyHeader == "ENCRYPTED PRIVATE KEY")
						return LoadKeyFromBufferPKCS8(PendingKey, 0, PendingKey.Length, PassPhrase);
					LoadKeyFromBuffer(PendingKey);
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						throw;
					return SB_X509_ERROR_INVALID_PRIVATE_KEY;
				}
			}
			else if (!LoadCertificate)
				return SB_X509_ERROR_NO_PRIVATE_KEY;
			return 0;
		}

		private static int IndexOf(byte[] Data, byte[] Pattern, int From)
		{
			for (int i = Math.Max(From, 0); Data != null && i + Pattern.Length <= Data.Length; i++)
			{
				int j = 0;
				while (j < Pattern.Length && Data[i + j] == Pattern[j])
					j++;
				if (j == Pattern.Length)
					return i;
			}
			return -1;
		}

		public int LoadFromBufferPFX(byte[] Buffer, string Password)
		{
			return LoadFromBufferPFX(Buffer, 0, Buffer == null ? 0 : Buffer.Length, Password);
		}

		/// <summary>
		/// Loads the first certificate of a PKCS#12 message that has a private key (else the
		/// first one) with its key. Returns 0 or the PKCS#12 error code.
		/// </summary>
		public int LoadFromBufferPFX(byte[] Buffer, int StartIndex, int Count, string Password)
		{
			SBPKCS12.TElPKCS12Message Msg = new SBPKCS12.TElPKCS12Message();
			try
			{
				Msg.CryptoProviderManager = FCryptoProviderManager;
				Msg.Password = Password;
				int Result = Msg.LoadFromBuffer(SBUtils.__Global.CloneArray(Buffer, StartIndex, Count));
				if (Result != 0)
					return Result;
				if (Msg.Certificates.Count == 0)
					return SBPKCS12.__Global.SB_PKCS12_ERROR_NO_CERTIFICATES;
				TElX509Certificate Chosen = Msg.Certificates[0];
				for (int i = 0; i < Msg.Certificates.Count; i++)
					if (Msg.Certificates[i].PrivateKeyExists)
					{
						Chosen = Msg.Certificates[i];
						break;
					}
				Chosen.Clone(this, true);
				return 0;
			}
			finally
			{
				Msg.Free();
			}
		}

		/// <summary>
		/// Loads the first certificate of a PKCS#7 certificate bundle. Returns 0, or
		/// SB_X509_ERROR_NO_CERTIFICATE when the data holds none.
		/// </summary>
		public int LoadFromBufferSPC(byte[] Buffer, int StartIndex, int Count)
		{
			SBPKCS7.TElPKCS7Message Msg = new SBPKCS7.TElPKCS7Message();
			try
			{
				int R = Msg.LoadFromBuffer(SBUtils.__Global.CloneArray(Buffer, StartIndex, Count));
				if (R != 0)
					return R;
				if (Msg.ContentType != SBPKCS7.TSBPKCS7ContentType.ctSignedData || Msg.SignedData.Certificates.Count == 0)
					return SB_X509_ERROR_NO_CERTIFICATE;
				Msg.SignedData.Certificates[0].Clone(this, false);
				return 0;
			}
			finally
			{
				Msg.Free();
			}
		}

		/// <summary>
		/// Loads by the detected format: 1 DER, 2 PEM, 3 PKCS#12, 4 PKCS#7. Returns 0 or an error
		/// code (SB_X509_ERROR_UNRECOGNIZED_FORMAT when nothing matches).
		/// </summary>
		public int LoadFromBufferAuto(byte[] Buffer, int StartIndex, int Count, string Password)
		{
			int Format = MetaClass.Instance.DetectCertFileFormat(Buffer, StartIndex, Count);
			switch (Format)
			{
				case 1:
					try
					{
						LoadFromBuffer(Buffer, StartIndex, Count);
						return 0;
					}
					catch (Exception E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
							throw;
						return SB_X509_ERROR_INVALID_TBS_CERTIFICATE;
					}
				case 2:
					return LoadFromBufferPEM(Buffer, StartIndex, Count, Password);
				case 3:
					return LoadFromBufferPFX(Buffer, StartIndex, Count, Password);
				case 4:
					return LoadFromBufferSPC(Buffer, StartIndex, Count);
			}
			return SB_X509_ERROR_UNRECOGNIZED_FORMAT;
		}

		/// <summary>
		/// Copies this certificate into Dest, with the private key when CopyPrivateKey is set and
		/// a key exists.
		/// </summary>
		public void Clone(TElX509Certificate Dest, bool CopyPrivateKey)
		{
			Dest.LoadFromBuffer(FPData, 0, FAllSize);
			Dest.FStorageName = FStorageName;
			if (CopyPrivateKey && PrivateKeyExists)
				Dest.SetKeyMaterial((SBPublicKeyCrypto.TElPublicKeyMaterial)FKeyMaterial.Clone());
		}

		/// <summary>
		/// True when Other holds the same encoded certificate.
		/// </summary>
		public bool SameCertificate(TElX509Certificate Other)
		{
			if (Other == null)
				return false;
			if (ReferenceEquals(Other, this))
				return true;
			return FAllSize > 0 && FAllSize == Other.FAllSize &&
				SBUtils.__Global.CompareContent(SBUtils.__Global.CloneArray(FPData, 0, FAllSize), SBUtils.__Global.CloneArray(Other.FPData, 0, Other.FAllSize));
		}

		/// <summary>
		/// True when the raw private key in Buffer loads into this certificate's key algorithm and
		/// its public part equals the certificate's public key. The certificate's key is left as
		/// it was.
		/// </summary>
		public bool KeyCorresponds(byte[] Buffer)
		{
			if (FKeyMaterial == null || Buffer == null || Buffer.Length == 0)
				return false;
			SBPublicKeyCrypto.TElPublicKeyMaterial Probe = (SBPublicKeyCrypto.TElPublicKeyMaterial)FKeyMaterial.Clone();
			try
			{
				Probe.StoreFormat = SBPublicKeyCrypto.TSBKeyStoreFormat.ksfRaw;
				Probe.LoadSecret(Buffer, 0, Buffer.Length);
				return Probe.Equals(FKeyMaterial, true);
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
				return false;
			}
			finally
			{
				Probe.Free();
			}
		}

		protected internal static int DoDetectCertFileFormat(MetaClass Meta, string FileName)
		{
			return DetectCertFileFormat(Meta, FileName);
		}

		protected internal static int DoDetectCertFileFormat(MetaClass Meta, Stream Stream)
		{
			return DetectCertFileFormat(Meta, Stream);
		}

		protected internal static int DoDetectCertFileFormat(MetaClass Meta, byte[] Buffer, int Index, int Size)
		{
			return DetectCertFileFormat(Meta, Buffer, Index, Size);
		}

		protected internal static int DoDetectKeyFileFormat(MetaClass Meta, Stream Stream, string Password)
		{
			return DetectKeyFileFormat(Meta, Stream, Password);
		}

		protected internal static int DoDetectKeyFileFormat(MetaClass Meta, string FileName, string Password)
		{
			return DetectKeyFileFormat(Meta, FileName, Password);
		}

		protected internal static int DoDetectKeyFileFormat(MetaClass Meta, byte[] Buffer, int Index, int Size, string Password)
		{
			return DetectKeyFileFormat(Meta, Buffer, Index, Size, Password);
		}

		public int LoadFromBufferSPC(byte[] Buffer)
		{
			return LoadFromBufferSPC(Buffer, 0, Buffer == null ? 0 : Buffer.Length);
		}

		/// <summary>
		/// Stores the friendly name in the Windows certificate context (property 11). Without a
		/// certificate handle the name cannot be kept.
		/// </summary>
		protected internal void SetFriendlyName(string Value)
		{
			IntPtr Handle = GetCertHandle();
			if (Handle == IntPtr.Zero)
				throw new EElX509Error(SB_X509_ERROR_CANT_SET_FRIENDLY_NAME, "Cannot set friendly name");
			byte[] Data = System.Text.Encoding.Unicode.GetBytes((Value ?? "") + "\0");
			IntPtr DataPtr = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(Data.Length);
			IntPtr Blob = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(IntPtr.Size * 2);
			try
			{
				System.Runtime.InteropServices.Marshal.Copy(Data, 0, DataPtr, Data.Length);
				// CRYPT_DATA_BLOB: a 32-bit length followed, pointer-aligned, by the data pointer.
				System.Runtime.InteropServices.Marshal.WriteInt32(Blob, 0, Data.Length);
				System.Runtime.InteropServices.Marshal.WriteIntPtr(Blob, IntPtr.Size, DataPtr);
				if (SBWinCrypt.__Global.CertSetCertificateContextProperty(Handle, 11, 0, Blob) == 0)
					throw new EElX509Error(SB_X509_ERROR_CANT_SET_FRIENDLY_NAME, "Cannot set friendly name");
			}
			finally
			{
				System.Runtime.InteropServices.Marshal.FreeCoTaskMem(Blob);
				System.Runtime.InteropServices.Marshal.FreeCoTaskMem(DataPtr);
			}
		}

		/// <summary>
		/// The PBKDF2 key of the PKCS#15 key loader.
		/// </summary>
		private void GenerateDES3PBKDF2Key(string Password, byte[] Salt, int Iterations, int Size, ref byte[] Key)
		{
			DeriveKeyPBKDF2(Password, Salt, Iterations, Size, ref Key);
		}

		/// <summary>
		/// One PBKDF2 round: HMAC-SHA1 keyed with the password.
		/// </summary>
		private static byte[] fxu(string Pass, byte[] Block)
		{
			using (System.Security.Cryptography.HMACSHA1 H = new System.Security.Cryptography.HMACSHA1(SBUtils.__Global.BytesOfString(Pass ?? "")))
				return H.ComputeHash(Block ?? new byte[0]);
		}

		/// <summary>
		/// Triple DES CBC decryption of Count bytes of Data from Start into Output at OutStart.
		/// With Unpad the PKCS#5 padding is checked and removed and the plaintext length returned
		/// (-1 for bad padding); otherwise Count is returned.
		/// </summary>
		private static int BlockDecrypt(byte[] Key, byte[] IV, byte[] Data, int Start, int Count, ref byte[] Output, int OutStart, bool Unpad)
		{
			byte[] Plain;
			using (System.Security.Cryptography.TripleDES C = System.Security.Cryptography.TripleDES.Create())
			{
				C.Key = Key;
				Plain = C.DecryptCbc(new ReadOnlySpan<byte>(Data, Start, Count), IV, System.Security.Cryptography.PaddingMode.None);
			}
			int Len = Plain.Length;
			if (Unpad)
			{
				int Pad = Len > 0 ? Plain[Len - 1] : 0;
				if (Pad < 1 || Pad > 8 || Pad > Len)
					return -1;
				for (int i = Len - Pad; i < Len; i++)
					if (Plain[i] != Pad)
						return -1;
				Len -= Pad;
			}
			if (Output == null || Output.Length < OutStart + Len)
				SBUtils.__Global.SetLength(ref Output, OutStart + Len);
			Array.Copy(Plain, 0, Output, OutStart, Len);
			return Unpad ? Len : Count;
		}

		/// <summary>
		/// A fresh random 16-byte PVK salt.
		/// </summary>
		private static byte[] GetPVKSalt()
		{
			return System.Security.Cryptography.RandomNumberGenerator.GetBytes(16);
		}

		/// <summary>
		/// RC4-encrypts the PVK key data in place, as one stream from its magic onwards (the
		/// reverse of the PVK loader's decryption).
		/// </summary>
		private static void PVK_Encrypt(byte[] Key, ref byte[] Data)
		{
			SBRC4.TRC4Context Context = default(SBRC4.TRC4Context);
			SBRC4.__Global.Initialize(ref Context, Key);
			SBRC4.__Global.Encrypt(ref Context, Data, ref Data, (uint)(Data == null ? 0 : Data.Length));
		}

		internal static int fxm(MetaClass Meta, byte[] Buffer, int Index, int Size)
		{
			return DoDetectCertFileFormatOld(Meta, Buffer, Index, Size);
		}

		internal static int fxn(MetaClass Meta, string FileName)
		{
			return DetectCertFileFormat(Meta, FileName);
		}

		internal static int fxn(MetaClass Meta, Stream Stream)
		{
			return DetectCertFileFormat(Meta, Stream);
		}

		internal static int fxn(MetaClass Meta, byte[] Buffer, int Index, int Size)
		{
			return DetectCertFileFormat(Meta, Buffer, Index, Size);
		}

		internal static int fxo(MetaClass Meta, Stream Stream, string Password)
		{
			return DetectKeyFileFormat(Meta, Stream, Password);
		}

		internal static int fxo(MetaClass Meta, string FileName, string Password)
		{
			return DetectKeyFileFormat(Meta, FileName, Password);
		}

		internal static int fxo(MetaClass Meta, byte[] Buffer, int Index, int Size, string Password)
		{
			return DetectKeyFileFormat(Meta, Buffer, Index, Size, Password);
		}
	}
}
