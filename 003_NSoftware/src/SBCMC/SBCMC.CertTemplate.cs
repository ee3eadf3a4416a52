/*
 * Models the parts of a certificate request template and converts each between its object form and
 * an ASN.1 tag tree. TElCertTemplate owns a public key info, extensions and an optional subject
 * and validity, and its SaveToTag and LoadFromTag call the matching methods of these parts. Each
 * part encodes its own SEQUENCE, and the template then replaces that outer tag with a
 * context-specific one ([4], [5], [6] or [9]). The publication info classes and the extended fail
 * info are encoded separately, and the same request error is thrown whenever a loaded structure
 * does not have the expected shape. Objects that are assigned to or created inside a holder are
 * freed by that holder's Destroy.
 */
using System;
using System.Collections;
using SBPKCS10;
using SBASN1Tree;
using SBSHA;
using SBALBase;
using SBConstants;
using SBHashFunction;
using SBUtils;
using SBRandom;
using SBSubjectPublicKeyInfo;
using SBRDN;
using SBX509Ext;
using SBAlgorithmIdentifier;

namespace SBCMC
{
	/// <summary>
	/// Holds a fail-info OID and its value as two byte arrays, with no encoding of its own. Both
	/// arrays are released in Destroy.
	/// </summary>
	public class TElExtendedFailInfo : TElBodyPartReference
	{
		private byte[] FFailInfoOID;
		private byte[] FFailInfoValue;
		/// <summary>
		/// Returns the stored array itself, so a caller that changes its bytes also changes this
		/// object's state.
		/// </summary>
		private byte[] GetFailInfoOID()
		{
			byte[] result;
			result = FFailInfoOID;
			return result;
		}
		
		/// <summary>
		/// The setter stores the result of CloneArray rather than the caller's reference.
		/// </summary>
		private void SetFailInfoOID(byte[] Value)
		{
			FFailInfoOID = SBUtils.__Global.CloneArray(Value);
		}
		
		private byte[] GetFailInfoValue()
		{
			byte[] result;
			result = FFailInfoValue;
			return result;
		}
		
		private void SetFailInfoValue(byte[] Value)
		{
			FFailInfoValue = SBUtils.__Global.CloneArray(Value);
		}
		
		/// <summary>
		/// Releases both arrays before base cleanup.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArrays(ref FFailInfoOID, ref FFailInfoValue);
			base.Destroy();
		}
		
		public byte[] FailInfoOID
		{
			get
			{
				TElExtendedFailInfo __inst = this;
				return __inst.GetFailInfoOID();
			}
			set
			{
				TElExtendedFailInfo __inst = this;
				__inst.SetFailInfoOID(value);
			}
		}
		
		public byte[] FailInfoValue
		{
			get
			{
				TElExtendedFailInfo __inst = this;
				return __inst.GetFailInfoValue();
			}
			set
			{
				TElExtendedFailInfo __inst = this;
				__inst.SetFailInfoValue(value);
			}
		}

	}
}
namespace SBCMC
{
	/// <summary>
	/// One publication entry, encoded as a SEQUENCE of an INTEGER method and an optional
	/// general-name location.
	/// </summary>
	public class TElSinglePubInfo : SBBaseClasses.TSBDisposableBase
	{
		private int FPubMethod;
		private SBX509Ext.TElGeneralName FPubLocation;
		private int GetPubMethod()
		{
			int result;
			result = FPubMethod;
			return result;
		}
		
		private void SetPubMethod(int Value)
		{
			FPubMethod = Value;
		}
		
		private SBX509Ext.TElGeneralName GetPubLocation()
		{
			SBX509Ext.TElGeneralName result;
			result = FPubLocation;
			return result;
		}
		
		private void SetPubLocation(SBX509Ext.TElGeneralName Value)
		{
			FPubLocation = Value;
		}
		
