/*
 * Encodes and decodes four CMS attribute values as DER: the SigningCertificate list of certificate
 * identifiers, a signature policy store, a list of certificate references and a list of revocation
 * references. Each class overrides GetObjectID, GetValue and SetValue of TElCMSProperty. Three of
 * the classes keep their decoded items in a list of child objects, and the policy store keeps them
 * in plain fields. SetValue parses a buffer into those items and clears FRecalculateValue, while
 * the list mutators and field setters set it. As a result, GetValue rebuilds an ASN.1 tree only
 * after a change and otherwise returns the cached FValue.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;

namespace SBCMS {
			/// <summary>
    ///  This class represents the SigningCertificate attribute defined in RFC2634.
    /// </summary>
	public class TElCMSSigningCertificate: TElCMSProperty {
		/// <summary>
		/// Owns its TElCMSSignerIdentifier entries: Clear, ClearCertIDs, RemoveCertID and Destroy
		/// call Free on them, so an entry must not also be held and freed elsewhere.
		/// </summary>
		protected internal SBLists.ArrayList FCertIDs;
		/// <summary>
		/// Chooses both the attribute OID and the identifier form each entry uses when encoding and
		/// decoding. The constructor sets it to the ESS v1 form.
		/// </summary>
		protected internal TSBCMSSigningCertificateType FSigningCertificateType;

		/// <summary>
		/// Only sctESSSigningCertificate maps to the v1 OID; sctESSSigningCertificateV2 and any
		/// other value fall to the default branch and yield the v2 OID.
		/// </summary>
		protected internal override byte[] GetObjectID() {
			byte[] Result;
			switch (FSigningCertificateType) {
				case TSBCMSSigningCertificateType.sctESSSigningCertificate:
					Result = (byte[])((object)SBConstants.__Global.SB_OID_SIGNING_CERTIFICATE);
					break;
				default:
					Result = (byte[])((object)SBConstants.__Global.SB_OID_SIGNING_CERTIFICATEV2);
					break;
			}
			return Result;
		}

		protected internal override byte[] GetValue() {
			byte[] Result = default(byte[]);
			SBASN1Tree.TElASN1ConstrainedTag Tag;
            SBASN1Tree.TElASN1ConstrainedTag CertIDListTag;
			SBASN1Tree.TElASN1SimpleTag SimpleTag;
			int I;
			byte[] ValueArr;
			int Len;
			// The list mutators set FRecalculateValue and SetValue clears it; while it is clear,
			// the cached FValue is returned without building a tree.
			if (FRecalculateValue) {
				Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
				try {
					// 48 is the DER SEQUENCE tag. The outer SEQUENCE wraps a nested SEQUENCE
					// holding the certificate identifiers, and no policies element is written
					// after it.
					Tag.TagId = 48;
					CertIDListTag = ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
					CertIDListTag.TagId = 48;
                    for (I = 0; I <= CertIDCount - 1; I ++) {
						// The identifier type is taken from the attribute type on every encode, so
						// existing entries follow SigningCertificateType: ESS v1 gives
						// sitESSCertID, ESS v2 gives sitESSCertIDV2, and anything else gives
						// sitOtherCertID.
						if (FSigningCertificateType == TSBCMSSigningCertificateType.sctESSSigningCertificate) 
							this[I].SignerIdentifierType = TSBCMSSignerIdentifierType.sitESSCertID;  
						else if (FSigningCertificateType == TSBCMSSigningCertificateType.sctESSSigningCertificateV2) 
							this[I].SignerIdentifierType = TSBCMSSignerIdentifierType.sitESSCertIDV2;  
						else
							this[I].SignerIdentifierType = TSBCMSSignerIdentifierType.sitOtherCertID;

						ValueArr = this[I].Save();
						SimpleTag = ((SBASN1Tree.TElASN1SimpleTag)(CertIDListTag.GetField(CertIDListTag.AddField(false))));
						// With WriteHeader off, the simple tag emits its content as is, so the
						// complete encoding returned by Save becomes one element of the list.
						SimpleTag.WriteHeader = false;
						SimpleTag.Content = ValueArr;
						SBUtils.__Global.ReleaseArray(ref ValueArr);
					}
					// Two-pass save: with Len at 0 the first call reports the size needed,
					// SetLength sizes the buffer, the second call writes into it, and the last
					// SetLength trims to the written length. For example, a 45-byte encoding gives
					// Len 45, then a 45-byte array, then the bytes.
					Len = 0;
					Tag.SaveToBuffer(ref Result, ref Len);
					SBUtils.__Global.SetLength(ref Result, Len);
					Tag.SaveToBuffer(ref Result, ref Len);
					SBUtils.__Global.SetLength(ref Result, Len);
				}
				finally
				{
					object argobj = Tag;
					SBUtils.__Global.FreeAndNil(ref argobj);
					Tag = (SBASN1Tree.TElASN1ConstrainedTag)argobj;
				}
				FValue = SBUtils.__Global.CloneArray(Result);
			}
			else {
				Result = SBUtils.__Global.CloneArray(FValue);
			}
			return Result;
		}

		protected internal override void SetValue(byte[] Value) {
            SBASN1Tree.TElASN1ConstrainedTag Tag;
            SBASN1Tree.TElASN1ConstrainedTag CertIDListTag;
			int I;
			int J;
			int Len;
			byte[] ValueArr = null;
			// Clear frees the current entries and sets FRecalculateValue. The flag stays set if
			// parsing throws below and is cleared only after a complete parse.
			Clear();
			base.SetValue(Value);
			Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try {
				// Value must decode to exactly one top-level element, and that element must be a
				// SEQUENCE; anything else raises error 9239.
				if (!Tag.LoadFromBuffer(Value)) {
					throw new EElCMSError(9239, "Invalid signing certificate");
				}
				if ((Tag.Count != 1) || (!Tag.GetField(0).CheckType(48, true ))) {
					throw new EElCMSError(9239, "Invalid signing certificate");
				}
				CertIDListTag = ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(0)));
				// The SigningCertificate SEQUENCE must hold one or two fields, and the first must
				// be the certificate list SEQUENCE. A second field is accepted but not read.
				if ((CertIDListTag.Count < 1) || (CertIDListTag.Count > 2) || (!CertIDListTag.GetField(0).CheckType(48, true ))) {
					throw new EElCMSError(9239, "Invalid signing certificate");
				} 
				CertIDListTag = ((SBASN1Tree.TElASN1ConstrainedTag)(CertIDListTag.GetField(0)));
				for (I = 0; I <= CertIDListTag.Count - 1; I ++) {
					// Each list element is serialized back to bytes with the same two-pass sizing,
					// so Load receives that element's full encoding.
					Len = 0;
					CertIDListTag.GetField(I).SaveToBuffer(ref ValueArr, ref Len);
					SBUtils.__Global.SetLength(ref ValueArr, Len);
					CertIDListTag.GetField(I).SaveToBuffer(ref ValueArr, ref Len);
					SBUtils.__Global.SetLength(ref ValueArr, Len);
					J = AddCertID();
					// The form used to parse each entry comes from SigningCertificateType, not
					// from the bytes, so that property has to be set before the value is assigned.
					if (this.SigningCertificateType == TSBCMSSigningCertificateType.sctESSSigningCertificate) 
						this[J].FSignerIdentifierType = TSBCMSSignerIdentifierType.sitESSCertID;  
					else if (this.SigningCertificateType == TSBCMSSigningCertificateType.sctESSSigningCertificateV2) 
						this[J].FSignerIdentifierType = TSBCMSSignerIdentifierType.sitESSCertIDV2;
					else 
						this[J].FSignerIdentifierType = TSBCMSSignerIdentifierType.sitOtherCertID;
					try {
						this[J].Load(ValueArr);
					}
                    catch (System.Exception E)
                    {
						// When DefaultExceptionHandler returns true, the load error propagates.
						// Otherwise the bad entry is removed and parsing goes on with the next
						// element. Removing J is safe because J is the index just returned by
						// AddCertID, the last one in the list.
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
							throw;
						RemoveCertID(J);
					}
					SBUtils.__Global.ReleaseArray(ref ValueArr);
				}
			}
			finally
			{
				object argobj = Tag;
				SBUtils.__Global.FreeAndNil(ref argobj);
				Tag = (SBASN1Tree.TElASN1ConstrainedTag)argobj;
			}
			// Marks the parsed entries as current, so GetValue returns the cached FValue instead
			// of encoding them again.
			FRecalculateValue = false;
		}

		protected internal int GetCertIDCount() {
			int Result = FCertIDs.Count;
			return Result;
		}

		public TElCMSSignerIdentifier GetCertID(int Index) {
			TElCMSSignerIdentifier Result = FCertIDs[Index] as TElCMSSignerIdentifier;
			return Result;
		}

		public TElCMSSigningCertificate() {
			FCertIDs = new SBLists.ArrayList();
			FSigningCertificateType = TSBCMSSigningCertificateType.sctESSSigningCertificate;
		}

		/// <summary>
		/// Entries are freed through Clear before the list itself is freed and set to null, and the
		/// base class is destroyed last.
		/// </summary>
		public override void Destroy() {
			Clear();
            object o = FCertIDs;
			SBUtils.__Global.FreeAndNil(ref o);
            FCertIDs = (SBLists.ArrayList)o;
            base.Destroy();
        }

		public void Clear() {
			int I;
			// Visits indexes 0 through Count-1. For example, Count 3 gives stmp1 = 2, which is
			// raised to 3 as the exclusive end, so the loop visits 0, 1 and 2. An empty list skips
			// the loop.
			int stmp1 = FCertIDs.Count - 1;
			I = 0;
			if (I <= stmp1) {
				stmp1++;
				do {
					(FCertIDs[I] as TElCMSSignerIdentifier).Free();
					I ++;
				} while ( I != stmp1);
			}
			FCertIDs.Clear();
			FRecalculateValue = true;
		}

		public int AddCertID() {
			int Result = FCertIDs.Add(new TElCMSSignerIdentifier());
			FRecalculateValue = true;
			return Result;
		}

		public void RemoveCertID(int Index) {
			(FCertIDs[Index] as TElCMSSignerIdentifier).Free();
			FCertIDs.RemoveAt(Index);
			FRecalculateValue = true;
		}

		/// <summary>
		/// Does the same work as Clear: frees every entry, empties the list and marks the value for
		/// encoding.
		/// </summary>
		public void ClearCertIDs() {
			int I;
			int stmp2 = FCertIDs.Count - 1;
			I = 0;
			if (I <= stmp2) {
				stmp2++;
				do {
					(FCertIDs[I] as TElCMSSignerIdentifier).Free();
					I ++;
				} while ( I != stmp2);
			}
			FCertIDs.Clear();
			FRecalculateValue = true;
		}

		/// <summary>
		/// Only the first entry is compared with Cert, and an empty list yields false.
		/// </summary>
		public bool Corresponds(SBX509.TElX509Certificate Cert) {
			bool Result;
			if (FCertIDs.Count > 0) 
				Result = (FCertIDs[0] as TElCMSSignerIdentifier).Corresponds(Cert);  
			else
				Result = false;
			return Result;
		}

		/// <summary>
		/// Read-only indexer, published under the name CertIDs; the index is passed straight to the
		/// list.
		/// </summary>
		[IndexerName("CertIDs")]
		public TElCMSSignerIdentifier this[int Index] { 
			get {
					return GetCertID(Index);
			}
		}

		public int CertIDCount { 
			get {
					return GetCertIDCount();
			}
		}

		public TSBCMSSigningCertificateType SigningCertificateType { 
			get {
					return FSigningCertificateType;
			}
			set {
					FSigningCertificateType = value;
			}
		}


	} // end class TElCMSSigningCertificate


	/// <summary>
    ///  This class represents the SignaturePolicyStore property.
    /// </summary>
    public class TElCMSSignaturePolicyStore : TElCMSProperty {
		/// <summary>
		/// Encoded as the document specification when it is non-empty; otherwise FDocSpecURI is
		/// encoded in its place.
		/// </summary>
		protected internal byte[] FDocSpecOID;
		protected internal string FDocSpecURI;
		protected internal byte[] FEncodedPolicyDocument;
		protected internal string FPolicyLocalURI;
		/// <summary>
		/// pstDocument makes GetValue encode FEncodedPolicyDocument, and any other value makes it
		/// encode FPolicyLocalURI.
		/// </summary>
		protected internal TSBCMSSignaturePolicyStoreType FPolicyStoreType;

		protected internal override byte[] GetObjectID() {
			byte[] Result = (byte[])((object)SBConstants.__Global.SB_OID_SIGNATURE_POLICY_STORE);
			return Result;
		}

		protected internal override byte[] GetValue() {
			byte[] Result = default(byte[]);
            SBASN1Tree.TElASN1ConstrainedTag Tag;
			SBASN1Tree.TElASN1SimpleTag SimpleTag;
			int Len;
			if (FRecalculateValue) {
				Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
				try {
					// Builds a SEQUENCE of exactly two primitive fields: first the document
					// specification, then either the policy document or its local URI.
					Tag.TagId = 48;
					SimpleTag = ((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false))));
					// A null or zero-length FDocSpecOID counts as absent, so FDocSpecURI is
					// written as an IA5String (tag 22) in UTF-8, even when it is empty.
					if (FDocSpecOID == null ? 0 != 0 : FDocSpecOID.Length > 0){
						SimpleTag.TagId = 6;
						SimpleTag.Content = FDocSpecOID;
					}
					else {
						SimpleTag.TagId = 22;
						SimpleTag.Content = SBStrUtils.__Global.StrToUTF8(FDocSpecURI);
					}
					SimpleTag = ((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false))));
					// Tag 4 is OCTET STRING and carries the document bytes; any other store type
					// writes the local URI as tag 22.
					if (FPolicyStoreType == TSBCMSSignaturePolicyStoreType.pstDocument) {
						SimpleTag.TagId = 4;
						SimpleTag.Content = FEncodedPolicyDocument;
					}
					else {
						SimpleTag.TagId = 22;
						SimpleTag.Content = SBStrUtils.__Global.StrToUTF8(FPolicyLocalURI);
					}
					Len = 0;
					Tag.SaveToBuffer(ref Result, ref Len);
					SBUtils.__Global.SetLength(ref Result, Len);
					// Uses the same two-pass sizing as the signing-certificate encoder.
					Tag.SaveToBuffer(ref Result, ref Len);
					SBUtils.__Global.SetLength(ref Result, Len);
				}
				finally
				{
					object argobj = Tag;
					SBUtils.__Global.FreeAndNil(ref argobj);
					Tag = (SBASN1Tree.TElASN1ConstrainedTag)argobj;
				}
				FValue = SBUtils.__Global.CloneArray(Result);
			}
			else {
				Result = SBUtils.__Global.CloneArray(FValue);
			}
			return Result;
		}

		protected internal override void SetValue(byte[] Value) {
			SBASN1Tree.TElASN1ConstrainedTag ParentTag, SSSTag;
			// The fields are reset to the constructor defaults first, so anything not found in
			// Value stays empty and the type stays pstDocument.
			FPolicyStoreType = TSBCMSSignaturePolicyStoreType.pstDocument;
			FDocSpecURI = "";
			FPolicyLocalURI = "";
			FDocSpecOID = SBUtils.__Global.EmptyArray();
			FEncodedPolicyDocument = SBUtils.__Global.EmptyArray();
			base.SetValue(Value);
			ParentTag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try {
				// If the buffer does not parse, no error is raised: the defaults remain and
				// FRecalculateValue is still cleared at the end.
				if (ParentTag.LoadFromBuffer(Value)) {
					if ((ParentTag.Count != 1) || (!ParentTag.GetField(0).CheckType(48, true ))) {
						throw new EElCMSError(9290, "Invalid Signature Policy Store");
					}
					bool stmp3 = false;
					SSSTag = ((SBASN1Tree.TElASN1ConstrainedTag)(ParentTag.GetField(0)));
					// Only a SEQUENCE of exactly two primitive fields is accepted. Any other shape
					// leaves stmp3 false and raises error 9290.
					if ((SSSTag.Count == 2) && (!SSSTag.GetField(0).IsConstrained) && (!SSSTag.GetField(1).IsConstrained)) {
						// A first field tagged OID (6) fills FDocSpecOID, tag 22 fills
						// FDocSpecURI, and any other tag sets neither.
						if (SSSTag.GetField(0).CheckType(6, false )) 
							FDocSpecOID = SBUtils.__Global.CloneArray(((SBASN1Tree.TElASN1SimpleTag)(SSSTag.GetField(0))).Content);  
						else if (SSSTag.GetField(0).CheckType(22, false )) 
							FDocSpecURI = SBStrUtils.__Global.UTF8ToStr(((SBASN1Tree.TElASN1SimpleTag)(SSSTag.GetField(0))).Content);
						// Only an OCTET STRING is read as a stored document; a second field with
						// any other tag is decoded as a UTF-8 local URI and switches the type to
						// pstURI.
						if (SSSTag.GetField(1).CheckType(4, false )) {
							FPolicyStoreType = TSBCMSSignaturePolicyStoreType.pstDocument;
							FEncodedPolicyDocument = SBUtils.__Global.CloneArray(((SBASN1Tree.TElASN1SimpleTag)(SSSTag.GetField(1))).Content);
						}
						else {
							FPolicyStoreType  = TSBCMSSignaturePolicyStoreType.pstURI;
							FPolicyLocalURI = SBStrUtils.__Global.UTF8ToStr(((SBASN1Tree.TElASN1SimpleTag)(SSSTag.GetField(1))).Content);
						}
						stmp3 = true;
					}
					if (!stmp3) {
						throw new EElCMSError(9290, "Invalid Signature Policy Store");
					}
				}
			}
			finally
			{
				object argobj1 = ParentTag;
				SBUtils.__Global.FreeAndNil(ref argobj1);
				ParentTag = (SBASN1Tree.TElASN1ConstrainedTag)argobj1;
			}
			FRecalculateValue = false;
		}

		/// <summary>
		/// Each setter marks the value for encoding so the next GetValue reflects the change.
		/// </summary>
		protected internal void SetDocSpecOID(byte[] Value) {
			FDocSpecOID = SBUtils.__Global.CloneArray(Value);
			FRecalculateValue = true;
		}

		protected internal void SetDocSpecURI(string Value) {
			FDocSpecURI = Value;
			FRecalculateValue = true;
		}

		protected internal void SetEncodedPolicyDocument(byte[] Value) {
			FEncodedPolicyDocument = SBUtils.__Global.CloneArray(Value);
			FRecalculateValue = true;
		}

		protected internal void SetPolicyLocalURI(string Value) {
			FPolicyLocalURI = Value;
			FRecalculateValue = true;
		}

		public TElCMSSignaturePolicyStore() {
			FPolicyStoreType = TSBCMSSignaturePolicyStoreType.pstDocument;
			FDocSpecURI = "";
			FPolicyLocalURI = "";
			FDocSpecOID = SBUtils.__Global.EmptyArray();
			FEncodedPolicyDocument = SBUtils.__Global.EmptyArray();
		}

		public override void Destroy() {
			SBUtils.__Global.ReleaseString(ref FDocSpecURI);
			SBUtils.__Global.ReleaseString(ref FPolicyLocalURI);
			SBUtils.__Global.ReleaseArray(ref FDocSpecOID);
			SBUtils.__Global.ReleaseArray(ref FEncodedPolicyDocument);
			base.Destroy();
		}

		public void Clear() {
			FPolicyStoreType = TSBCMSSignaturePolicyStoreType.pstDocument;
			FDocSpecURI = "";
			FPolicyLocalURI = "";
			FDocSpecOID = SBUtils.__Global.EmptyArray();
			FEncodedPolicyDocument = SBUtils.__Global.EmptyArray();
		}

		public byte[] DocSpecOID { 
			get {
					return FDocSpecOID;
			}
			set {
					SetDocSpecOID(value);
			}
		}

		public string DocSpecURI { 
			get {
					return FDocSpecURI;
			}
			set {
					SetDocSpecURI(value);
			}
		}

		public byte[] EncodedPolicyDocument { 
			get {
					return FEncodedPolicyDocument;
			}
			set {
					SetEncodedPolicyDocument(value);
			}
		}

		public string PolicyLocalURI { 
			get {
					return FPolicyLocalURI;
			}
			set {
					SetPolicyLocalURI(value);
			}
		}

		public TSBCMSSignaturePolicyStoreType PolicyStoreType { 
			get {
					return FPolicyStoreType;
			}
			set {
					FPolicyStoreType = value;
			}
		}

    } // end class TElCMSSignaturePolicyStore

    /// <summary>
    ///  This class represents CertificateRefs attribute defined in RFC3126.
    /// </summary>
	public class TElCMSCertificateRefs: TElCMSProperty {
		/// <summary>
		/// Owns its TElCMSSignerIdentifier entries, which Remove, Clear and Destroy free.
		/// </summary>
		protected internal SBLists.ArrayList FList;

		protected internal override byte[] GetObjectID() {
			byte[] Result = (byte[])((object)SBConstants.__Global.SB_OID_CERTIFICATE_REFS);
			return Result;
		}

		protected internal override byte[] GetValue() {
			byte[] Result = default(byte[]);
			SBASN1Tree.TElASN1ConstrainedTag Tag;
			SBASN1Tree.TElASN1SimpleTag SimpleTag;
			int I, Len;
			if (FRecalculateValue) {
				Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
				try {
					// The outer SEQUENCE's elements are the entries' own encodings, inserted
					// unchanged because WriteHeader is off.
					Tag.TagId = 48;
					for (I = 0; I <= CertIDCount - 1; I ++) {
						SimpleTag = ((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false))));
						SimpleTag.WriteHeader = false;
						// Every entry is set to sitOtherCertID before Save, whatever type it had
						// before, so all references are encoded in that one form.
						this.GetCertIDs(I).SignerIdentifierType = TSBCMSSignerIdentifierType.sitOtherCertID;
						SimpleTag.Content = this.GetCertIDs(I).Save();
					}
					Len = 0;
					// Uses the same two-pass sizing as the other encoders in this file.
					Tag.SaveToBuffer(ref Result, ref Len);
					SBUtils.__Global.SetLength(ref Result, Len);
					Tag.SaveToBuffer(ref Result, ref Len);
					SBUtils.__Global.SetLength(ref Result, Len);
				}
				finally
				{
					object argobj = Tag;
					SBUtils.__Global.FreeAndNil(ref argobj);
					Tag = (SBASN1Tree.TElASN1ConstrainedTag)argobj;
				}
				FValue = SBUtils.__Global.CloneArray(Result);
			}
			else {
				Result = SBUtils.__Global.CloneArray(FValue);
			}
			return Result;
		}

		protected internal override void SetValue(byte[] Value) {
			SBASN1Tree.TElASN1ConstrainedTag ParentTag, CertIDTag;
			int i, Len;
			int Ind;
			// ValueArr is reused for every element and released once, in the finally block.
			byte[] ValueArr = SBUtils.__Global.EmptyArray();
			Clear();
			base.SetValue(Value);
			ParentTag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try {
				if (!ParentTag.LoadFromBuffer(Value)) {
					throw new EElCMSError(9217, "Invalid certificate references");
				}
				// Value must decode to a single SEQUENCE, otherwise error 9217 is raised. An empty
				// SEQUENCE yields an empty list.
				if ((ParentTag.Count != 1) || (!ParentTag.GetField(0).CheckType(48, true ))) {
					throw new EElCMSError(9217, "Invalid certificate references");
				}
				CertIDTag = ((SBASN1Tree.TElASN1ConstrainedTag)(ParentTag.GetField(0)));
				for (i = 0; i <= CertIDTag.Count - 1; i ++) {
					Len = 0;
					// Each element is serialized back to its full encoding with two-pass sizing so
					// Load can parse it.
					CertIDTag.GetField(i).SaveToBuffer(ref ValueArr, ref Len);
					SBUtils.__Global.SetLength(ref ValueArr, Len);
					CertIDTag.GetField(i).SaveToBuffer(ref ValueArr, ref Len);
					SBUtils.__Global.SetLength(ref ValueArr, Len);

					Ind = Add();
					try {
						// The type is set before Load so each element is parsed as sitOtherCertID,
						// the same form GetValue writes.
						this[Ind].SignerIdentifierType = TSBCMSSignerIdentifierType.sitOtherCertID;
						this[Ind].Load(ValueArr);
					}
                    catch (System.Exception E)
                    {
						// Follows the same rule as the signing-certificate parser: the error is
						// rethrown if DefaultExceptionHandler says so; otherwise the entry just
						// added, which is always the last one, is removed.
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
							throw;
						Remove(Ind);
					}
				}
			}
			finally
			{
				object argobj = ParentTag;
				SBUtils.__Global.FreeAndNil(ref argobj);
				ParentTag = (SBASN1Tree.TElASN1ConstrainedTag)argobj;
				SBUtils.__Global.ReleaseArray(ref ValueArr);
			}
			// Lets GetValue return the cached FValue until the list changes.
			FRecalculateValue = false;
		}

		protected internal int GetCertIDCount() {
			int Result = FList.Count;
			return Result;
		}

		public TElCMSSignerIdentifier GetCertIDs(int Index) {
			TElCMSSignerIdentifier Result = FList[Index] as TElCMSSignerIdentifier;
			return Result;
		}

		public TElCMSCertificateRefs() {
			FList = new SBLists.ArrayList();
		}

		public override void Destroy() {
			Clear();
            object o = FList;
			SBUtils.__Global.FreeAndNil(ref o);
            FList = (SBLists.ArrayList)o;
            base.Destroy();
        }

		public int Add() {
			int Result = FList.Add(new TElCMSSignerIdentifier());
			FRecalculateValue = true;
			return Result;
		}

		public void Remove(int Index) {
			(FList[Index] as TElCMSSignerIdentifier).Free();
			FList.RemoveAt(Index);
			FRecalculateValue = true;
		}

		/// <summary>
		/// Frees each entry and then empties the list; for example, two entries free indexes 0 and
		/// 1. Sets FRecalculateValue even when the list was already empty.
		/// </summary>
		public void Clear() {
			int I;
			int stmp4 = FList.Count - 1;
			I = 0;
			if (I <= stmp4) {
				stmp4++;
				do {
					(FList[I] as TElCMSSignerIdentifier).Free();
					I ++;
				} while ( I != stmp4);
			}
			FList.Clear();
			FRecalculateValue = true;
		}

		[IndexerName("CertIDs")]
		public TElCMSSignerIdentifier this[int Index] { 
			get {
					return GetCertIDs(Index);
			}
		}

		public int CertIDCount { 
			get {
					return GetCertIDCount();
			}
		}

    } // end class TElCMSCertificateRefs

    /// <summary>
    ///  This class represents RevocationRefs attribute defined in RFC3126.
    /// </summary>
    public class TElCMSRevocationRefs : TElCMSProperty {
		protected internal SBLists.ArrayList FList;
		/// <summary>
		/// Passed unchanged, together with FWriteMode, to each entry's SaveToTag. The constructor
		/// sets it to false and FWriteMode to rrwmWriteAll, and decoding reads neither value.
		/// </summary>
		protected internal bool FAddASN1ExplicitTagsForEmptyRecords;
		protected internal TSBCMSRevocationRefsWriteMode FWriteMode;

		protected internal override byte[] GetObjectID() {
			byte[] Result = (byte[])((object)SBConstants.__Global.SB_OID_REVOCATION_REFS);
			return Result;
		}

		protected internal override byte[] GetValue() {
			byte[] Result = default(byte[]);
			SBASN1Tree.TElASN1ConstrainedTag Tag, RecordTag;
			int I, Len;
			if (FRecalculateValue) {
				Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
				try {
					Tag.TagId = 48;
					// Each reference writes itself into its own constrained child of the outer
					// SEQUENCE, so the layout of each record is decided by
					// TElCMSRevocationRef.SaveToTag.
					for (I = 0; I <= RefCount - 1; I ++) {
						RecordTag = ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
						this[I].SaveToTag(RecordTag, FAddASN1ExplicitTagsForEmptyRecords, FWriteMode);
					}
					Len = 0;
					Tag.SaveToBuffer(ref Result, ref Len);
					SBUtils.__Global.SetLength(ref Result, Len);
					// Uses the same two-pass sizing as the other encoders in this file.
					Tag.SaveToBuffer(ref Result, ref Len);
					SBUtils.__Global.SetLength(ref Result, Len);
				}
				finally
				{
					object argobj = Tag;
					SBUtils.__Global.FreeAndNil(ref argobj);
					Tag = (SBASN1Tree.TElASN1ConstrainedTag)argobj;
				}
				FValue = SBUtils.__Global.CloneArray(Result);
			}
			else {
				Result = SBUtils.__Global.CloneArray(FValue);
			}
			return Result;
		}

		protected internal override void SetValue(byte[] Value) {
			SBASN1Tree.TElASN1ConstrainedTag ParentTag, RecordTag;
			int i, j;
			Clear();
			base.SetValue(Value);
			ParentTag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try {
				if (!ParentTag.LoadFromBuffer(Value)) {
					throw new EElCMSError(9218, "Invalid revocation references");
				}
				// Value must decode to a single SEQUENCE, otherwise error 9218 is raised.
				if ((ParentTag.Count != 1) || (!ParentTag.GetField(0).CheckType(48, true ))) {
					throw new EElCMSError(9218, "Invalid revocation references");
				}
				RecordTag = ((SBASN1Tree.TElASN1ConstrainedTag)(ParentTag.GetField(0)));
				for (i = 0; i <= RecordTag.Count - 1; i ++) {
					// Only constrained children are loaded, and primitive children are skipped
					// without an error. An exception from LoadFromTag is not caught here. It
					// propagates and leaves the entries already added in the list, including the
					// failing one.
					if (RecordTag.GetField(i).IsConstrained) {
						j = Add();
						this[j].LoadFromTag(((SBASN1Tree.TElASN1ConstrainedTag)(RecordTag.GetField(i))));
					}
				}
			}
			finally
			{
				object argobj = ParentTag;
				SBUtils.__Global.FreeAndNil(ref argobj);
				ParentTag = (SBASN1Tree.TElASN1ConstrainedTag)argobj;
			}
			// Lets GetValue return the cached FValue until the list changes.
			FRecalculateValue = false;
		}

		protected internal int GetRefCount() {
			int Result = FList.Count;
			return Result;
		}

		public TElCMSRevocationRef GetRevocationRef(int Index) {
			TElCMSRevocationRef Result = FList[Index] as TElCMSRevocationRef;
			return Result;
		}

		public TElCMSRevocationRefs() {
			FList = new SBLists.ArrayList();
			FWriteMode = TSBCMSRevocationRefsWriteMode.rrwmWriteAll;
			FAddASN1ExplicitTagsForEmptyRecords = false;
		}

		public override void Destroy() {
			Clear();
            object o = FList;
			SBUtils.__Global.FreeAndNil(ref o);
            FList = (SBLists.ArrayList)o;
            base.Destroy();
        }

		public int Add() {
			int Result = FList.Add(new TElCMSRevocationRef());
			FRecalculateValue = true;
			return Result;
		}

		public void Remove(int Index) {
			(FList[Index] as TElCMSRevocationRef).Free();
			FList.RemoveAt(Index);
			FRecalculateValue = true;
		}

		/// <summary>
		/// Frees each entry from index 0 up to Count-1, empties the list and marks the value for
		/// encoding. An empty list skips the loop.
		/// </summary>
		public void Clear() {
			int I;
			int stmp5 = FList.Count - 1;
			I = 0;
			if (I <= stmp5) {
				stmp5++;
				do {
					(FList[I] as TElCMSRevocationRef).Free();
					I ++;
				} while ( I != stmp5);
			}
			FList.Clear();
			FRecalculateValue = true;
		}

		/// <summary>
		/// Read-only indexer, published under the name Refs; the index is passed straight to the
		/// list.
		/// </summary>
		[IndexerName("Refs")]
		public TElCMSRevocationRef this[int Index] { 
			get {
					return GetRevocationRef(Index);
			}
		}

		public int RefCount { 
			get {
					return GetRefCount();
			}
		}

		public bool AddASN1ExplicitTagsForEmptyRecords { 
			get {
					return FAddASN1ExplicitTagsForEmptyRecords;
			}
			set {
					FAddASN1ExplicitTagsForEmptyRecords = value;
			}
		}

		public TSBCMSRevocationRefsWriteMode WriteMode { 
			get {
					return FWriteMode;
			}
			set {
					FWriteMode = value;
			}
		}

    } // end class TElCMSRevocationRefs

} // SBCMS
