/*
 * Reads and writes the value of a CMC control attribute: an ASN.1 SEQUENCE of a hash algorithm
 * identifier, a MAC algorithm identifier and an OCTET STRING witness. GetOID reports the
 * attribute's OID. SaveToBuffer and LoadFromBuffer build or parse the value in a temporary ASN.1
 * tree, which is freed in a finally block. Both algorithm identifiers start null and must be
 * assigned before SaveToBuffer. The nested MetaClass singleton lets code holding a
 * TElControlAttribute.MetaClass create this type.
 */
using System;

using SBCMS20.Src;
using SBCMSUtils;
using SBDN.Src;
using SBAlgorithmIdentifier;
using SBASN1;
using SBASN1Tree;
using SBASN1Types;
using SBAttributeCertificate;
using SBBaseClasses;
using SBCertStatusAIA;
using SBConstants;
using SBDSIGConstants;
using SBLDAPUtils;
using SBLists;
using SBPKCS10;
using SBPKCS8;
using SBPKIMessageTypes;
using SBPasswordInterfaces;
using SBPublicKey;
using SBRDN;
using SBSocket;
using SBUtils;
using SBX509;
using SBX509Ext;

namespace SBCMC
{
	public class TElIdentityProofV2Attribute : TElControlAttribute
	{
		/// <summary>
		/// Both identifier fields are owned by this object. Destroy frees whatever identifier is
		/// held, including one assigned through HashAlgID or MacAlgID.
		/// </summary>
		private SBAlgorithmIdentifier.TElAlgorithmIdentifier FHashAlgID;
		private SBAlgorithmIdentifier.TElAlgorithmIdentifier FMacAlgID;
		/// <summary>
		/// Holds the witness as the OCTET STRING's value bytes, without tag or length.
		/// </summary>
		private byte[] FWitness;
		protected override byte[] GetOID()
		{
			byte[] result;
			result = SBConstants.__Global.SB_CMC_OID_IDENTITY_PROOF_V2;
			return result;
		}
		private TElAlgorithmIdentifier GetHashAlgID()
		{
			TElAlgorithmIdentifier result;
			result = FHashAlgID;
			return result;
		}

		private void SetHashAlgID(TElAlgorithmIdentifier Value)
		{
			FHashAlgID = Value;
		}

		private TElAlgorithmIdentifier GetMacAlgID()
		{
			TElAlgorithmIdentifier result;
			result = FMacAlgID;
			return result;
		}

		private void SetMacAlgID(TElAlgorithmIdentifier Value)
		{
			FMacAlgID = Value;
		}

		private byte[] GetWitness()
		{
			byte[] result;
			result = FWitness;
			return result;
		}

		private void SetWitness(byte[] Value)
		{
			FWitness = SBUtils.__Global.CloneArray(Value);
		}

		public TElIdentityProofV2Attribute() : base()
		{
			FHashAlgID = null;
			FMacAlgID = null;
			FWitness = SBUtils.__Global.EmptyArray();
		}

		public override void Destroy()
		{
			object temp;
			if (FHashAlgID != null)
			{
				temp = FHashAlgID;
				SBUtils.__Global.FreeAndNil(ref temp);
				FHashAlgID = (TElAlgorithmIdentifier)temp;
			}
			if (FMacAlgID != null)
			{
				temp = FMacAlgID;
				SBUtils.__Global.FreeAndNil(ref temp);
				FMacAlgID = (TElAlgorithmIdentifier)temp;
			}
			base.Destroy();
		}