		/// <summary>
		/// Requires a SEQUENCE (tag 48) with one or two fields whose first field is an INTEGER (tag
		/// 2). Any other shape throws before a field is changed.
		/// </summary>
		protected internal void LoadFromTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			bool __tmp0;
			bool __tmp1;
			bool __tmp2;
			// The chained flags act as a short-circuit OR. Each later test runs only when the
			// earlier ones passed, so Tag.GetField(0) is never reached on an empty tag.
			if (!Tag.CheckType(48, true))
			{
				__tmp0 = true;
			}
			else
			{
				__tmp0 = Tag.Count < 1;
			}
			if (__tmp0)
			{
				__tmp1 = true;
			}
			else
			{
				__tmp1 = Tag.Count > 2;
			}
			if (__tmp1)
			{
				__tmp2 = true;
			}
			else
			{
				__tmp2 = !Tag.GetField(0).CheckType(2, false);
			}
			if (__tmp2)
			{
				throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
			}
			SBASN1Tree.TElASN1SimpleTag __inst;
			__inst = ((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(0)));
			FPubMethod = SBASN1Tree.__Global.ASN1ReadInteger(__inst);
			// The location is created only when a second field exists. A load of a one-field
			// SEQUENCE leaves any earlier location in place.
			if (Tag.Count == 2)
			{
				FPubLocation = new SBX509Ext.TElGeneralName();
				if (!FPubLocation.LoadFromTag(Tag.GetField(1)))
				{
					throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
				}
			}
		}
		
		/// <summary>
		/// Writes the method first, then the location only if one is set, which matches the
		/// one-or-two-field shape that LoadFromTag accepts.
		/// </summary>
		protected internal void SaveToTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			Tag.TagId = 48;
			SBASN1Tree.TElASN1SimpleTag __inst;
			__inst = ((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false))));
			SBASN1Tree.__Global.ASN1WriteInteger(__inst, FPubMethod);
			if (FPubLocation != null)
			{
				__inst = ((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false))));
				FPubLocation.SaveToTag(__inst);
			}
		}
		
		public TElSinglePubInfo() : base()
		{
			FPubMethod = 0;
			FPubLocation = null;
		}
		
		/// <summary>
		/// Frees the location, so a general name assigned through PubLocation becomes owned by this
		/// object and must not be freed by the caller.
		/// </summary>
		public override void Destroy()
		{
			if (FPubLocation != null)
			{
				object __tmp0;
				__tmp0 = FPubLocation;
				SBUtils.__Global.FreeAndNil(ref __tmp0);
				FPubLocation = (SBX509Ext.TElGeneralName)__tmp0;
			}
			base.Destroy();
		}
		
		public int PubMethod
		{
			get
			{
				TElSinglePubInfo __inst = this;
				return __inst.GetPubMethod();
			}
			set
			{
				TElSinglePubInfo __inst = this;
				__inst.SetPubMethod(value);
			}
		}
		
		public SBX509Ext.TElGeneralName PubLocation
		{
			get
			{
				TElSinglePubInfo __inst = this;
				return __inst.GetPubLocation();
			}
			set
			{
				TElSinglePubInfo __inst = this;
				__inst.SetPubLocation(value);
			}
		}

	}
}
namespace SBCMC
{
	/// <summary>
	/// A publication request: an INTEGER action, then an optional SEQUENCE of TElSinglePubInfo
	/// entries that this list owns.
	/// </summary>
	public class TElPKIPublicationInfo : SBBaseClasses.TSBDisposableBase
	{
		private int FAction;
		/// <summary>
		/// Every element is a TElSinglePubInfo that is created by AddInfo and freed by RemoveInfo
		/// or Destroy.
		/// </summary>
		private SBLists.ArrayList FPubInfos;
		private int GetAction()
		{
			int result;
			result = FAction;
			return result;
		}
		
		private void SetAction(int Value)
		{
			FAction = Value;
		}
		
		/// <summary>
		/// Checks the bounds itself, so an empty list gives ArgumentOutOfRangeException for any
		/// index.
		/// </summary>
		private TElSinglePubInfo GetInfo(int Index)
		{
			if (Index < 0 || Index >= FPubInfos.Count)
			{
				throw new System.ArgumentOutOfRangeException("Index out of range");
			}
			TElSinglePubInfo result;
			result = FPubInfos[Index] as TElSinglePubInfo;
			return result;
		}
		
		private int GetCount()
		{
			int result;
			result = FPubInfos.Count;
			return result;
		}
		
