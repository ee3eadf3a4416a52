/*
 * Models a CMC status information v2 control and encodes it as an ASN.1 SEQUENCE with these parts:
 * an INTEGER status, a SEQUENCE of body part references, an optional UTF8String text, and at most
 * one of three detail forms. The detail is an INTEGER fail code, a pending token and time, or an
 * extended OID plus value. SaveToBuffer builds that tree from the fields. LoadFromBuffer validates
 * and parses it and hands the detail element to hrp, which picks hrm, hrn or hro by tag type; each
 * of those sets exactly one of the three Has flags. Destroy frees the references in the list and
 * the detail objects.
 */
using System;

using SBASN1;
using SBASN1Tree;
using SBConstants;
using SBStrUtils;
using SBUtils;
using SBLists;
using SBPKCS10;

namespace SBCMC
{

	public class TElCMCStatusInfoV2Attribute : TElControlAttribute
	{
		protected override byte[] GetOID()
		{
			byte[] result = (byte[])SBConstants.__Global.SB_CMC_OID_STATUS_INFO_V2;
			return result;
		}
		
		private int FCMCStatus;
		/// <summary>
		/// Holds TElBodyPartID or TElBodyPartPath objects; SaveToBuffer encodes only those two
		/// types and skips any other entry, including the nulls that SetBodyListCount appends.
		/// </summary>
		private ArrayList FBodyList;
		private string FStatusString;
		
		/// <summary>
		/// Public setters change these flags independently. When more than one is true,
		/// SaveToBuffer writes only one detail element, preferring fail info, then pending info,
		/// then extended fail info.
		/// </summary>
		bool FHasFailInfo, FHasPendInfo, FHasExtendedFailInfo;
		private int FFailInfo;
		private SBCMC.TElPendInfo FPendInfo;
		private SBCMC.TElExtendedFailInfo FExtendedFailInfo;
		
		private int GetCMCStatus() { int result; result = FCMCStatus; return result; }
		
		private void SetCMSStatus(int Value) { FCMCStatus = Value; }
		
		private TElBodyPartReference GetBodyList(int Index)
		{
			TElBodyPartReference result;
			if (((Index < 0) || (Index >= (FBodyList.Count)))) {
				throw new ArgumentOutOfRangeException((string)("Index out of range"));
			}
			// The as cast yields null for a null slot instead of throwing.
			result = FBodyList[Index] as TElBodyPartReference;
			return result;
		}
		
		private int GetBodyListCount() { int result; result = FBodyList.Count; return result; }
		
		/// <summary>
		/// Resizes by appending nulls or by removing entries from the end. Example: going from 3
		/// entries to 5 gives TMP0 = 1, and the loop adds two nulls; going from 3 to 1 removes two;
		/// equal counts give TMP0 = -1, and nothing happens.
		/// </summary>
		private void SetBodyListCount(int Value)
		{
			int i, TMP0, TMP1;
			if ((Value > (FBodyList.Count))) {
				TMP0 = (Value - FBodyList.Count) - 1;
				i = 0;
				if (i <= TMP0) {
					TMP1 = TMP0 + 1;
					do {
						FBodyList.Add(null);
						i++;
					} while (i != TMP1);
				}
			}
			else {
				TMP0 = ((FBodyList.Count) - Value) - 1;
				i = 0;
				if (i <= TMP0) {
					TMP1 = TMP0 + 1;
					do {
						FBodyList.RemoveAt(((FBodyList.Count) - 1));
						i++;
					} while (i != TMP1);
				}
			}
		}
		
		private string GetStatusString() { string result; result = FStatusString; return result; }
		
		private void SetStatusString(string Value) { FStatusString = Value; }
		
		private bool GetHasPendInfo() { bool result; result = FHasPendInfo; return result; }
		
		private void SetHasPendInfo(bool Value) { FHasPendInfo = Value; }
		
		private bool GetHasFailInfo() { bool result; result = FHasFailInfo; return result; }
		
		private void SetHasFailInfo(bool Value) { FHasFailInfo = Value; }

		private bool GetHasExtendedFailInfo() { bool result; result = FHasExtendedFailInfo; return result; }
		
		private void SetHasExtendedFailInfo(bool Value) { FHasExtendedFailInfo = Value; }
		
		private int GetFailInfo() { int result; result = FFailInfo; return result; }
		
		private void SetFailInfo(int Value) { FFailInfo = Value; }
		
		private SBCMC.TElPendInfo GetPendInfo() { SBCMC.TElPendInfo result; result = FPendInfo; return result; }
		