		/// <summary>
		/// If HashAlgID or MacAlgID is still null, the SaveToTag call on it throws a
		/// NullReferenceException. Otherwise the result is whatever the tree's SaveToBuffer
		/// returns, with Size passed through by reference.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			bool result = false;
			TElASN1ConstrainedTag AttrTag;
			TElASN1ConstrainedTag SubTag;
			TElASN1SimpleTag SimpleTag;
			AttrTag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				AttrTag.TagId = (byte)SBASN1Tree.__Global.SB_ASN1_SEQUENCE;
				// AddField(true) adds a constructed child for each algorithm identifier to write
				// itself into. The order hash, MAC, witness is the order LoadFromBuffer checks.
				SubTag = (TElASN1ConstrainedTag)(TElASN1CustomTag)(AttrTag.GetField(AttrTag.AddField(true)));
				FHashAlgID.SaveToTag(SubTag);
				SubTag = (TElASN1ConstrainedTag)(TElASN1CustomTag)(AttrTag.GetField(AttrTag.AddField(true)));
				FMacAlgID.SaveToTag(SubTag);
				// WriteOctetString yields the tagged OCTET STRING encoding, so this child's own
				// header is switched off and that encoding is written as it is.
				SimpleTag = (TElASN1SimpleTag)(TElASN1CustomTag)(AttrTag.GetField(AttrTag.AddField(false)));
				SimpleTag.WriteHeader = false;
				SimpleTag.Content = SBASN1.__Global.WriteOctetString(FWitness);
				result = AttrTag.SaveToBuffer(ref Buffer, StartIndex, ref Size);
			}
			finally
			{
				object temp = AttrTag;
				SBUtils.__Global.FreeAndNil(ref temp);
				AttrTag = (TElASN1ConstrainedTag)temp;
			}
			return result;
		}

		/// <summary>
		/// The buffer must parse to exactly one constructed top-level element. That element must
		/// hold a constructed SEQUENCE, another constructed SEQUENCE and a primitive OCTET STRING.
		/// Anything else throws before any field changes.
		/// </summary>
		public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
		{
			TElASN1ConstrainedTag AttrTag;
			TElASN1ConstrainedTag sqTag;
			TElASN1ConstrainedTag AlgTag;
			TElASN1SimpleTag sTag;
			AttrTag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				bool b_1;
				if (!AttrTag.LoadFromBuffer(Buffer, StartIndex, Size))
					b_1 = true;
				else
					b_1 = !(AttrTag.Count == 1);
				if (b_1)
					throw new EElCertificateRequestError("Control attribute values is corrupted");
				if (!AttrTag.GetField(0).IsConstrained)
					throw new EElCertificateRequestError("Control attribute values is corrupted");
				sqTag = (TElASN1ConstrainedTag)(TElASN1CustomTag)(AttrTag.GetField(0));
				// Each flag carries an earlier failure forward, so later child checks are skipped.
				// For example, with two children b_2 is already true and GetField(2) is never
				// touched.
				bool b_2;
				if (sqTag.Count != 3)
					b_2 = true;
				else
					b_2 = !sqTag.GetField(0).CheckType(SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true);
				bool b_3;
				if (b_2)
					b_3 = true;
				else
					b_3 = !sqTag.GetField(1).CheckType(SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true);
				bool b_4;
				if (b_3)
					b_4 = true;
				else
					b_4 = !sqTag.GetField(2).CheckType(SBASN1Tree.__Global.SB_ASN1_OCTSTRING, false);
				if (b_4)
					throw new EElCertificateRequestError("Control attribute values is corrupted");
				// Each assignment replaces the held identifier with a new one built from the
				// parsed tag.
				AlgTag = (TElASN1ConstrainedTag)(TElASN1CustomTag)(sqTag.GetField(0));
				FHashAlgID = TElAlgorithmIdentifier.CreateFromTag(AlgTag);
				AlgTag = (TElASN1ConstrainedTag)(TElASN1CustomTag)(sqTag.GetField(1));
				FMacAlgID = TElAlgorithmIdentifier.CreateFromTag(AlgTag);
				sTag = (TElASN1SimpleTag)(TElASN1CustomTag)(sqTag.GetField(2));
				// The witness is the OCTET STRING's content, the same bytes SaveToBuffer hands to
				// WriteOctetString.
				FWitness = sTag.Content;
			}
			finally
			{
				object temp = AttrTag;
				SBUtils.__Global.FreeAndNil(ref temp);
				AttrTag = (TElASN1ConstrainedTag)temp;
			}
		}

		public byte[] OID
		{
			get { return GetOID(); }
		}

		public TElAlgorithmIdentifier HashAlgID
		{
			get { return GetHashAlgID(); }
			set { SetHashAlgID(value); }
		}

		public TElAlgorithmIdentifier MacAlgID
		{
			get { return GetMacAlgID(); }
			set { SetMacAlgID(value); }
		}

		public byte[] Witness
		{
			get { return GetWitness(); }
			set { SetWitness(value); }
		}

		public class  MetaClass : TElControlAttribute.MetaClass
		{
			public static readonly MetaClass Instance;
			protected MetaClass() : base() {}

			static MetaClass()
			{
				Instance = new MetaClass();
			}

			public override System.Type ActualType()
			{
				return typeof(TElIdentityProofV2Attribute);
			}

			public override object @new()
			{
				return new TElIdentityProofV2Attribute();
			}
		}

		public override TElControlAttribute.MetaClass GetMetaClass()
		{
			return TElIdentityProofV2Attribute.MetaClass.Instance;
		}
	}
}