		/// <summary>
		/// Accepts a SEQUENCE with one or two fields. The first must be an INTEGER, and the second,
		/// if present, must be a SEQUENCE. Each element of that inner SEQUENCE is loaded into a new
		/// entry.
		/// </summary>
		protected internal void LoadFromTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			TElPKIPublicationInfo __inst = this;
			bool __tmp0;
			bool __tmp1;
			bool __tmp2;
			bool __tmp3;
			if (!Tag.CheckType(48, true))
			{
				__tmp0 = true;
			}
			else
			{
				__tmp0 = Tag.Count < 1;
			}
			if (__tmp0)
			{
				__tmp1 = true;
			}
			else
			{
				__tmp1 = Tag.Count > 2;
			}
			if (__tmp1)
			{
				__tmp2 = true;
			}
			else
			{
				__tmp2 = !Tag.GetField(0).CheckType(2, false);
			}
			if (__tmp2)
			{
				__tmp3 = true;
			}
			else
			{
				// The second field is checked only when it exists, so a one-field tag passes this
				// step.
				if (Tag.Count == 2)
				{
					__tmp3 = !Tag.GetField(1).CheckType(48, true);
				}
				else
				{
					__tmp3 = false;
				}
			}
			if (__tmp3)
			{
				throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
			}
			SBASN1Tree.TElASN1ConstrainedTag TAG1;
			SBASN1Tree.TElASN1ConstrainedTag TAG2;
			SBASN1Tree.TElASN1SimpleTag __tmp4;
			__tmp4 = ((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(0)));
			FAction = SBASN1Tree.__Global.ASN1ReadInteger(__tmp4);
			if (Tag.Count == 2)
			{
				TAG1 = ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(1)));
				int __tmp5;
				int i;
				// When the inner SEQUENCE is empty, __tmp5 is -1, the guard fails and the do-while
				// body never runs. The same guard protects each loop of this kind in this class
				// and below.
				__tmp5 = TAG1.Count - 1;
				i = 0;
				if (i <= __tmp5)
				{
					do
					{
						TAG2 = ((SBASN1Tree.TElASN1ConstrainedTag)(TAG1.GetField(i)));
						// Adds an entry and loads it in place. Entries are appended, so loading
						// into an object that already holds entries keeps the old ones ahead of
						// the new ones.
						__inst.GetInfo(__inst.AddInfo()).LoadFromTag(TAG2);
						i = i + 1;
					} while (i != __tmp5 + 1);
				}
			}
		}
		
		/// <summary>
		/// Always writes the action. The entry SEQUENCE is written only when the action is nonzero
		/// and at least one entry exists.
		/// </summary>
		protected internal void SaveToTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			Tag.TagId = 48;
			SBASN1Tree.TElASN1ConstrainedTag TAG1;
			SBASN1Tree.TElASN1ConstrainedTag TAG2;
			SBASN1Tree.TElASN1SimpleTag __tmp0;
			__tmp0 = ((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false))));
			SBASN1Tree.__Global.ASN1WriteInteger(__tmp0, FAction);
			bool __tmp1;
			// For example, Action 0 with two entries writes only the INTEGER, and Action 1 with no
			// entries does the same. Action 1 with two entries adds a SEQUENCE of two.
			if (FAction != 0)
			{
				__tmp1 = FPubInfos.Count > 0;
			}
			else
			{
				__tmp1 = false;
			}
			if (__tmp1)
			{
				TAG1 = ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
				TAG1.TagId = 48;
				int __tmp2;
				int i;
				__tmp2 = FPubInfos.Count - 1;
				i = 0;
				if (i <= __tmp2)
				{
					do
					{
						TAG2 = ((SBASN1Tree.TElASN1ConstrainedTag)(TAG1.GetField(TAG1.AddField(true))));
						((TElSinglePubInfo)FPubInfos[i]).SaveToTag(TAG2);
						i = i + 1;
					} while (i != __tmp2 + 1);
				}
			}
		}
		
		public TElPKIPublicationInfo() : base()
		{
			FAction = 0;
			FPubInfos = new SBLists.ArrayList();
		}
		
		/// <summary>
		/// Frees each entry before freeing the list itself. Freeing the list first would leave the
		/// entries unreachable.
		/// </summary>
		public override void Destroy()
		{
			TElSinglePubInfo Info;
			int __tmp0;
			__tmp0 = FPubInfos.Count - 1;
			int i;
			i = 0;
			if (i <= __tmp0)
			{
				do
				{
					Info = FPubInfos[i] as TElSinglePubInfo;
					object __tmp1;
					__tmp1 = Info;
					SBUtils.__Global.FreeAndNil(ref __tmp1);
					Info = (TElSinglePubInfo)__tmp1;
					i = i + 1;
				} while (i != __tmp0 + 1);
			}
			object __tmp2;
			__tmp2 = FPubInfos;
			SBUtils.__Global.FreeAndNil(ref __tmp2);
			FPubInfos = (SBLists.ArrayList)__tmp2;
			base.Destroy();
		}
		
		/// <summary>
		/// Returns the index of the new, empty entry. LoadFromTag uses this index at once to fill
		/// that entry.
		/// </summary>
		public int AddInfo()
		{
			int result;
			result = FPubInfos.Add(new TElSinglePubInfo());
			return result;
		}
		
		/// <summary>
		/// Frees the entry, then removes its slot, so later entries move down one place. With three
		/// entries, removing index 0 makes the former index 1 become index 0.
		/// </summary>
		public void RemoveInfo(int Idx)
		{
			if (Idx < 0 || Idx >= FPubInfos.Count)
			{
				throw new System.ArgumentOutOfRangeException("Index out of range");
			}
			TElSinglePubInfo Info;
			Info = FPubInfos[Idx] as TElSinglePubInfo;
			object __tmp0;
			__tmp0 = Info;
			SBUtils.__Global.FreeAndNil(ref __tmp0);
			Info = (TElSinglePubInfo)__tmp0;
			FPubInfos.RemoveAt(Idx);
		}
		
		public int Action
		{
			get
			{
				TElPKIPublicationInfo __inst = this;
				return __inst.GetAction();
			}
			set
			{
				TElPKIPublicationInfo __inst = this;
				__inst.SetAction(value);
			}
		}
		
		[System.Runtime.CompilerServices.IndexerName("Infos")]
		public TElSinglePubInfo this[int Index]
		{
			get
			{
				TElPKIPublicationInfo __inst = this;
				return __inst.GetInfo(Index);
			}
		}
		
		public int Count
		{
			get
			{
				TElPKIPublicationInfo __inst = this;
				return __inst.GetCount();
			}
		}
	}
}
namespace SBCMC
{
	/// <summary>
	/// A pair of optional dates, encoded as a SEQUENCE of a [0] not-before and a [1] not-after,
	/// each holding one time value.
	/// </summary>
	public class TElOptionalValidity
	{
		/// <summary>
		/// Both fields hold DateTimeFromOADate(0) to mean "not set". SaveToTag skips a field with
		/// that value, and the constructor starts both fields there.
		/// </summary>
		private DateTime FNotBefore;
		private DateTime FNotAfter;
		/// <summary>
		/// Accepts only UTCTime (tag 23) or GeneralizedTime (tag 24) and parses the content bytes
		/// as a string. Any other tag throws.
		/// </summary>
		private DateTime ReadTime(SBASN1Tree.TElASN1CustomTag Tag)
		{
			DateTime result;
			if (Tag.CheckType(23, false))
			{
				result = SBUtils.__Global.UTCTimeToDateTime(SBUtils.__Global.StringOfBytes(((SBASN1Tree.TElASN1SimpleTag)(Tag)).Content), false);
			}
			else if (Tag.CheckType(24, false))
			{
				result = SBUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes(((SBASN1Tree.TElASN1SimpleTag)(Tag)).Content));
			}
			else
			{
				throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
			}
			return result;
		}
		
