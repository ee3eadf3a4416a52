using System;
using System.Collections;
using SBUtils;
using SBConstants;
using SBCustomCertStorage;
using SBCRL;
using SBX509;
using SBCryptoProv;
using SBBlackbox;
using SBTSPClient;
using SBHTTPSClient;
using SBOCSPCommon;
using SBOCSPClient;
using SBCMSUtils;
using SBASN1;
using SBASN1Tree;
using SBScanners;
using SBStrUtils;
using SBPKCS7Utils;
using SBHashFunction;
using SBRSA;
using SBDSA;
using SBSHA;
using SBMD5;
using SBComboS;
using SBTypes;
using SBBaseClasses;
using SBMIME;
using SBPDFTypes;
using SBPDFEncryptor;
using SBEncryptionUtils;
using SBCMS;
using SBLog;
using static SBUtils.__Global;
using static SBConstants.__Global;
using static SBStrUtils.__Global;
using static SBPKCS7Utils.__Global;
using static SBASN1Tree.__Global;
using static SBCMS.__Global;

namespace SBCMS
{
	
	//
	// A generic base class for the various properties used in CMS messages.
	//

	public class TElCMSProperty : TSBDisposableBase
	{
		#region Constructors and descructors

		public TElCMSProperty()
		{
			FIncluded = false;
			FSigned = false;
			// New properties default to recalculating their value, so Value tracks the current
			// state unless the caller freezes it.
			FRecalculateValue = true;
		}


		public override void Destroy()
		{
			ReleaseArray(ref FValue);
			base.Destroy();
		}

		#endregion

		#region Virtual
		/// <summary>
		/// The base class has no OID or value of its own; these return empty arrays and are
		/// overridden by concrete properties.
		/// </summary>
		protected internal virtual byte[] GetObjectID()
		{
			byte[] DefaultResult = EmptyArray();
			return DefaultResult;
		}

		protected internal virtual byte[] GetValue()
		{
			byte[] DefaultResult = EmptyArray();
			return DefaultResult;
		}

		protected internal virtual void SetValue(byte[] Value)
		{
			// The array is copied, so later changes to the caller's array do not affect the stored
			// value.
			FValue = CloneArray(Value);
		}
        #endregion

		#region Properties
		protected internal bool FIncluded;

		public bool Included
		{
			get { return FIncluded; }
			set { FIncluded = value; }
		}

		// If set to true, this property will be a part of signed attributes in SignerInfo
		//
		protected internal bool FSigned;

		public bool Signed
		{
			get { return FSigned; }
			set { FSigned = value; }
		}

		protected internal byte[] FValue;

		protected internal bool FRecalculateValue;

		// If true (default), the Value property will always reflect the actual value of the property.
		// If false, the Value property value will stay intact by itself, until assigned.
		//
		public bool RecalculateValue
		{
			get { return FRecalculateValue; }
			set { FRecalculateValue = value; }
		}

		// Returns the value of the property, without adjusting the returned value (calling virtual methods), even if RecalculateValue is true.
		// This is a read-only property.
		//
		public byte[] RawValue { get { return FValue; } }
		#endregion
	}

	//
	// This class represents a CMS hash record: a hash algorithm together with the hash value.
	//
	public class TElCMSHash : TSBDisposableBase
	{
		private const int SB_ASN1_OCTETSTRING = 4;
		private const int SB_ASN1_SEQUENCE = 48;

		private const int cmsInvalidOtherHash = 9225;
		private const string CMSMESSAGES_INVALIDOTHERHASH = "Invalid other hash";

		#region Virtual methods
		protected internal void SaveToTag(TElASN1ConstrainedTag Tag)
		{
			Tag.TagId = SB_ASN1_SEQUENCE;
			// The digest is always written in the SEQUENCE form, even when it was loaded from the
			// bare OCTET STRING form.
			SaveAlgorithmIdentifier((TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true)), GetOIDByAlgorithm(FHashAlgorithm), FHashAlgorithmParams, 0, true);
			TElASN1SimpleTag ValueTag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
			ValueTag.TagId = SB_ASN1_OCTETSTRING;
			ValueTag.Content = FHashValue;
		}

