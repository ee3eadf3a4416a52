/*
 * Holds one key entry of a built-in crypto key container file, stored as an ASN.1 SEQUENCE of an
 * integer key type, an algorithm identifier, an octet-string key value and an attributes sequence.
 * LoadElementData checks that layout and reads it into the fields, and SaveElementData rebuilds it
 * in the same order. Reset sets the defaults from both the constructor and Destroy. Assign copies
 * another key element's fields into this one.
 */
using System;






using System.Runtime.InteropServices.ComTypes;

using ElDate = System.DateTime;

using TElDateTime = System.DateTime;



using SBASN1;

using SBASN1Tree;

using SBConstants;

using SBCryptoProv;

using SBHolders;

using SBPKCS7;

using SBCustomCertStorage;

using SBUtils;

using SBEncoding;

using SBPublicKeyCrypto;



using SBRSA;

using TSBPublicKey = SBRSA.TSBRSAPublicKey;

using TSBPrivateKey = SBRSA.TSBRSAPrivateKey;



using SBMD;

using SBSHA;



using BareInteger = System.Numerics.BigInteger;
using static SBASN1Tree.__Global;
using static SBUtils.__Global;
using static SBConstants.__Global;
using static SBPKCS7Utils.__Global;





namespace SBCryptoProvBuiltIn
{
	public class TElBuiltInCryptoKeyContainerFileEncapsulatedKey : TElBuiltInCryptoKeyContainerFileEncapsulatedElement
	{
		protected internal int FKeyType;
		
		protected internal int FAlgorithm;
		
		protected internal byte[] FAlgorithmOID;
		
		protected internal byte[] FValue;
		
		protected internal override void LoadElementData(TElASN1ConstrainedTag Tag)
		{
			byte[] Parameters = null;
			byte[] OID = null;
			// The element must be constructed with exactly four fields of the ASN.1 types INTEGER,
			// SEQUENCE, OCTET STRING and SEQUENCE; any other shape throws error code 88127.
			if ((!Tag.IsConstrained || Tag.Count != 4) 
			    || !Tag.GetField(0).CheckType(2, false) 
			    || !Tag.GetField(1).CheckType(48, true) 
			    || !Tag.GetField(2).CheckType(4, false) 
			    || !Tag.GetField(3).CheckType(48, true))
				throw new EElBuiltInCryptoKeyContainerFileError(88127, "Unsupported element format");
			
			FKeyType = ASN1ReadInteger(Tag.GetField(0).AsSimpleTag());
			
			// A nonzero result means the algorithm identifier could not be parsed, and it is
			// reported with the same error as a bad layout; the parameters that were read are not
			// kept.
			if (ProcessAlgorithmIdentifier(Tag.GetField(1), ref OID, ref Parameters, false) != 0)
				throw new EElBuiltInCryptoKeyContainerFileError(88127, "Unsupported element format");
			
			// The raw OID is kept alongside the mapped algorithm so SaveElementData can write it
			// back unchanged.
			FAlgorithmOID = CloneArray(OID);
			FAlgorithm = GetAlgorithmByOID(OID, true);
			// The parsed content array is stored directly, without SetValue's copy.
			FValue = Tag.GetField(2).AsSimpleTag().Content;
			
			FAttributes.LoadFromTag(Tag.GetField(3).AsConstrainedTag(), false);
		}
		