		private DateTime GetNotBefore()
		{
			DateTime result;
			result = FNotBefore;
			return result;
		}
		
		private void SetNotBefore(DateTime Value)
		{
			FNotBefore = Value;
		}
		
		private DateTime GetNotAfter()
		{
			DateTime result;
			result = FNotAfter;
			return result;
		}
		
		private void SetNotAfter(DateTime Value)
		{
			FNotAfter = Value;
		}
		
		/// <summary>
		/// Emits only the dates that are set and throws when neither is set. By that point the tag
		/// has already been given the SEQUENCE id.
		/// </summary>
		protected internal void SaveToTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			Tag.TagId = 48;
			SBASN1Tree.TElASN1SimpleTag TAG;
			bool Flag;
			Flag = false;
			if (FNotBefore != SBUtils.__Global.DateTimeFromOADate(0))
			{
				TAG = ((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false))));
				// Header writing is turned off because Content below already holds the complete
				// encoded [0] element, header included.
				TAG.WriteHeader = false;
				// For example, a NotBefore in 2049 becomes UTCTime, while one in 2050 becomes
				// GeneralizedTime.
				if (FNotBefore.Year < 2050)
				{
					// Years before 2050 are written as UTCTime and later years as GeneralizedTime;
					// the time is then wrapped in the explicit context tag [0] (160), as the Time
					// CHOICE of RFC 4211 requires.
					TAG.Content = SBASN1.__Global.WritePrimitive(160, SBASN1.__Global.WriteUTCTime(SBUtils.__Global.DateTimeToUTCTime(FNotBefore, false)));
				}
				else
				{
					TAG.Content = SBASN1.__Global.WritePrimitive(160, SBASN1.__Global.WriteGeneralizedTime(FNotBefore));
				}
				Flag = true;
			}
			if (FNotAfter != SBUtils.__Global.DateTimeFromOADate(0))
			{
				TAG = ((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false))));
				TAG.WriteHeader = false;
				if (FNotAfter.Year < 2050)
				{
					// Same year split as NotBefore, but wrapped in [1] (161) so a reader can tell
					// the two dates apart when only one of them is present.
					TAG.Content = SBASN1.__Global.WritePrimitive(161, SBASN1.__Global.WriteUTCTime(SBUtils.__Global.DateTimeToUTCTime(FNotAfter, false)));
				}
				else
				{
					TAG.Content = SBASN1.__Global.WritePrimitive(161, SBASN1.__Global.WriteGeneralizedTime(FNotAfter));
				}
				Flag = true;
			}
			if (!Flag)
			{
				throw new SBPKCS10.EElCertificateRequestError("At least one of NotBefore and NotAfter values must be present");
			}
		}
		
		/// <summary>
		/// Accepts one or two fields. Each must be a constructed [0] or [1] with exactly one child,
		/// and anything else throws. A date that is absent from the tag keeps its current value.
		/// </summary>
		protected internal void LoadFromTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			TElOptionalValidity __inst = this;
			if (Tag.Count < 1 || Tag.Count > 2)
			{
				throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
			}
			SBASN1Tree.TElASN1CustomTag TAG;
			int __tmp0;
			int i;
			__tmp0 = Tag.Count - 1;
			i = 0;
			if (i <= __tmp0)
			{
				do
				{
					TAG = Tag.GetField(i);
					// A repeated tag overwrites the earlier one. Two [0] fields leave the second
					// as NotBefore and set no NotAfter.
					if (TAG.CheckType(160, true) && (((SBASN1Tree.TElASN1ConstrainedTag)(TAG)).Count == 1))
					{
						FNotBefore = __inst.ReadTime(((SBASN1Tree.TElASN1ConstrainedTag)(TAG)).GetField(0));
					}
					else if (TAG.CheckType(161, true) && (((SBASN1Tree.TElASN1ConstrainedTag)(TAG)).Count == 1))
					{
						FNotAfter = __inst.ReadTime(((SBASN1Tree.TElASN1ConstrainedTag)(TAG)).GetField(0));
					}
					else
					{
						throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
					}
					i = i + 1;
				} while (i != __tmp0 + 1);
			}
		}
		
		public TElOptionalValidity() : base()
		{
			FNotBefore = SBUtils.__Global.DateTimeFromOADate(0);
			FNotAfter = SBUtils.__Global.DateTimeFromOADate(0);
		}
		
		public DateTime NotBefore
		{
			get
			{
				TElOptionalValidity __inst = this;
				return __inst.GetNotBefore();
			}
			set
			{
				TElOptionalValidity __inst = this;
				__inst.SetNotBefore(value);
			}
		}
		
		public DateTime NotAfter
		{
			get
			{
				TElOptionalValidity __inst = this;
				return __inst.GetNotAfter();
			}
			set
			{
				TElOptionalValidity __inst = this;
				__inst.SetNotAfter(value);
			}
		}
		
	}
}
namespace SBCMC
{
	/// <summary>
	/// A public key with its algorithm, encoded under the context tag [6] (166) as an algorithm
	/// SEQUENCE followed by a BIT STRING.
	/// </summary>
	public class TElPublicKeyInfo : SBBaseClasses.TSBDisposableBase
	{
		private SBAlgorithmIdentifier.TElAlgorithmIdentifier FAlgorithm;
		private byte[] FPublicKey;
		private SBAlgorithmIdentifier.TElAlgorithmIdentifier GetAlgorithm()
		{
			SBAlgorithmIdentifier.TElAlgorithmIdentifier result;
			result = FAlgorithm;
			return result;
		}
		