		private void SetPendInfo(SBCMC.TElPendInfo Value) { FPendInfo = Value; }
		
		private SBCMC.TElExtendedFailInfo GetExtendedFailInfo() { SBCMC.TElExtendedFailInfo result; result = FExtendedFailInfo; return result; }
		
		private void SetExtendedFailInfo(SBCMC.TElExtendedFailInfo Value) { FExtendedFailInfo = Value; }
		
		public TElCMCStatusInfoV2Attribute() 
			: base()
		{
			FCMCStatus = 0;
			FBodyList = new ArrayList();
			FStatusString = "";
			FHasFailInfo = false;
			FHasPendInfo = false;
			FHasExtendedFailInfo = false;
			FFailInfo = 0;
			FPendInfo = null;
			FExtendedFailInfo = null;
		}

		/// <summary>
		/// Frees every reference still in the list before the list itself, then the detail objects,
		/// and only then the base state.
		/// </summary>
		public override void Destroy()
		{
			int i, TMP0;
			TElBodyPartReference Ref;
			TMP0 = ((FBodyList.Count) - 1);
			i = 0;
			if (i <= TMP0) {
				TMP0++;
				do {
					Ref = FBodyList[i] as TElBodyPartReference;
					object TMP0_ = (object)(Ref);
					SBUtils.__Global.FreeAndNil(ref TMP0_);
					Ref = (TElBodyPartReference)(TMP0_);
					i++;
				} while (i != TMP0);
			}
			object TMP1_ = (object)(FBodyList);
			SBUtils.__Global.FreeAndNil(ref TMP1_);
			FBodyList = (ArrayList)(TMP1_);
			if (FPendInfo != null) {
				object TMP2_ = (object)(FPendInfo);
				SBUtils.__Global.FreeAndNil(ref TMP2_);
				FPendInfo = (SBCMC.TElPendInfo)(TMP2_);
			}
			if (FExtendedFailInfo != null) {
				object TMP3_ = (object)(FExtendedFailInfo);
				SBUtils.__Global.FreeAndNil(ref TMP3_);
				FExtendedFailInfo = (SBCMC.TElExtendedFailInfo)(TMP3_);
			}
			base.Destroy();
		}