		protected internal void LoadFromTag(TElASN1CustomTag Tag)
		{
			byte[] OID = null;

			TElASN1ConstrainedTag oth;
			TElASN1SimpleTag dig;

			// A bare OCTET STRING with no AlgorithmIdentifier is accepted as a SHA-1 digest, so
			// both the SEQUENCE form and the short form load.
			if (Tag.CheckType(SB_ASN1_OCTETSTRING, false))
			{
				//sha-1 value
				//sha1 is considered default if no AlgorithmIdentifier tag is present
				FHashAlgorithm = (int)SB_ALGORITHM_DGST_SHA1;
				FHashValue = ((TElASN1SimpleTag)Tag).Content;
			}
			else
			{
				// The SEQUENCE form must hold exactly an AlgorithmIdentifier SEQUENCE followed by
				// an OCTET STRING; any other shape raises cmsInvalidOtherHash.
				if (!Tag.IsConstrained || (Tag.TagId != SB_ASN1_SEQUENCE)
					|| (((TElASN1ConstrainedTag)Tag).Count != 2)
					|| !((TElASN1ConstrainedTag)Tag).GetField(0).CheckType(SB_ASN1_SEQUENCE, true)
					|| !((TElASN1ConstrainedTag)Tag).GetField(1).CheckType(SB_ASN1_OCTETSTRING, false))
					throw new EElCMSError((int)cmsInvalidOtherHash, CMSMESSAGES_INVALIDOTHERHASH);

				oth = (TElASN1ConstrainedTag)((TElASN1ConstrainedTag)Tag).GetField(0);
				dig = (TElASN1SimpleTag)((TElASN1ConstrainedTag)Tag).GetField(1);

				ProcessAlgorithmIdentifier(oth, ref OID, ref FHashAlgorithmParams, false);

				// An OID the library does not map still loads; whatever GetAlgorithmByOID returns
				// for it is stored, and the digest is kept as given.
				FHashAlgorithm = GetAlgorithmByOID(OID, false);
        ReleaseArray(ref OID);
				FHashValue = dig.Content;
			}
		}
		#endregion

		#region Constructors and destructors

		// Clears the hash.
		public void Clear()
		{
			// After Clear the algorithm is unknown and both arrays are empty, not null.
			FHashAlgorithm = (int)SB_ALGORITHM_UNKNOWN;
			FHashAlgorithmParams = new byte[0];
			FHashValue = new byte[0];
		}

		public TElCMSHash()
		{
		}

		public override void Destroy()
		{
			ReleaseArrays(ref FHashAlgorithmParams, ref FHashValue);
			base.Destroy();
		}

		#endregion

		#region Properties
		// Specifies the hash algorithm, which methods were used for value calculation. 
		protected internal int FHashAlgorithm;
		public int HashAlgorithm
		{
			get { return FHashAlgorithm; }
			set { FHashAlgorithm = value; }
		}

		protected internal byte[] FHashAlgorithmParams;

		/// <summary>
		/// Setters copy the array; the getters return the stored arrays, not copies.
		/// </summary>
		protected internal void SetHashAlgorithmParams(byte[] V)
		{
			FHashAlgorithmParams = CloneArray(V);
		}

		// Should contain the raw ASN.1-encoded value of the algorithm parameters. Will generally be empty.
		public byte[] HashAlgorithmParams
		{
			get { return FHashAlgorithmParams;}
			set { SetHashAlgorithmParams(value); }
		}

		protected internal byte[] FHashValue;

		protected internal void SetHashValue(byte[] V)
		{
			FHashValue = CloneArray(V);
		}
        