		private void SetAlgorithm(SBAlgorithmIdentifier.TElAlgorithmIdentifier Value)
		{
			FAlgorithm = Value;
		}
		
		private byte[] GetPublicKey()
		{
			byte[] result;
			result = FPublicKey;
			return result;
		}
		
		private void SetPublicKey(byte[] Value)
		{
			FPublicKey = SBUtils.__Global.CloneArray(Value);
		}
		
		/// <summary>
		/// FAlgorithm is dereferenced without a check, so Algorithm must be set or loaded first.
		/// After construction it is null.
		/// </summary>
		protected internal void SaveToTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			Tag.TagId = 166;
			SBASN1Tree.TElASN1ConstrainedTag TAG;
			TAG = ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
			FAlgorithm.SaveToTag(TAG);
			SBASN1Tree.TElASN1SimpleTag __tmp0;
			__tmp0 = ((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false))));
			__tmp0.WriteHeader = false;
			// Header writing is off because WriteBitString supplies the complete BIT STRING,
			// including the unused-bits byte that LoadFromTag drops.
			__tmp0.Content = SBASN1.__Global.WriteBitString(FPublicKey);
		}
		
		/// <summary>
		/// Requires a constructed [6] with exactly two fields, a SEQUENCE (48) and then a BIT
		/// STRING (3). Any other shape throws.
		/// </summary>
		protected internal void LoadFromTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			bool __tmp0;
			bool __tmp1;
			bool __tmp2;
			if (!Tag.CheckType(166, true))
			{
				__tmp0 = true;
			}
			else
			{
				__tmp0 = !(Tag.Count == 2);
			}
			if (__tmp0)
			{
				__tmp1 = true;
			}
			else
			{
				__tmp1 = !Tag.GetField(0).CheckType(48, true);
			}
			if (__tmp1)
			{
				__tmp2 = true;
			}
			else
			{
				__tmp2 = !Tag.GetField(1).CheckType(3, false);
			}
			if (__tmp2)
			{
				throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
			}
			FAlgorithm = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateFromTag(((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(0))));
			// The bit string's leading unused-bits byte is not part of the key; SaveToTag writes
			// it again.
			FPublicKey = SBUtils.__Global.CloneArray(((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(1))).Content, 1, int.MaxValue);
		}
		
		/// <summary>
		/// The key starts empty and the algorithm null. A fresh object therefore cannot be saved
		/// until Algorithm is assigned.
		/// </summary>
		public TElPublicKeyInfo() : base()
		{
			FAlgorithm = null;
			SBUtils.__Global.SetLength(ref FPublicKey, 0);
		}
		
		/// <summary>
		/// Frees the algorithm, so an identifier assigned through Algorithm or made by LoadFromTag
		/// is owned here.
		/// </summary>
		public override void Destroy()
		{
			if (FAlgorithm != null)
			{
				object __tmp0;
				__tmp0 = FAlgorithm;
				SBUtils.__Global.FreeAndNil(ref __tmp0);
				FAlgorithm = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)__tmp0;
			}
			base.Destroy();
		}
		
		public SBAlgorithmIdentifier.TElAlgorithmIdentifier Algorithm
		{
			get
			{
				TElPublicKeyInfo __inst = this;
				return __inst.GetAlgorithm();
			}
			set
			{
				TElPublicKeyInfo __inst = this;
				__inst.SetAlgorithm(value);
			}
		}
		
		public byte[] PublicKey
		{
			get
			{
				TElPublicKeyInfo __inst = this;
				return __inst.GetPublicKey();
			}
			set
			{
				TElPublicKeyInfo __inst = this;
				__inst.SetPublicKey(value);
			}
		}

	}
}
namespace SBCMC
{
	/// <summary>
	/// The top-level template, which owns all four parts. The subject and validity are null until
	/// they are assigned or loaded, while the key info and extensions always exist.
	/// </summary>
	public class TElCertTemplate : SBBaseClasses.TSBDisposableBase
	{
		private SBRDN.TElRelativeDistinguishedName FSubject;
		private TElPublicKeyInfo FSubjectPublicKeyInfo;
		private TElOptionalValidity FValidity;
		private SBX509Ext.TElCertificateExtensions FExtensions;
		private SBRDN.TElRelativeDistinguishedName GetSubject()
		{
			SBRDN.TElRelativeDistinguishedName result;
			result = FSubject;
			return result;
		}
		
