/*
 * Defines the exception used for malformed algorithm identifiers, and an RSA identifier that keeps
 * the base Algorithm value and a hash algorithm code in step. SetAlgorithmOID derives the hash
 * code from Algorithm, and SetHashAlgorithm goes the other way, setting Algorithm from the hash
 * code. Both switch tables hold the same pairs and must be edited together. Algorithm 0, which
 * both tables pair with code 32767, is the only state in which the identifier reports itself as a
 * public key algorithm. LoadParameters checks the shape of the parameter field but keeps nothing
 * from it.
 */
using System;

using SBUtils;
using SBASN1Tree;

namespace SBAlgorithmIdentifier
{	
	/// <summary>
	/// Every constructor forwards its arguments unchanged to the matching ESecureBlackboxError
	/// constructor.
	/// </summary>
	public class EElAlgorithmIdentifierError : SBBaseClasses.ESecureBlackboxError 
	{ 		
		public EElAlgorithmIdentifierError(string AMessage) : base(AMessage) { }
		public EElAlgorithmIdentifierError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
		public EElAlgorithmIdentifierError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) { }
		public EElAlgorithmIdentifierError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) { }
		public EElAlgorithmIdentifierError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) { }
		public EElAlgorithmIdentifierError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }
		public EElAlgorithmIdentifierError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }
		public EElAlgorithmIdentifierError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElAlgorithmIdentifierError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElAlgorithmIdentifierError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElAlgorithmIdentifierError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElAlgorithmIdentifierError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
		public EElAlgorithmIdentifierError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
		public EElAlgorithmIdentifierError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) { }
		public EElAlgorithmIdentifierError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
		public EElAlgorithmIdentifierError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
		public EElAlgorithmIdentifierError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
		public EElAlgorithmIdentifierError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
		public EElAlgorithmIdentifierError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
	}



	public class TElRSAAlgorithmIdentifier : TElAlgorithmIdentifier
	{
		/// <summary>
		/// Hash code paired with Algorithm. 32767 is the value both mapping tables use for unlisted
		/// inputs.
		/// </summary>
		internal int FHashAlgorithm;
		
		/// <summary>
		/// One field means the OID alone, with no parameters. With two fields, the second must be
		/// NULL (tag 5) or INTEGER (tag 2), and its value is ignored. Three or more fields throw.
		/// </summary>
		internal override void LoadParameters(TElASN1ConstrainedTag Tag)
		{
			if (Tag.Count == 1)
				return;
			if ((Tag.Count > 2) || ((!Tag.GetField(1).CheckType(5, false)) && (!Tag.GetField(1).CheckType(2, false))))
			{
				throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
			}
		}
		
		/// <summary>
		/// Plain byte comparison against the listed RSA, hash-with-RSA and MD5 OIDs; any other OID
		/// returns false.
		/// </summary>
		internal override bool CheckAlgorithmOID(byte[] OID)
		{
			bool result = 
					   (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_RSAENCRYPTION)) || 
					   (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_EA_RSA)) || 
					   (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_MD2_RSAENCRYPTION)) || 
					   (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_MD5_RSAENCRYPTION)) || 
					   (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA1_RSAENCRYPTION)) || 
					   (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA1_RSAENCRYPTION2)) || 
					   (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA1_RSA)) || 
					   (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA224_RSAENCRYPTION)) || 
					   (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA256_RSAENCRYPTION)) || 
					   (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA384_RSAENCRYPTION)) || 
					   (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA512_RSAENCRYPTION)) || 
					   (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA3_224_RSAENCRYPTION_INT)) || 
					   (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA3_256_RSAENCRYPTION_INT)) || 
					   (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA3_384_RSAENCRYPTION_INT)) || 
					   (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA3_512_RSAENCRYPTION_INT)) || 
					   (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_BLAKE2S_128_RSAENCRYPTION_INT)) || 
					   (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_BLAKE2S_160_RSAENCRYPTION_INT)) || 
					   (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_BLAKE2S_224_RSAENCRYPTION_INT)) || 
					   (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_BLAKE2S_256_RSAENCRYPTION_INT)) || 
					   (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_BLAKE2B_160_RSAENCRYPTION_INT)) || 
					   (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_BLAKE2B_256_RSAENCRYPTION_INT)) || 
					   (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_BLAKE2B_384_RSAENCRYPTION_INT)) || 
					   (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_BLAKE2B_512_RSAENCRYPTION_INT)) || 
					   (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_RSASIGNATURE_RIPEMD160)) || 
					   (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_MD5));
			return result;
		}
	
		/// <summary>
		/// Reads Algorithm after base.SetAlgorithmOID has run, so the hash code follows whatever
		/// value that step leaves there. For example, Algorithm 3 gives FHashAlgorithm 28929, and
		/// Algorithm 0 or any unlisted value gives 32767.
		/// </summary>
		internal override void SetAlgorithmOID(byte[] Value)
		{
			TElRSAAlgorithmIdentifier SelfInstance = this;
			base.SetAlgorithmOID(Value);

			switch (SelfInstance.Algorithm)
			{
				case 1:
					FHashAlgorithm = 28931;
					break;
				case 2:
					FHashAlgorithm = 28930;
					break;
				case 3:
					FHashAlgorithm = 28929;
					break;
				case 7:
					FHashAlgorithm = 28935;
					break;
				case 8:
					FHashAlgorithm = 28932;
					break;
				case 9:
					FHashAlgorithm = 28933;
					break;
				case 10:
					FHashAlgorithm = 28934;
					break;
				case 48:
					FHashAlgorithm = 28943;
					break;
				case 49:
					FHashAlgorithm = 28946;
					break;
				case 50:
					FHashAlgorithm = 28944;
					break;
				case 51:
					FHashAlgorithm = 28945;
					break;
				case 62:
					FHashAlgorithm = 28947;
					break;
				case 63:
					FHashAlgorithm = 28948;
					break;
				case 64:
					FHashAlgorithm = 28949;
					break;
				case 65:
					FHashAlgorithm = 28950;
					break;
				case 66:
					FHashAlgorithm = 28951;
					break;
				case 67:
					FHashAlgorithm = 28952;
					break;
				case 68:
					FHashAlgorithm = 28953;
					break;
				case 69:
					FHashAlgorithm = 28954;
					break;
				case 13:
					FHashAlgorithm = 28937;
					break;
				// Listed separately, but it yields the same value as the default branch.
				case 0:
					FHashAlgorithm = 32767;
					break;
				default:
					FHashAlgorithm = 32767;
					break;
			}
		}
		
		/// <summary>
		/// Stores Value first and then sets Algorithm from it. An unlisted code such as 12345 is
		/// replaced by 32767 and Algorithm becomes 0, which makes GetIsPublicKeyAlgorithm return
		/// true.
		/// </summary>
		internal void SetHashAlgorithm(int Value)
		{
			TElRSAAlgorithmIdentifier SelfInstance = this;

			FHashAlgorithm = Value;
			// Mirror of the table in SetAlgorithmOID: for example, 28929 sets Algorithm 3, which
			// maps back to 28929 there.
			switch (FHashAlgorithm)
			{
				case 28931:
					SelfInstance.Algorithm = 1;
					break;
				case 28930:
					SelfInstance.Algorithm = 2;
					break;
				case 28929:
					SelfInstance.Algorithm = 3;
					break;
				case 28935:
					SelfInstance.Algorithm = 7;
					break;
				case 28932:
					SelfInstance.Algorithm = 8;
					break;
				case 28933:
					SelfInstance.Algorithm = 9;
					break;
				case 28934:
					SelfInstance.Algorithm = 10;
					break;
				case 28943:
					SelfInstance.Algorithm = 48;
					break;
				case 28946:
					SelfInstance.Algorithm = 49;
					break;
				case 28944:
					SelfInstance.Algorithm = 50;
					break;
				case 28945:
					SelfInstance.Algorithm = 51;
					break;
				case 28947:
					SelfInstance.Algorithm = 62;
					break;
				case 28948:
					SelfInstance.Algorithm = 63;
					break;
				case 28949:
					SelfInstance.Algorithm = 64;
					break;
				case 28950:
					SelfInstance.Algorithm = 65;
					break;
				case 28951:
					SelfInstance.Algorithm = 66;
					break;
				case 28952:
					SelfInstance.Algorithm = 67;
					break;
				case 28953:
					SelfInstance.Algorithm = 68;
					break;
				case 28954:
					SelfInstance.Algorithm = 69;
					break;
				case 28937:
					SelfInstance.Algorithm = 13;
					break;
				// Resets the stored code too, so FHashAlgorithm does not keep a value that has no
				// matching Algorithm.
				default:
					FHashAlgorithm = 32767;
					SelfInstance.Algorithm = 0;
					break;
			}
		}
		
		/// <summary>
		/// Returns true for every instance regardless of OID, as GetIsEncryptionAlgorithm does.
		/// </summary>
		internal override bool GetIsSignatureAlgorithm()
		{
			bool result = true;
			return result;
		}
		
		/// <summary>
		/// True only for Algorithm 0, the case both tables pair with 32767; an Algorithm that maps
		/// to a hash yields false.
		/// </summary>
		internal override bool GetIsPublicKeyAlgorithm()
		{
			TElRSAAlgorithmIdentifier SelfInstance = this;
			bool result = SelfInstance.Algorithm == 0;
			return result;
		}
		
		internal override bool GetIsEncryptionAlgorithm()
		{
			bool result = true;
			return result;
		}
		
		/// <summary>
		/// Returns the HashAlgorithm property, which is FHashAlgorithm as kept in step by the two
		/// setters.
		/// </summary>
		internal override int GetSignatureHashAlgorithm()
		{
			TElRSAAlgorithmIdentifier SelfInstance = this;
			int result = SelfInstance.HashAlgorithm;
			return result;
		}

        /// <summary>
        /// Setting this goes through SetHashAlgorithm and so also changes Algorithm; reading it
        /// returns the stored code.
        /// </summary>
        public int HashAlgorithm
        {
            get { return FHashAlgorithm; }
            set
            {
				TElRSAAlgorithmIdentifier SelfInstance = this;
				SelfInstance.SetHashAlgorithm(value);
			}
        }
		
		/// <summary>
		/// Starts from the plain RSA encryption OID, set through the AlgorithmOID property rather
		/// than the field.
		/// </summary>
		public TElRSAAlgorithmIdentifier() : base()
		{
			TElRSAAlgorithmIdentifier SelfInstance = this;
			SelfInstance.AlgorithmOID = SBConstants.__Global.SB_OID_RSAENCRYPTION;
		}
		
		/// <summary>
		/// Base state is copied before the type check, so a Source of another class throws after
		/// that copy. The hash code is copied straight into the field, bypassing SetHashAlgorithm
		/// and its Algorithm update.
		/// </summary>
		public override void Assign(TElAlgorithmIdentifier Source)
		{
			base.Assign(Source);
			if (!(Source is TElRSAAlgorithmIdentifier))
			{
				throw new EElAlgorithmIdentifierError("Invalid algorithm identifier");
			}
			FHashAlgorithm = (int)(((TElRSAAlgorithmIdentifier)Source)).FHashAlgorithm;
		}
	}
}
