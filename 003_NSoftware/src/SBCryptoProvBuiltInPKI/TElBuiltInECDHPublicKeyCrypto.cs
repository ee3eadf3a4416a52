/*
 * Implements ECDH key agreement as a public-key crypto object whose data flow is a byte spool.
 * Init validates the key and clears FSpool, each Update appends to it, and Final consumes it. On
 * the encrypt side, Final ignores the spool and emits the key's own public point. On the decrypt
 * side, Final decodes the spooled point, multiplies it by the private scalar on the key's curve,
 * and emits the x-coordinate as the shared secret. A nested MetaClass singleton supplies the name,
 * the algorithm checks and factory constructors.
 */
using System;
using SBUtils;
using SBCryptoProvBuiltIn;
using SBECMath;
using SBMath;
using SBCryptoProv;
using SBCryptoProvUtils;
using SBECCommon;

namespace SBCryptoProvBuiltInPKI
{
	/// <include file='CL.TElBuiltInECDHPublicKeyCrypto.xml' path='doc/type[@name="TElBuiltInECDHPublicKeyCrypto"]/*' />
	public partial class TElBuiltInECDHPublicKeyCrypto : TElBuiltInPublicKeyCrypto
	{
		/// <summary>
		/// Accumulates the bytes passed to EncryptUpdate or DecryptUpdate. It is emptied by Reset
		/// and by both Init methods, so each operation starts from zero bytes.
		/// </summary>
		protected internal byte[] FSpool;

		/// <summary>
		/// Key agreement runs through the encrypt/decrypt pipeline, so encryption is reported as
		/// supported and signing is not.
		/// </summary>
		protected internal override bool GetSupportsEncryption()
		{
			bool result = true;
			return result;
		}

		protected internal override bool GetSupportsSigning()
		{
			bool result = false;
			return result;
		}

		protected internal override void SetKeyMaterial(TElCustomCryptoKey Material)
		{
			// Any key object whose Algorithm differs from 29701 is rejected before it is stored.
			if (Material.Algorithm != 29701)
				throw new EElBuiltInCryptoProviderError(88070, "Bad key material");

			FKeyMaterial = Material;
		}

		/// <summary>
		/// These static overloads forward to the MetaClass-taking versions below through the
		/// singleton instance.
		/// </summary>
		protected internal static bool IsAlgorithmSupported(int Alg)
		{
			return TElBuiltInECDHPublicKeyCrypto.IsAlgorithmSupported(TElBuiltInECDHPublicKeyCrypto.MetaClass.Instance, Alg);
		}

		protected internal static bool IsAlgorithmSupported(byte[] OID)
		{
			return TElBuiltInECDHPublicKeyCrypto.IsAlgorithmSupported(TElBuiltInECDHPublicKeyCrypto.MetaClass.Instance, OID);
		}

		protected internal static string GetName()
		{
			return TElBuiltInECDHPublicKeyCrypto.GetName(TElBuiltInECDHPublicKeyCrypto.MetaClass.Instance);
		}

		protected internal static string GetDescription()
		{
			return TElBuiltInECDHPublicKeyCrypto.GetDescription(TElBuiltInECDHPublicKeyCrypto.MetaClass.Instance);
		}

		protected internal override void WriteToOutput(byte[] Buffer, int Index, int Size)
		{
			base.WriteToOutput(Buffer, Index, Size);
		}

		/// <summary>
		/// Clears the spool after the base reset so that no buffered input survives into the next
		/// operation.
		/// </summary>
		protected internal override void Reset()
		{
			base.Reset();
			SBUtils.__Global.SetLength(ref FSpool, 0);
		}

		/// <summary>
		/// The constructor arguments are not stored, so every instance behaves the same whichever
		/// overload created it.
		/// </summary>
		public TElBuiltInECDHPublicKeyCrypto(byte[] OID)
		{
		}

		public TElBuiltInECDHPublicKeyCrypto(int Alg)
		{
		}

		public TElBuiltInECDHPublicKeyCrypto()
		{
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FSpool);
			base.Destroy();
		}

		public override void EncryptInit()
		{
			if (FKeyMaterial == null)
				throw new EElBuiltInCryptoProviderError(88070, "Bad key material");

			// Encrypting only needs a public key, because EncryptFinal reads nothing but the
			// public point.
			if (!FKeyMaterial.IsPublic)
				throw new EElBuiltInCryptoProviderError(88070, "Bad key material");

			SBUtils.__Global.SetLength(ref FSpool, 0);
		}

		public override void EncryptUpdate(byte[] Buffer, int Index, int Size)
		{
			// A null spool counts as length zero. The spool grows by Size and the new bytes are
			// copied after the existing ones, so 3 bytes followed by 5 bytes give an 8-byte spool.
			int len = ((FSpool != null) ? FSpool.Length : 0);
			SBUtils.__Global.SetLength(ref FSpool, len + Size);
			SBUtils.__Global.SBMove(Buffer, Index, FSpool, len, Size);
		}

		public override void EncryptFinal()
		{
			// The output is the public point property of the key; the spooled input plays no part
			// in it.
			byte[] pubKey = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q, null);