		public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			bool result;
			TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
			try {
				Tag.TagId = 48;
				TElASN1SimpleTag CMCStatus = (TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
				SBASN1Tree.__Global.ASN1WriteInteger(CMCStatus, FCMCStatus);
				// An empty list is rejected after the status child has been added; the partly
				// built tag is still released by the finally block.
				if ((FBodyList.Count) == 0) {
					throw new EElCertificateRequestError((string)("BodyList property should contain at least one value"));
				}
				// BodyList here is the encoded SEQUENCE of references; this variable and CMCStatus
				// are reused further down for unrelated child tags.
				TElASN1ConstrainedTag BodyList = (TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
				BodyList.TagId = 48;
				int i, TMP0;
				object Idx;
				TMP0 = ((FBodyList.Count) - 1);
				i = 0;
				if (i <= TMP0) {
					TMP0++;
					do {
						Idx = FBodyList[i];
						// A body part ID is written as a primitive element and a path as a
						// constructed one, so loading can tell them apart by type.
						if ((Idx is TElBodyPartID)) {
							CMCStatus = (TElASN1SimpleTag)(BodyList.GetField(BodyList.AddField(false)));
							((TElBodyPartID)(Idx)).SaveToTag(CMCStatus);
						}
						else if ((Idx is TElBodyPartPath)) {
							TElASN1ConstrainedTag Current = (TElASN1ConstrainedTag)(BodyList.GetField(BodyList.AddField(true)));
							((TElBodyPartPath)(Idx)).SaveToTag(Current);
						}
						i++;
					} while (i != TMP0);
				}
                string TMP1 = FStatusString;
                int TMP2;
                // Null and empty strings both give length 0, so no text element is written for
                // either.
                if (TMP1 != null)
                    TMP2 = TMP1.Length;
                else
                    TMP2 = 0;

				if (TMP2 > 0) {
					CMCStatus = (TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
					// With WriteHeader off, the tag emits Content as given, so the helper's output
					// supplies the complete encoded element, header included.
					CMCStatus.WriteHeader = false;
					CMCStatus.Content = SBASN1.__Global.WriteUTF8String((string)(FStatusString));
				}
				// Only one detail element is emitted, in this priority order. The chosen detail
				// object must be non-null when its flag is set, because its members are read
				// without a check.
				if (FHasFailInfo) {
					CMCStatus = (TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
					SBASN1Tree.__Global.ASN1WriteInteger(CMCStatus, FFailInfo);
				}
				else if (FHasPendInfo) {
					BodyList = (TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
					BodyList.TagId = 48;
					CMCStatus = (TElASN1SimpleTag)(BodyList.GetField(BodyList.AddField(false)));
					CMCStatus.WriteHeader = false;
					CMCStatus.Content = SBASN1.__Global.WriteOctetString((byte[])(FPendInfo.PendToken));
					CMCStatus = (TElASN1SimpleTag)(BodyList.GetField(BodyList.AddField(false)));
					CMCStatus.WriteHeader = false;
					CMCStatus.Content = SBASN1.__Global.WriteGeneralizedTime(FPendInfo.PendTime);
				}
				else if (FHasExtendedFailInfo) {
					// Extended form: a SEQUENCE of an OBJECT IDENTIFIER (tag 6) carrying
					// FailInfoOID as raw content, followed by FailInfoValue written verbatim. This
					// matches hro, which stores the whole encoding of that element.
					BodyList = (TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
					BodyList.TagId = 48;
					CMCStatus = (TElASN1SimpleTag)(BodyList.GetField(BodyList.AddField(false)));
					CMCStatus.TagId = 6;
					CMCStatus.Content = FExtendedFailInfo.FailInfoOID;
					CMCStatus = (TElASN1SimpleTag)(BodyList.GetField(BodyList.AddField(false)));
					CMCStatus.WriteHeader = false;
					CMCStatus.Content = FExtendedFailInfo.FailInfoValue;
				}
				result = Tag.SaveToBuffer(ref Buffer, StartIndex, ref Size);
			} finally {
				object TMP3_ = (object)(Tag);
				SBUtils.__Global.FreeAndNil(ref TMP3_);
				Tag = (TElASN1ConstrainedTag)(TMP3_);
			}
			return result;
		}

        public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
		{
            TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
			try {
				// The buffer must parse to exactly one element. That element must be a constructed
				// SEQUENCE (tag 48) with two to four children.
				if ((!Tag.LoadFromBuffer(Buffer, StartIndex, Size) || Tag.Count != 1)) {
					throw new EElCertificateRequestError((string)("Control attribute values is corrupted"));
				}
				if (!Tag.GetField(0).IsConstrained) {
					throw new EElCertificateRequestError((string)("Control attribute values is corrupted"));
				}
                TElASN1ConstrainedTag TmpTag = (TElASN1ConstrainedTag)(Tag.GetField(0));
				if (!TmpTag.CheckType(48, true) || TmpTag.Count < 2 || TmpTag.Count > 4) {
					throw new EElCertificateRequestError((string)("Control attribute values is corrupted"));
				}
				// Children 0 and 1 are fixed: an INTEGER status and a SEQUENCE of references.
				if (TmpTag.GetField(0).IsConstrained) {
					throw new EElCertificateRequestError((string)("Control attribute values is corrupted"));
				}
				TElASN1SimpleTag CMCStatus = (TElASN1SimpleTag)(TmpTag.GetField(0));
				if (!CMCStatus.CheckType(2, false)) {
					throw new EElCertificateRequestError((string)("Control attribute values is corrupted"));
				}
				FCMCStatus = SBASN1Tree.__Global.ASN1ReadInteger(CMCStatus);
				if (!((TElASN1CustomTag)(TmpTag.GetField(1))).IsConstrained) {
					throw new EElCertificateRequestError((string)("Control attribute values is corrupted"));
				}
                TElASN1ConstrainedTag BodyList = (TElASN1ConstrainedTag)(TmpTag.GetField(1));
				if (!BodyList.CheckType(48, true)) {
					throw new EElCertificateRequestError((string)("Control attribute values is corrupted"));
				}
				// The list is cleared before parsing, so a load replaces entries rather than
				// appending. Entries are added one at a time, so an error partway through leaves
				// the ones already read.
				FBodyList.Clear();
				int i, TMP0;
				TElASN1CustomTag Current;
				TElBodyPartReference Ref;
				bool TMP1;
				TMP0 = ((BodyList.Count) - 1);
				i = 0;
				if (i <= TMP0) {
					TMP0++;
					do {
						// Each entry is classified by tag: an INTEGER becomes a TElBodyPartID, a
						// SEQUENCE becomes a TElBodyPartPath, and anything else aborts the load.
						if (BodyList.GetField(i).CheckType(2, false)) {
							CMCStatus = (TElASN1SimpleTag)(BodyList.GetField(i));
							Ref = new TElBodyPartID();
							((TElBodyPartID)(Ref)).LoadFromTag(CMCStatus);
							FBodyList.Add(Ref);
						}
						else if (BodyList.GetField(i).CheckType(48, true)) {
							TElASN1ConstrainedTag Tag1 = (TElASN1ConstrainedTag)(BodyList.GetField(i));
							Ref = new TElBodyPartPath();
							((TElBodyPartPath)(Ref)).LoadFromTag(Tag1);
							FBodyList.Add(Ref);
						}
						else {
							throw new EElCertificateRequestError((string)("Control attribute values is corrupted"));
						}
						i++;
					} while (i != TMP0);
				}
				// Child 2 is either the UTF8String text (tag 12) or the detail element. Example:
				// with 4 children and text at 2, child 3 goes to hrp; with 3 children and an
				// INTEGER at 2, that INTEGER goes to hrp as fail info. When child 2 is not text, a
				// fourth child is not read. Fields absent from the input, such as the text or the
				// Has flags, keep their previous values.
				if ((TmpTag.Count) > 2) {
					Current = TmpTag.GetField(2);
					if (Current.CheckType(12, false)) {
						TMP1 = true;
						CMCStatus = (TElASN1SimpleTag)(Current);
						FStatusString = (string)(SBStrUtils.__Global.UTF8ToStr((byte[])(CMCStatus.Content)));
					}
					else {
						TMP1 = false;
						hrp(Current);
					}
					if (TMP1 && ((TmpTag.Count) == 4)) {
						hrp(TmpTag.GetField(3));
					}
				}
			} finally {
				object TMP2_ = (object)(Tag);
				SBUtils.__Global.FreeAndNil(ref TMP2_);
				Tag = (TElASN1ConstrainedTag)(TMP2_);
			}
		}

		/// <summary>
		/// Returns the new entry's index from ArrayList.Add. Any reference, including null, is
		/// accepted here, but SaveToBuffer skips anything that is not an ID or a path.
		/// </summary>
		public int AddBodyPartReference(  TElBodyPartReference Ref)
		{
			int result;
			result = FBodyList.Add((object)(Ref));
			return result;
		}
		
		/// <summary>
		/// Only the list slot is removed; Destroy frees just the references still in the list.
		/// </summary>
		public void RemoveBodyPartReferece(  int Idx)
		{
			if ((Idx < 0 || Idx >= FBodyList.Count)) {
				throw new ArgumentOutOfRangeException((string)("Index out of range"));
			}
			FBodyList.RemoveAt(Idx);
		}

		public byte[] OID { get { return GetOID();} }

		public int CMCStatus { get { return GetCMCStatus(); } set { SetCMSStatus( value); } }

		/// <summary>
		/// IndexerName makes the indexer appear as BodyList to languages that use named indexed
		/// properties.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("BodyList")]
		public TElBodyPartReference this[int Index] { get { return GetBodyList(Index); } }

		public int BodyListCount { get { return GetBodyListCount(); } }

		public string StatusString { get { return GetStatusString(); } set { SetStatusString(value); } }

		public bool HasPendInfo { get { return GetHasPendInfo(); } set { SetHasPendInfo(value); } }

		public bool HasFailInfo { get { return GetHasFailInfo(); } set { SetHasFailInfo(value); } }

		public bool HasExtendedFailInfo { get { return GetHasExtendedFailInfo(); } set { SetHasExtendedFailInfo(value); } }
		
		public int FailInfo { get { return GetFailInfo(); } set { SetFailInfo( value); } }
		
		public SBCMC.TElPendInfo PendInfo { get { return GetPendInfo(); } set { SetPendInfo( value); } }

		public SBCMC.TElExtendedFailInfo ExtendedFailInfo { get { return GetExtendedFailInfo(); } set { SetExtendedFailInfo( value); } }
		
		public override TElControlAttribute.MetaClass GetMetaClass() { return MetaClass.Instance; }

        public class MetaClass : TElControlAttribute.MetaClass
		{
			protected MetaClass()
			{
			}

			public static readonly MetaClass Instance;

			public override System.Type ActualType() { return typeof(TElCMCStatusInfoV2Attribute); }

            public override object @new() { return new TElCMCStatusInfoV2Attribute(); }

            static MetaClass()
			{
                Instance = new MetaClass();
			}
		}
		
		/// <summary>
		/// Reads the fail code and makes it the only active detail form.
		/// </summary>
		public void  hrm(  TElASN1SimpleTag Tag)
		{
			FFailInfo = SBASN1Tree.__Global.ASN1ReadInteger(Tag);
			FHasPendInfo = false;
			FHasFailInfo = true;
			FHasExtendedFailInfo = false;
		}
		
		public void hrn( TElASN1ConstrainedTag Tag)
		{
			// A new TElPendInfo replaces the field before validation. On any exception it is
			// freed, the field is set back to null and the exception is rethrown. The Has flags
			// change only after both children pass.
			FPendInfo = new TElPendInfo();
			try {
				TElASN1SimpleTag PendIdentifier = (TElASN1SimpleTag)(Tag.GetField(0));
				// Child 0 must be an OCTET STRING (tag 4); its raw content becomes the token.
				if (!PendIdentifier.CheckType(4, false)) {
					throw new EElCertificateRequestError((string)("Control attribute values is corrupted"));
				}
				FPendInfo.FPendToken = PendIdentifier.Content;
				PendIdentifier = (TElASN1SimpleTag)(Tag.GetField(1));
				if (!PendIdentifier.CheckType(24, false)) {
					throw new EElCertificateRequestError((string)("Control attribute values is corrupted"));
				}
				// Child 1 must be a GeneralizedTime (tag 24); its content bytes are turned into a
				// string and parsed into a DateTime.
				FPendInfo.FPendTime = SBUtils.__Global.GeneralizedTimeToDateTime((string)(SBUtils.__Global.StringOfBytes((byte[])(PendIdentifier.Content))));
				FHasPendInfo = true;
				FHasFailInfo = false;
				FHasExtendedFailInfo = false;
			}
			catch (System.Exception) {
				object TMP0_ = (object)(FPendInfo);
				SBUtils.__Global.FreeAndNil(ref TMP0_);
				FPendInfo = (TElPendInfo)(TMP0_);
				throw;
			}
		}
		
		public void  hro(  TElASN1ConstrainedTag Tag)
		{
			FExtendedFailInfo = new TElExtendedFailInfo();
			try {
				TElASN1SimpleTag OIDTag = (TElASN1SimpleTag)(Tag.GetField(0));
				if (!OIDTag.CheckType(6, false)) {
					throw new EElCertificateRequestError((string)("Control attribute values is corrupted"));
				}
				FExtendedFailInfo.FailInfoOID = OIDTag.Content;
				// The second child may be of any type; it is serialized in full so that
				// SaveToBuffer can write it back unchanged.
				TElASN1CustomTag TmpTag = Tag.GetField(1);
				byte[] TmpBuf = default(byte[]);
				SBUtils.__Global.SetLength(ref TmpBuf, 0);
				int TmpSize = 0;
				// The first save, into an empty buffer with TmpSize 0, is used to learn the
				// required size. The buffer is then sized to TmpSize, saved into again and trimmed
				// to the final length.
				TmpTag.SaveToBuffer(ref TmpBuf, 0, ref TmpSize);
				SBUtils.__Global.SetLength(ref TmpBuf, TmpSize);
				TmpTag.SaveToBuffer(ref TmpBuf, 0, ref TmpSize);
				SBUtils.__Global.SetLength(ref TmpBuf, TmpSize);
				FExtendedFailInfo.FailInfoValue = TmpBuf;
				SBUtils.__Global.ReleaseArray(ref TmpBuf);
				FHasPendInfo = false;
				FHasFailInfo = false;
				FHasExtendedFailInfo = true;
			}
			catch (System.Exception) {
				object TMP0_ = (object)(FExtendedFailInfo);
				SBUtils.__Global.FreeAndNil(ref TMP0_);
				FExtendedFailInfo = (TElExtendedFailInfo)(TMP0_);
				throw;
			}
		}
		
		/// <summary>
		/// Dispatches one detail element. An INTEGER goes to hrm. A SEQUENCE must have exactly two
		/// children; it goes to hrn when the first child is an OCTET STRING and to hro when it is
		/// an OBJECT IDENTIFIER. Elements of any other type are ignored without error.
		/// </summary>
		public void hrp(TElASN1CustomTag Tag)
		{
			if (Tag.CheckType(2, false)) {
				hrm((TElASN1SimpleTag)(Tag));
			}
			else if (Tag.CheckType(48, true)) {
				TElASN1ConstrainedTag Tag0 = (TElASN1ConstrainedTag)(Tag);
				if (Tag0.Count != 2) {
					throw new EElCertificateRequestError((string)("Control attribute values is corrupted"));
				}
				if (Tag0.GetField(0).CheckType(4, false)) {
					hrn(Tag0);
				}
				else if (Tag0.GetField(0).CheckType(6, false)) {
					hro(Tag0);
				}
				else {
					throw new EElCertificateRequestError((string)("Control attribute values is corrupted"));
				}
			}
		}
	}
}