		private void SetSubject(SBRDN.TElRelativeDistinguishedName Value)
		{
			FSubject = Value;
		}
		
		private TElOptionalValidity GetValidity()
		{
			TElOptionalValidity result;
			result = FValidity;
			return result;
		}
		
		private void SetValidity(TElOptionalValidity Value)
		{
			FValidity = Value;
		}
		
		private TElPublicKeyInfo GetSubjectPublicKeyInfo()
		{
			TElPublicKeyInfo result;
			result = FSubjectPublicKeyInfo;
			return result;
		}
		
		private SBX509Ext.TElCertificateExtensions GetCertificateExtensions()
		{
			SBX509Ext.TElCertificateExtensions result;
			result = FExtensions;
			return result;
		}
		
		public TElCertTemplate() : base()
		{
			FSubject = null;
			FValidity = null;
			FSubjectPublicKeyInfo = new TElPublicKeyInfo();
			FExtensions = new SBX509Ext.TElCertificateExtensions();
		}
		
		/// <summary>
		/// The subject and validity are freed only when present, while the always-created key info
		/// and extensions are freed without a check.
		/// </summary>
		public override void Destroy()
		{
			object __tmp0;
			if (FSubject != null)
			{
				__tmp0 = FSubject;
				SBUtils.__Global.FreeAndNil(ref __tmp0);
				FSubject = (SBRDN.TElRelativeDistinguishedName)__tmp0;
			}
			if (FValidity != null)
			{
				__tmp0 = FValidity;
				SBUtils.__Global.FreeAndNil(ref __tmp0);
				FValidity = (TElOptionalValidity)__tmp0;
			}
			__tmp0 = FSubjectPublicKeyInfo;
			SBUtils.__Global.FreeAndNil(ref __tmp0);
			FSubjectPublicKeyInfo = (TElPublicKeyInfo)__tmp0;
			__tmp0 = FExtensions;
			SBUtils.__Global.FreeAndNil(ref __tmp0);
			FExtensions = (SBX509Ext.TElCertificateExtensions)__tmp0;
			base.Destroy();
		}
		