		protected internal override void SaveElementData(TElASN1ConstrainedTag Tag)
		{
			// Clearing first ensures the four fields are appended in exactly the order
			// LoadElementData expects.
			Tag.Clear();
			Tag.TagId = SB_ASN1_SEQUENCE;
			
			TElASN1SimpleTag Tag1 = Tag.GetField(Tag.AddField(false)).AsSimpleTag();
			Tag1.TagId = SB_ASN1_INTEGER;
			ASN1WriteInteger(Tag1, FKeyType);
			
			TElASN1ConstrainedTag Tag2 = Tag.GetField(Tag.AddField(true)).AsConstrainedTag();
			Tag2.TagId = SB_ASN1_SEQUENCE;
			
			// A stored OID wins; otherwise one is derived from FAlgorithm, falling back to
			// SB_OID_MIVAZO_ALGS_NULL when no OID maps. After Reset, for example, the OID is empty
			// and the algorithm is 32767, so the result depends on GetOIDByAlgorithm.
			if (FAlgorithmOID != null && FAlgorithmOID.Length > 0)
				SaveAlgorithmIdentifier(Tag2, CloneArray(FAlgorithmOID), EmptyArray(), 0, true);
			else
			{
				byte[] oid = GetOIDByAlgorithm(FAlgorithm);
				if (oid == null || oid.Length == 0)
					oid = SB_OID_MIVAZO_ALGS_NULL;
				
				SaveAlgorithmIdentifier(Tag2, oid, EmptyArray(), 0, true);
			}
			
			Tag1 = Tag.GetField(Tag.AddField(false)).AsSimpleTag();
			Tag1.TagId = SB_ASN1_OCTETSTRING;
			Tag1.Content = FValue;
			
			Tag2 = Tag.GetField(Tag.AddField(true)).AsConstrainedTag();
			Tag2.TagId = SB_ASN1_SEQUENCE;
			
			FAttributes.SaveToTag(Tag2);
		}
		
		protected internal void SetValue(byte[] Value)
		{
			// Copying means later changes to the caller's array do not alter the stored key value.
			FValue = CloneArray(Value);
		}
		protected internal override TElBuiltInCryptoKeyContainerFileEncapsulatedElement CreateElement()
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement result; 
			// The new element is empty but shares this element's provider and owning file.
			result = new TElBuiltInCryptoKeyContainerFileEncapsulatedKey(FCryptoProvider, FOwner);
			return result;
		}
		public TElBuiltInCryptoKeyContainerFileEncapsulatedKey(SBCryptoProv.TElCustomCryptoProvider CryptoProv, TElBuiltInCryptoKeyContainerFile Owner) : base(CryptoProv, Owner)
		{
			Reset();
		}
		
		public override void Destroy()
		{
			Reset();
			base.Destroy();
		}
		
		public override void Reset()
		{
			base.Reset();
			FKeyType = 0;
			FAlgorithm = 32767;
			FAlgorithmOID = EmptyArray();
			SetLength(ref FValue, 0);
		}
		
		public override void Assign(TElBuiltInCryptoKeyContainerFileEncapsulatedElement Source)
		{
			base.Assign(Source);
			// Source is expected to be a key element; any other type makes the cast yield null and
			// the field access throw.
			FKeyType = ((Source as TElBuiltInCryptoKeyContainerFileEncapsulatedKey) as TElBuiltInCryptoKeyContainerFileEncapsulatedKey).FKeyType;
			FAlgorithm = ((Source as TElBuiltInCryptoKeyContainerFileEncapsulatedKey) as TElBuiltInCryptoKeyContainerFileEncapsulatedKey).FAlgorithm;
			// The OID array reference is shared with Source, while the key value below is cloned.
			FAlgorithmOID = ((Source as TElBuiltInCryptoKeyContainerFileEncapsulatedKey) as TElBuiltInCryptoKeyContainerFileEncapsulatedKey).FAlgorithmOID;
			FValue = CloneArray(((Source as TElBuiltInCryptoKeyContainerFileEncapsulatedKey) as TElBuiltInCryptoKeyContainerFileEncapsulatedKey).FValue);
		}
		#region Properties
		public int KeyType
		{
			get { return FKeyType; }
			set { FKeyType = value; }
		}
		
		public int Algorithm
		{
			get { return FAlgorithm; }
			set { FAlgorithm = value; }
		}
		
		public byte[] AlgorithmOID
		{
			get { return FAlgorithmOID; }
			// Unlike Value, this setter stores the caller's array without copying.
			set { FAlgorithmOID = value; }
		}
		
		public byte[] Value
		{
			// The getter returns the stored array itself, not a copy.
			get { return FValue; }
			set { SetValue(value); }
		}
		#endregion
	}
}