        // Contains the hash value as raw binary data.
        public byte[] HashValue
		{
			get { return FHashValue;}
			set { SetHashValue(value); }
		}
		#endregion
	}

		
	//
	// This class defines a signature policy qualifier.
	// It holds a URI to the signature policy document or a user notice with
	// explicit text, organization name and notice numbers.
	//
	// ASN.1 definition:
	//     SigPolicyQualifier ::= SEQUENCE {
	//         sigPolicyQualifierId  SigPolicyQualifierId,
	//         qualifier             ANY DEFINED  BY sigPolicyQualifierId }
	//
	// The ID determines the ID of the SigPolicyQualifier. Supported IDs are:
	//  - SB_OID_SPQ_URI, the qualifier is a simple string (URI);
	//  - SB_OID_SPQ_UNOTICE, the qualifier is a user notice.
	// Any other qualifier is kept as raw data in CustomData.
	//
	public class TElCMSSigPolicyQualifier : TSBDisposableBase
	{
		private const int SB_ASN1_INTEGER = 2;
		private const int SB_ASN1_OBJECT = 6;
		private const int SB_ASN1_UTF8STRING = 12;
		private const int SB_ASN1_IA5STRING = 22;
		private const int SB_ASN1_VISIBLESTRING = 26;
		private const int SB_ASN1_SEQUENCE = 48;

		private const int cmsInvalidPolicyQualifier = 9234;
		private const string CMSMESSAGES_INVALIDPOLICYQUALIFIER = "Invalid policy qualifier";

		#region Virtual methods
		protected internal void SaveToTag(TElASN1ConstrainedTag Tag)
		{
			byte[] S = null;
			try
			{
				TElASN1SimpleTag tmp;
				TElASN1ConstrainedTag notice, extras, tmp2;

				Tag.TagId = SB_ASN1_SEQUENCE;

				tmp = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
				tmp.TagId = SB_ASN1_OBJECT;

				if (FQualifierType == TSBSigPolicyQualifierType.spqtURI)
				{
					tmp.Content = (byte[])SB_OID_SPQ_URI;
					tmp = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
					tmp.TagId = SB_ASN1_IA5STRING;
					byte[] URIBytes = BytesOfString(FURI);
					tmp.Content = URIBytes;
					ReleaseArray(ref URIBytes);
				}
				else if (FQualifierType == TSBSigPolicyQualifierType.spqtUserNotice)
				{
					tmp.Content = (byte[])SB_OID_SPQ_UNOTICE;
					notice = (TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
					notice.TagId = SB_ASN1_SEQUENCE;
					// The organization/numbers SEQUENCE is written when either part is present, so
					// an empty organization string can still be emitted alongside notice numbers.
					if (!string.IsNullOrEmpty(FOrganization) || (NoticeNumberCount > 0))
					{
						extras = (TElASN1ConstrainedTag)notice.GetField(notice.AddField(true));
						extras.TagId = SB_ASN1_SEQUENCE;
						tmp = (TElASN1SimpleTag)extras.GetField(extras.AddField(false));
						// The same UseUTF8 flag picks the string type for both organization and
						// explicit text; otherwise VisibleString is used.
						if (FUseUTF8)
						{
							tmp.TagId = SB_ASN1_UTF8STRING;
							S = StrToUTF8(FOrganization);
						}
						else
						{
							tmp.TagId = SB_ASN1_VISIBLESTRING;
							S = BytesOfString(FOrganization);
						}

						tmp.Content = S;

						tmp2 = (TElASN1ConstrainedTag)extras.GetField(extras.AddField(true));
						tmp2.TagId = SB_ASN1_SEQUENCE;
						// Notice numbers are written in list order as INTEGERs; an entry never
						// assigned after AddNoticeNumber is still written from the raw list
						// element.
						for (int I = 0, stop = NoticeNumberCount - 1; I <= stop; I++)
						{
							tmp = (TElASN1SimpleTag)tmp2.GetField(tmp2.AddField(false));
							tmp.TagId = SB_ASN1_INTEGER;
							ASN1WriteInteger(tmp, this[I]);
						}
					}
					
					// Explicit text is omitted when empty, so on reload an empty ExplicitText and
					// a missing one look the same.
					if (!string.IsNullOrEmpty(FExplicitText))
					{
						tmp = (TElASN1SimpleTag)notice.GetField(notice.AddField(false));
						if (FUseUTF8)
						{
							tmp.TagId = SB_ASN1_UTF8STRING;
							S = StrToUTF8(FExplicitText);
						}
						else
						{
							tmp.TagId = SB_ASN1_VISIBLESTRING;
							S = BytesOfString(FExplicitText);
						}

						tmp.Content = S;
					}
				}
				else if (FQualifierType == TSBSigPolicyQualifierType.spqtCustom)
				{
					tmp.Content = FID;
					tmp = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
						// CustomData already holds the complete encoded qualifier, header
						// included, as captured on load, so writing a second header here would
						// wrap it twice.
						tmp.WriteHeader = false;
					tmp.Content = FCustomData;
				}
			}
			finally
			{
				ReleaseArray(ref S);
			}
		}

		protected internal void LoadFromTag(TElASN1ConstrainedTag Tag)
		{
			// Clear runs first so fields from a previous load, such as notice numbers, never mix
			// with the new content.
			Clear();

			// Every qualifier must be a two-element SEQUENCE starting with an OID, whatever its
			// type.
			if ((Tag.TagId != SB_ASN1_SEQUENCE) || (Tag.Count != 2) || !Tag.GetField(0).CheckType(SB_ASN1_OBJECT, false))
				throw new EElCMSError((int)cmsInvalidPolicyQualifier, CMSMESSAGES_INVALIDPOLICYQUALIFIER);

			FID = ((TElASN1SimpleTag)Tag.GetField(0)).Content;
			
			if (CompareContent(FID, SB_OID_SPQ_URI))
			{
				if (!Tag.GetField(1).CheckType(SB_ASN1_IA5STRING, false))
					throw new EElCMSError((int)cmsInvalidPolicyQualifier, CMSMESSAGES_INVALIDPOLICYQUALIFIER);
					
				FURI = StringOfBytes(((TElASN1SimpleTag)Tag.GetField(1)).Content);
				FQualifierType = TSBSigPolicyQualifierType.spqtURI;
			}
			else if (CompareContent(FID, SB_OID_SPQ_UNOTICE))
			{
				if (!Tag.GetField(1).CheckType(SB_ASN1_SEQUENCE, true))
					throw new EElCMSError((int)cmsInvalidPolicyQualifier, CMSMESSAGES_INVALIDPOLICYQUALIFIER);

				int index, i, n;
				index = 0;
				TElASN1ConstrainedTag data = (TElASN1ConstrainedTag)Tag.GetField(1);

				// organization
				if ((index < data.Count) && data.GetField(index).IsConstrained)
				{
					if (!data.GetField(index).CheckType(SB_ASN1_SEQUENCE, true))
						throw new EElCMSError((int)cmsInvalidPolicyQualifier, CMSMESSAGES_INVALIDPOLICYQUALIFIER);

					TElASN1ConstrainedTag extras = (TElASN1ConstrainedTag)data.GetField(index);

					// The organization must be a primitive string followed by a SEQUENCE of
					// numbers; its exact string tag is not checked, only whether it is UTF8String.
					if ((extras.Count != 2) || extras.GetField(0).IsConstrained || !(extras.GetField(1).CheckType(SB_ASN1_SEQUENCE, true)))
						throw new EElCMSError((int)cmsInvalidPolicyQualifier, CMSMESSAGES_INVALIDPOLICYQUALIFIER);

					if (extras.GetField(0).TagId == SB_ASN1_UTF8STRING)
						FUseUTF8 = true;
					else
						FUseUTF8 = false;

					if (FUseUTF8)
						FOrganization = UTF8ToStr(((TElASN1SimpleTag)extras.GetField(0)).Content);
					else
						FOrganization = StringOfBytes(((TElASN1SimpleTag)extras.GetField(0)).Content);

					extras = (TElASN1ConstrainedTag)(extras.GetField(1));

					for (i = 0, n = extras.Count - 1; i <= n; i++)
					{
						// Non-INTEGER entries in the notice number list are skipped rather than
						// rejected.
						if (extras.GetField(i).CheckType(SB_ASN1_INTEGER, false))
						{
							int j = AddNoticeNumber();
							this[j] = ASN1ReadInteger((TElASN1SimpleTag)(extras.GetField(i)));
						}
					}
					
					index++;
				}

				// explicit text
				if ((index < data.Count) && !data.GetField(index).IsConstrained)
				{
					if (data.GetField(index).TagId == SB_ASN1_UTF8STRING)
						FUseUTF8 = true;
					else
						FUseUTF8 = false;

					if (FUseUTF8)
						FExplicitText = UTF8ToStr(((TElASN1SimpleTag)data.GetField(index)).Content);
					else
						FExplicitText = StringOfBytes(((TElASN1SimpleTag)data.GetField(index)).Content);
				}
				
				// A user notice with neither organization nor text still loads as spqtUserNotice
				// with empty values.
				FQualifierType = TSBSigPolicyQualifierType.spqtUserNotice;
			}
			else
			{
				// unsupported
				int l = 0;
				// SaveToBuffer is called twice with the length resized in between: the first call
				// reports the needed size in l, the buffer is then sized to it, and the second
				// call writes the encoding into it.
				Tag.GetField(1).SaveToBuffer(ref FCustomData, ref l);
					// Resizing to the length reported by the first SaveToBuffer call lets the
					// second call fit the whole encoded field, header included.
					SetLength(ref FCustomData, l);
				// After this second call, l holds the written length, and the final SetLength
				// trims FCustomData to exactly that many bytes.
				Tag.GetField(1).SaveToBuffer(ref FCustomData, ref l);
					SetLength(ref FCustomData, l);

				FQualifierType = TSBSigPolicyQualifierType.spqtCustom;
			}
		}
		#endregion

		#region Constructors and destructors
		protected internal byte[] FID;

		protected internal int GetNoticeNumberCount()
		{
			int DefaultResult;
			DefaultResult = FNoticeNumbers.Count;
			return DefaultResult;
		}

		protected internal void SetCustomData(byte[] V)
		{
			FCustomData = CloneArray(V);
		}

		protected internal void SetID(byte[] V)
		{
			FID = CloneArray(V);
		}

		public int GetNoticeNumber(int Index)
		{
			int DefaultResult;
			// Index must be in the range 0 to NoticeNumberCount - 1.
			DefaultResult = (int)FNoticeNumbers[Index];
			return DefaultResult;
		}

		public void SetNoticeNumber(int Index, int Value)
		{
			FNoticeNumbers[Index] = (int)Value;
		}

		// Clears the qualifier.
		public void Clear()
		{
			ClearNoticeNumbers();
			FID = new byte[0];
			// A cleared qualifier counts as custom, with an empty ID and empty CustomData.
			FQualifierType = TSBSigPolicyQualifierType.spqtCustom;
			FURI = "";
			FExplicitText = "";
			FOrganization = "";
			FCustomData = new byte[0];
			FUseUTF8 = false;
		}

		public TElCMSSigPolicyQualifier()
		{
			FQualifierType = TSBSigPolicyQualifierType.spqtCustom;
			FNoticeNumbers = new SBLists.ArrayList();
			FUseUTF8 = false;
		}

		public override void Destroy()
		{
			// FreeAndNil takes an object by reference, so the list goes through a local and the
			// nulled result is copied back.
			object NoticeNumbersObj = FNoticeNumbers;
			FreeAndNil(ref NoticeNumbersObj);
			FNoticeNumbers = (SBLists.ArrayList)NoticeNumbersObj;
            ReleaseArrays(ref FID, ref FCustomData);
            ReleaseString(ref FURI);
            ReleaseString(ref FExplicitText);
            ReleaseString(ref FOrganization);
            base.Destroy();
		}
		
		// Adds a notice number the qualifier. Returns the index of the notice number.
		public int AddNoticeNumber()
		{
			int DefaultResult;
			// The new slot holds null until a number is assigned through the indexer; reading it
			// before then fails on the int cast.
			DefaultResult = FNoticeNumbers.Add(null);
			return DefaultResult;
		}

		// Removes the notice number with given index.
		public void RemoveNoticeNumber(int Index)
		{
			FNoticeNumbers.RemoveAt((int)Index);
		}

		// Removes all notice numbers.
		public void ClearNoticeNumbers()
		{
			FNoticeNumbers.Clear();
		}
		#endregion

		#region Properties
		
		// ID property specifies the ID of the qualifier, qualifier ID. It must use dotted
		// notation and expresses an ASN.1 OID.
		public byte[] ID
		{
			get { return FID;}
			set { SetID(value); }
		}

		protected internal TSBSigPolicyQualifierType FQualifierType;

		public TSBSigPolicyQualifierType QualifierType
		{
			get { return FQualifierType;}
			set { FQualifierType = value; }
		}

		protected internal string FURI;

		// For a URI qualifier,
		// this property may contain the URL pointing to the policy document.
		public string URI
		{
			get { return FURI;}
			set { FURI = value; }
		}

		protected internal string FExplicitText;

		// For a user notice qualifier,
		// this property may contain the explicit text of the notice.
		public string ExplicitText
		{
			get { return FExplicitText;}
			set { FExplicitText = value; }
		}

		protected internal string FOrganization;

		// For a user notice qualifier,
		// this property may contain the organization displayed with the notice.
		public string Organization
		{
			get { return FOrganization;}
			set { FOrganization = value; }
		}

		protected internal SBLists.ArrayList FNoticeNumbers;

		[System.Runtime.CompilerServices.IndexerName("NoticeNumbers")]
		public int this[int Index]
		{
			get { return GetNoticeNumber(Index); }
			set { SetNoticeNumber(Index, value); }
		}

		public int NoticeNumberCount { get { return GetNoticeNumberCount(); } }	

		// This property contains raw value of the qualifier.
		//
		protected internal byte[] FCustomData;

		public byte[] CustomData
		{
			get { return FCustomData;}
			set { SetCustomData(value); }
		}

		protected internal bool FUseUTF8;

		public bool UseUTF8
		{
			get { return FUseUTF8;}
			set { FUseUTF8 = value; }
		}
		#endregion
	}
}