			// A missing or empty point property throws rather than writing zero bytes.
			if (((pubKey != null) ? pubKey.Length : 0) == 0)
				throw new EElBuiltInCryptoProviderError(88070, "Invalid public key");

			this.WriteToOutput(pubKey, 0, ((pubKey != null) ? pubKey.Length : 0));

			SBUtils.__Global.ReleaseArray(ref pubKey);
		}

		public override void DecryptInit()
		{
			if (FKeyMaterial == null)
				throw new EElBuiltInCryptoProviderError(88070, "Bad key material");

			// Decrypting needs the secret scalar, so a key without IsSecret is rejected here.
			if (!FKeyMaterial.IsSecret)
				throw new EElBuiltInCryptoProviderError(88070, "Bad key material");

			SBUtils.__Global.SetLength(ref FSpool, 0);
		}

		public override void DecryptUpdate(byte[] Buffer, int Index, int Size)
		{
			int len = ((FSpool != null) ? FSpool.Length : 0);
			SBUtils.__Global.SetLength(ref FSpool, len + Size);
			SBUtils.__Global.SBMove(Buffer, Index, FSpool, len, Size);
		}

		public override void DecryptFinal()
		{
			byte[] AResult = null,
				XQ = null,
				YQ = null;

			int len_0 = (FSpool != null) ? FSpool.Length : 0;

			// An empty spool has no point to decode and is rejected before any key properties are
			// fetched.
			if (len_0 < 1)
				throw new EElBuiltInCryptoProviderError("Invalid input block size");

			byte[] Q = null,
				R = null,
				A = null,
				B = null,
				G = null;

			try
			{
				TLInt pu, pv, pn, pmt3, pmt4, pa, pb, pxpr, pypr;
				int XLen = 0,
					YLen = 0;

				// This first call is used only for the XLen and YLen it reports. The arrays are
				// then sized to those lengths, and the second call fills them; only that second
				// result is checked.
				SBECCommon.__Global.BufferToPoint(FSpool, (FKeyMaterial as TElBuiltInECCryptoKey).FDomainParameters,
					ref XQ, ref XLen, ref YQ, ref YLen);
				SBUtils.__Global.SetLength(ref XQ, XLen);
				SBUtils.__Global.SetLength(ref YQ, YLen);

				if (!SBECCommon.__Global.BufferToPoint(FSpool, (FKeyMaterial as TElBuiltInECCryptoKey).FDomainParameters,
					ref XQ, ref XLen, ref YQ, ref YLen))
					throw new EElBuiltInCryptoProviderError("Decryption failed");

				Q = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_N, null);
				// R holds the private scalar from SB_KEYPROP_EC_D, and G holds the SB_KEYPROP_EC_P
				// value; the later calls pass them as pmt3 and pmt4.
				R = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_D, null);
				G = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_P, null);
				A = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_A, null);
				B = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_B, null);
				// A missing property buffer yields the default 0, which then fails the field-type
				// check below.
				int FieldInt = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_INT, null), 0);
				int FieldType = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE_INT, null), 0);

				SBMath.__Global.LCreate(out pu);
				SBMath.__Global.LCreate(out pv);
				SBMath.__Global.LCreate(out pmt4);
				SBMath.__Global.LCreate(out pa);
				SBMath.__Global.LCreate(out pb);
				SBMath.__Global.LCreate(out pmt3);
				SBMath.__Global.LCreate(out pn);
				SBMath.__Global.LCreate(out pxpr);
				SBMath.__Global.LCreate(out pypr);

				try
				{
					SBUtils.__Global.PointerToLInt(ref pu, XQ, ((XQ != null) ? XQ.Length : 0));
					SBUtils.__Global.PointerToLInt(ref pv, YQ, ((YQ != null) ? YQ.Length : 0));
					SBUtils.__Global.PointerToLInt(ref pn, Q, ((Q != null) ? Q.Length : 0));
					SBUtils.__Global.PointerToLInt(ref pmt3, R, ((R != null) ? R.Length : 0));
					SBUtils.__Global.PointerToLInt(ref pmt4, G, ((G != null) ? G.Length : 0));
					SBUtils.__Global.PointerToLInt(ref pa, A, ((A != null) ? A.Length : 0));
					SBUtils.__Global.PointerToLInt(ref pb, B, ((B != null) ? B.Length : 0));

					// FieldType selects which point-multiplication routine computes pmt3 times the
					// peer point (pu, pv) into (pxpr, pypr). FieldInt is passed to both routines,
					// and any other field type throws.
					if (FieldType == 24577)
						SBECMath.__Global.ECPFpExpJA(pu, pv, pmt4, pa, pmt3, ref pxpr, ref pypr, FieldInt);
					else if (FieldType == 24578)
						SBECMath.__Global.ECPF2mPExpLDA(pu, pv, pa, pb, pmt4, pmt3, ref pxpr, ref pypr, FieldInt);
					else
						throw new SBECMath.EElECError("Decryption failed");

					// The buffer gets four bytes per unit of pxpr.Length as an upper bound.
					// LIntToPointer then sets resultLength to the byte count it actually wrote.
					int resultLength = pxpr.Length * 4;
					SBUtils.__Global.SetLength(ref AResult, resultLength);
					SBUtils.__Global.LIntToPointer(pxpr, ref AResult, ref resultLength);

					// write output
					int BLen = (FKeyMaterial as TElBuiltInECCryptoKey).FDomainParameters.FieldBits;
					// Rounds the field size up to whole bytes: 256 bits give 32 bytes and 521 bits
					// give (521+7)>>3 = 66 bytes.
					BLen = (BLen + 7) >> 3;
					// Only the last BLen bytes of the converted x-coordinate are emitted, so the
					// shared secret always has the field's byte length however wide the buffer is.
					// LIntToPointer drops leading zero bytes, so a short x-coordinate is zero-padded first.
					if (resultLength < BLen) { byte[] pad = new byte[BLen]; SBUtils.__Global.SBMove(AResult, 0, pad, BLen - resultLength, resultLength); AResult = pad; resultLength = BLen; }
					// With resultLength 36 and BLen 32, the write starts at offset 4, so the last
					// 32 bytes are emitted.
					WriteToOutput(AResult, resultLength - BLen, BLen);
				}
				finally
				{
					SBMath.__Global.LDestroy(ref pu);
					SBMath.__Global.LDestroy(ref pv);
					SBMath.__Global.LDestroy(ref pa);
					SBMath.__Global.LDestroy(ref pb);
					SBMath.__Global.LDestroy(ref pmt4);
					SBMath.__Global.LDestroy(ref pmt3);
					SBMath.__Global.LDestroy(ref pn);
					SBMath.__Global.LDestroy(ref pxpr);
					SBMath.__Global.LDestroy(ref pypr);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref AResult);
				SBUtils.__Global.ReleaseArray(ref XQ);
				SBUtils.__Global.ReleaseArray(ref YQ);
				SBUtils.__Global.ReleaseArray(ref A);
				SBUtils.__Global.ReleaseArray(ref B);
				SBUtils.__Global.ReleaseArray(ref R);
				SBUtils.__Global.ReleaseArray(ref G);
				SBUtils.__Global.ReleaseArray(ref Q);
			}
		}

		public override TElBuiltInPublicKeyCrypto.MetaClass GetMetaClass()
		{
			return TElBuiltInECDHPublicKeyCrypto.MetaClass.Instance;
		}
		
		protected internal static bool IsAlgorithmSupported(TElBuiltInPublicKeyCrypto.MetaClass _this, int Alg)
		{
			// Only algorithm 29705 is accepted; OID lookup below accepts nothing.
			bool result = Alg == 29705;
			return result;
		}
		
		protected internal static bool IsAlgorithmSupported(TElBuiltInPublicKeyCrypto.MetaClass _this, byte[] OID)
		{
			bool result = false;
			return result;
		}
		
		protected internal static string GetName(TElBuiltInPublicKeyCrypto.MetaClass _this)
		{
			string result = "ECDH";
			return result;
		}
		
		protected internal static string GetDescription(TElBuiltInPublicKeyCrypto.MetaClass _this)
		{
			string result = "Implements ECDH key exchange algorithm";
			return result;
		}


		/// <summary>
		/// Per-type descriptor that the provider can query for the name and supported algorithms,
		/// and use to create instances without knowing the concrete class.
		/// </summary>
		public new class MetaClass : TElBuiltInPublicKeyCrypto.MetaClass
		{
			static MetaClass()
			{
				// The single shared instance is created once in the static constructor. The
				// protected constructor keeps other code from creating more.
				Instance = new MetaClass();
			}
			
			protected MetaClass() : base()
			{
			}
			
			public static readonly TElBuiltInECDHPublicKeyCrypto.MetaClass Instance;
			
			public override System.Type ActualType()
			{
				return typeof(TElBuiltInECDHPublicKeyCrypto);
			}
			
			protected internal override bool IsAlgorithmSupported(int Alg)
			{
				return TElBuiltInECDHPublicKeyCrypto.IsAlgorithmSupported(this, Alg);
			}
			
			protected internal override bool IsAlgorithmSupported(byte[] OID)
			{
				return TElBuiltInECDHPublicKeyCrypto.IsAlgorithmSupported(this, OID);
			}
			
			protected internal override string GetName()
			{
				return TElBuiltInECDHPublicKeyCrypto.GetName(this);
			}
			
			protected internal override string GetDescription()
			{
				return TElBuiltInECDHPublicKeyCrypto.GetDescription(this);
			}
			
			/// <summary>
			/// Each factory overload calls the matching constructor, which ignores its argument.
			/// </summary>
			public override object @new(byte[] OID)
			{
				return new TElBuiltInECDHPublicKeyCrypto(OID);
			}
			
			public override object @new(int Alg)
			{
				return new TElBuiltInECDHPublicKeyCrypto(Alg);
			}
			
			public override object @new()
			{
				return new TElBuiltInECDHPublicKeyCrypto();
			}
		}

	}

}