		/// <summary>
		/// Writes validity [4], then subject [5], then key info [6], then extensions [9]. The first
		/// two are written only when present.
		/// </summary>
		public void SaveToTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			Tag.TagId = 48;
			SBASN1Tree.TElASN1ConstrainedTag TAG;
			if (FValidity != null)
			{
				TAG = ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
				FValidity.SaveToTag(TAG);
				// This must follow FValidity.SaveToTag, because that call sets the id to 48.
				// Setting [4] earlier would be overwritten.
				TAG.TagId = 164;
			}
			if (FSubject != null)
			{
				TAG = ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
				// Name is a CHOICE, so the subject's SEQUENCE is wrapped in the explicit tag [5].
				TAG.TagId = 165;
				FSubject.SaveToTag(((SBASN1Tree.TElASN1ConstrainedTag)(TAG.GetField(TAG.AddField(true)))));
			}
			// The key info is always written, so the Algorithm precondition of TElPublicKeyInfo
			// also applies here.
			TAG = ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
			FSubjectPublicKeyInfo.SaveToTag(TAG);
			TAG.TagId = 166;
			// The writer is freed in the finally block even when encoding throws.
			SBX509Ext.TElExtensionWriter Writer = new SBX509Ext.TElExtensionWriter(FExtensions, false);
			try
			{
				SBASN1Tree.TElASN1SimpleTag TAG2;
				TAG2 = ((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false))));
				TAG2.WriteHeader = false;
				{
					byte[] arr__ = Writer.WriteExtensions();
					try
					{
						// Overwrites the first byte of the encoded extensions, which is the
						// SEQUENCE tag, with 169. The same bytes then serve as the implicit [9]
						// field.
						arr__[0] = 169;
						TAG2.Content = arr__;
					}
					finally
					{
						SBUtils.__Global.ReleaseArray(ref arr__);
					}
				}
			}
			finally
			{
				object __tmp0;
				__tmp0 = Writer;
				SBUtils.__Global.FreeAndNil(ref __tmp0);
				Writer = (SBX509Ext.TElExtensionWriter)__tmp0;
			}
		}
		
		/// <summary>
		/// Dispatches on each field's tag id and ignores ids other than 164, 165, 166 and 169. Each
		/// part may therefore appear in any order, and a later duplicate replaces the earlier one.
		/// </summary>
		public void LoadFromTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			bool __tmp0;
			bool __tmp1;
			// Rejects tags with more than nine fields.
			__tmp0 = Tag.Count >= 0;
			if (__tmp0)
			{
				__tmp0 = Tag.Count <= 9;
			}
			if (!__tmp0)
			{
				__tmp1 = false;
			}
			else
			{
				__tmp1 = true;
			}
			if (__tmp1 == false)
			{
				throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
			}
			SBX509Ext.TElExtensionReader R;
			SBASN1Tree.TElASN1ConstrainedTag TAG1;
			SBASN1Tree.TElASN1ConstrainedTag TAG2;
			SBASN1Tree.TElASN1CustomTag TAG;
			SBASN1Tree.TElASN1SimpleTag TAG3;
			byte[] OID;
			byte[] Value;
			bool Critical;
			int __tmp4;
			int i;
			int __tmp5;
			int j;
			__tmp4 = Tag.Count - 1;
			i = 0;
			if (i <= __tmp4)
			{
				do
				{
					TAG = Tag.GetField(i);
					if (TAG.TagId == 164)
					{
						FValidity = new TElOptionalValidity();
						FValidity.LoadFromTag(((SBASN1Tree.TElASN1ConstrainedTag)(TAG)));
					}
					else if (TAG.TagId == 165)
					{
						FSubject = new SBRDN.TElRelativeDistinguishedName();
						// The subject's SEQUENCE is read from the first child of the [5] wrapper,
						// which mirrors the explicit wrapping in SaveToTag.
						FSubject.LoadFromTag(((SBASN1Tree.TElASN1ConstrainedTag)(((SBASN1Tree.TElASN1ConstrainedTag)(TAG)).GetField(0))), false);
					}
					else if (TAG.TagId == 166)
					{
						FSubjectPublicKeyInfo.LoadFromTag(((SBASN1Tree.TElASN1ConstrainedTag)(TAG)));
					}
					else if (TAG.TagId == 169)
					{
						TAG1 = ((SBASN1Tree.TElASN1ConstrainedTag)(TAG));
						// Clears existing extensions so that the loaded set replaces them rather
						// than adding to them.
						FExtensions.ClearExtensions();
						R = new SBX509Ext.TElExtensionReader(FExtensions, false);
						try
						{
							__tmp5 = TAG1.Count - 1;
							j = 0;
							if (j <= __tmp5)
							{
								do
								{
									TAG2 = ((SBASN1Tree.TElASN1ConstrainedTag)(TAG1.GetField(j)));
									// Each extension must be a SEQUENCE of an OID (6), a BOOLEAN
									// (1) and an OCTET STRING (4) at positions 0, 1 and 2. An
									// extension that leaves out the BOOLEAN fails the check at
									// position 1.
									if (!TAG2.CheckType(48, true))
									{
										throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
									}
									TAG3 = ((SBASN1Tree.TElASN1SimpleTag)(TAG2.GetField(0)));
									if (!TAG3.CheckType(6, false))
									{
										throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
									}
									OID = TAG3.Content;
									try
									{
										TAG3 = ((SBASN1Tree.TElASN1SimpleTag)(TAG2.GetField(1)));
										if (!TAG3.CheckType(1, false))
										{
											throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
										}
										Critical = SBASN1Tree.__Global.ASN1ReadBoolean(TAG3);
										TAG3 = ((SBASN1Tree.TElASN1SimpleTag)(TAG2.GetField(2)));
										if (!TAG3.CheckType(4, false))
										{
											throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
										}
										Value = TAG3.Content;
										try
										{
											// The reader stores the parsed extension into
											// FExtensions, after which the OID and value arrays
											// are released in the finally blocks.
											R.ParseExtension(OID, Critical, Value);
										}
										finally
										{
											SBUtils.__Global.ReleaseArray(ref Value);
										}
									}
									finally
									{
										SBUtils.__Global.ReleaseArray(ref OID);
									}
									j = j + 1;
								} while (j != __tmp5 + 1);
							}
						}
						finally
						{
							object __tmp6;
							__tmp6 = R;
							SBUtils.__Global.FreeAndNil(ref __tmp6);
							R = (SBX509Ext.TElExtensionReader)__tmp6;
						}
					}
					i = i + 1;
				} while (i != __tmp4 + 1);
			}
		}
		
		public TElRelativeDistinguishedName Subject
		{
			get
			{
				TElCertTemplate __inst = this;
				return __inst.GetSubject();
			}
			set
			{
				TElCertTemplate __inst = this;
				__inst.SetSubject(value);
			}
		}
		
		public TElPublicKeyInfo SubjectPublicKeyInfo
		{
			get
			{
				TElCertTemplate __inst = this;
				return __inst.GetSubjectPublicKeyInfo();
			}
		}
		
		public TElOptionalValidity Validity
		{
			get
			{
				TElCertTemplate __inst = this;
				return __inst.GetValidity();
			}
			set
			{
				TElCertTemplate __inst = this;
				__inst.SetValidity(value);
			}
		}
		
		public TElCertificateExtensions Extensions
		{
			get
			{
				TElCertTemplate __inst = this;
				return __inst.GetCertificateExtensions();
			}
		}

	}
}
