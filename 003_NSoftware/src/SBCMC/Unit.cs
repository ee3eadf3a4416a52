/*
 * Models the parts of a CMC full PKI request: tagged attributes, tagged requests in three forms,
 * and content info. Each part moves between object form and a node of an SBASN1Tree. LoadFromTag
 * checks the node's shape and throws EElCertificateRequestError on a mismatch, while SaveToTag
 * appends fields to a node supplied by the caller. Elements that are not parsed further are kept
 * as full encoded bytes, captured by calling SaveToBuffer twice: first to learn the size, then to
 * fill the buffer. They are written back through a child whose own header is switched off, so the
 * stored encoding appears unchanged. Destroy frees the child objects a type holds.
 */
using System;
using System.Collections;
using System.Security.Cryptography;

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
	/// <summary>
	/// Declares no members; all content comes from __Global.
	/// </summary>
	public class Unit : __Global
	{
	}

	/// <summary>
	/// Holds one attribute value as its complete encoded element. TElTaggedAttribute creates one
	/// per element of its SET.
	/// </summary>
	public class TElAttributeValue : SBBaseClasses.TSBDisposableBase
	{
		private byte[] FValue;
		private void SetValue(byte[] V)
		{
			FValue = SBUtils.__Global.CloneArray(V);
		}

		public TElAttributeValue() : base()
		{
			FValue = SBUtils.__Global.EmptyArray();
		}

		/// <summary>
		/// Stores the given array reference directly, whereas the Value setter goes through
		/// CloneArray.
		/// </summary>
		public TElAttributeValue(byte[] Value) : base()
		{
			FValue = Value;
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FValue);
			base.Destroy();
		}

		public byte[] Value
		{
			get { return FValue; }
			set { SetValue(value); }
		}
	}

	/// <summary>
	/// A tagged attribute: a body part id, an attribute type kept as raw OID content bytes, and a
	/// list of values kept as encoded elements.
	/// </summary>
	public class TElTaggedAttribute : SBBaseClasses.TSBDisposableBase
	{
		private uint FBodyPartId;
		private byte[] FAttrType;
		private SBLists.ArrayList FAttrValues;
		protected internal void LoadFromTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			TElASN1ConstrainedTag SeqTag;
			TElAttributeValue FTempValue;
			byte[] Value = null;

			// The node must be constructed with exactly three children: a primitive INTEGER, a
			// primitive OBJECT IDENTIFIER and a constructed SET.
			if (!Tag.IsConstrained || Tag.Count != 3 || !Tag.GetField(0).CheckType(SBASN1Tree.__Global.SB_ASN1_INTEGER, false) ||
			     !Tag.GetField(1).CheckType(SBASN1Tree.__Global.SB_ASN1_OBJECT, false) || !Tag.GetField(2).CheckType(SBASN1Tree.__Global.SB_ASN1_SET, true))
			{
				throw new EElCertificateRequestError("Invalid full PKI request data");
			}

			// The id is read by ASN1ReadInteger and cast to uint. SaveToTag casts it back to int
			// when writing.
			FBodyPartId = (uint)(SBASN1Tree.__Global.ASN1ReadInteger((TElASN1SimpleTag)(TElASN1CustomTag)(Tag.GetField(0))));
			FAttrType = ((TElASN1SimpleTag)(TElASN1CustomTag)(Tag.GetField(1))).Content;
			SeqTag = (TElASN1ConstrainedTag)(TElASN1CustomTag)(Tag.GetField(2));
			// Values are appended to AttrValues without clearing it, so values already present
			// stay in front of the loaded ones.
			for (int i = 0, loopTemp = SeqTag.Count - 1; i <= loopTemp; i++)
			{
				// For each element, the first SaveToBuffer call on an empty array with Size 0
				// obtains the encoded length. The array is then sized to that length, filled by
				// the second call, and trimmed to the written Size.
				SBUtils.__Global.SetLength(ref Value, 0);
				try
				{
					int Size = 0;
					SeqTag.GetField(i).SaveToBuffer(ref Value, 0, ref Size);
					SBUtils.__Global.SetLength(ref Value, Size);
					SeqTag.GetField(i).SaveToBuffer(ref Value, 0, ref Size);
					SBUtils.__Global.SetLength(ref Value, Size);
					FTempValue = new TElAttributeValue();
					// The value is assigned through the setter, which calls CloneArray. The local
					// buffer is then released in the finally block.
					FTempValue.Value = Value;
					FAttrValues.Add(FTempValue);
				}
				finally
				{
					SBUtils.__Global.ReleaseArray(ref Value);
				}
			}
		}

		/// <summary>
		/// Writes SEQUENCE { INTEGER id, OBJECT IDENTIFIER type, SET of values }, the layout
		/// LoadFromTag checks. Fields are appended, so Tag should arrive empty.
		/// </summary>
		protected internal void SaveToTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			Tag.TagId = SBASN1Tree.__Global.SB_ASN1_SEQUENCE;
			TElASN1ConstrainedTag SeqTag;
			TElASN1ConstrainedTag ValueTag;
			TElASN1SimpleTag SimpleTag;

			SimpleTag = (TElASN1SimpleTag)(TElASN1CustomTag)(Tag.GetField(Tag.AddField(false)));
			SBASN1Tree.__Global.ASN1WriteInteger(SimpleTag, (int)(FBodyPartId));
			SimpleTag = (TElASN1SimpleTag)(TElASN1CustomTag)(Tag.GetField(Tag.AddField(false)));
			SimpleTag.TagId = SBASN1Tree.__Global.SB_ASN1_OBJECT;
			SimpleTag.Content = FAttrType;
			SeqTag = (TElASN1ConstrainedTag)(TElASN1CustomTag)(Tag.GetField(Tag.AddField(true)));
			SeqTag.TagId = SBASN1Tree.__Global.SB_ASN1_SET;
			TElAttributeValue FTempVal;
			for (int i = 0, loopTemp = FAttrValues.Count - 1; i <= loopTemp; i++)
			{
				FTempVal = FAttrValues[i] as TElAttributeValue;
				// Each stored encoding is parsed back into a headerless constructed child, so it
				// appears unchanged inside the SET. Bytes that fail to load throw "Wrong
				// parameters set".
				ValueTag = (TElASN1ConstrainedTag)(TElASN1CustomTag)(SeqTag.GetField(SeqTag.AddField(true)));
				ValueTag.WriteHeader = false;
				if (!ValueTag.LoadFromBuffer(FTempVal.Value, 0, FTempVal.Value == null ? 0 : ((Array)(FTempVal.Value)).Length))
					throw new EElCertificateRequestError("Wrong parameters set");
			}
		}

		protected internal void SetAttrType(byte[] V)
		{
			FAttrType = SBUtils.__Global.CloneArray(V);
		}

		public TElTaggedAttribute() : base()
		{
			FBodyPartId = 0;
			FAttrType = SBUtils.__Global.EmptyArray();
			FAttrValues = new SBLists.ArrayList();
		}

		/// <summary>
		/// Every entry in AttrValues is treated as owned and freed here, followed by the list
		/// itself.
		/// </summary>
		public override void Destroy()
		{
			TElAttributeValue FTempVal;
			for (int i = 0, loopTemp = FAttrValues.Count - 1; i <= loopTemp; i++)
			{
				FTempVal = FAttrValues[i] as TElAttributeValue;
				object temp = FTempVal;
				SBUtils.__Global.FreeAndNil(ref temp);
				FTempVal = (TElAttributeValue)(temp);
			}
			object temp_1 = FAttrValues;
			SBUtils.__Global.FreeAndNil(ref temp_1);
			FAttrValues = (SBLists.ArrayList)(temp_1);
			base.Destroy();
		}


		public uint BodyPartId
		{
			get { return FBodyPartId; }
			set { FBodyPartId = value; }
		}

		public byte[] AttrType
		{
			get { return FAttrType; }
			set { SetAttrType(value); }
		}

		/// <summary>
		/// Returns the live list, so callers add or remove TElAttributeValue objects directly.
		/// SaveToTag reads each entry with an as cast.
		/// </summary>
		public SBLists.ArrayList AttrValues
		{
			get { return FAttrValues; }
		}
	}

	/// <summary>
	/// A PKCS#10 request paired with a body part id. The constructor creates the request object,
	/// and Destroy frees whichever request object is held at that time.
	/// </summary>
	public class TElTaggedCertificationRequest : SBBaseClasses.TSBDisposableBase
	{
		private uint FBodyPartId;
		private SBPKCS10.TElCertificateRequest FCertificationRequest;
		private uint GetBodyPartId()
		{
			uint result;
			result = FBodyPartId;
			return result;
		}
		
		private void SetBodyPartId(uint Value)
		{
			FBodyPartId = Value;
		}
		
		private SBPKCS10.TElCertificateRequest GetCertificationRequest()
		{
			SBPKCS10.TElCertificateRequest result;
			result = FCertificationRequest;
			return result;
		}
		
		private void SetCertificationRequest(SBPKCS10.TElCertificateRequest Value)
		{
			FCertificationRequest = Value;
		}
		
		/// <summary>
		/// Requires a constructed node holding exactly an INTEGER and a constructed SEQUENCE. The
		/// node's own tag is not checked here, because TElTaggedRequest.LoadFromTag picks this type
		/// by tag 0xA0.
		/// </summary>
		protected internal void LoadFromTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			TElASN1ConstrainedTag SeqTag;
			byte[] FBuffer = null;

			if (!Tag.IsConstrained || Tag.Count != 2 || !Tag.GetField(0).CheckType(SBASN1Tree.__Global.SB_ASN1_INTEGER, false) ||
			      !Tag.GetField(1).CheckType(SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true))
			{
				throw new EElCertificateRequestError("Invalid full PKI request data");
			}

			try
			{
				FBodyPartId = (uint)(SBASN1Tree.__Global.ASN1ReadInteger((TElASN1SimpleTag)(TElASN1CustomTag)(Tag.GetField(0))));
				SeqTag = (TElASN1ConstrainedTag)(TElASN1CustomTag)(Tag.GetField(1));
				SBUtils.__Global.SetLength(ref FBuffer, 0);
				int Size = 0;
				// The SEQUENCE is re-encoded into FBuffer with the two-call sizing and parsed by
				// the existing request object. The finally block releases the buffer even if
				// parsing throws.
				SeqTag.SaveToBuffer(ref FBuffer, 0, ref Size);
				SBUtils.__Global.SetLength(ref FBuffer, Size);
				SeqTag.SaveToBuffer(ref FBuffer, 0, ref Size);
				SBUtils.__Global.SetLength(ref FBuffer, Size);
				FCertificationRequest.LoadFromBuffer(FBuffer);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref FBuffer);
			}
		}

		/// <summary>
		/// Writes tag 0xA0, then the body part id, then the request's own encoding, placed
		/// unchanged through a headerless child. The request is encoded twice before the try block,
		/// first to size FBuffer and then to fill it.
		/// </summary>
		protected internal void SaveToTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			TElASN1ConstrainedTag SeqTag;
			TElASN1SimpleTag SimpleTag;
			byte[] FBuffer = null;

			Tag.TagId = 0xA0;
			SimpleTag = (TElASN1SimpleTag)(TElASN1CustomTag)(Tag.GetField(Tag.AddField(false)));
			SBASN1Tree.__Global.ASN1WriteInteger(SimpleTag, (int)(FBodyPartId));
			SBUtils.__Global.SetLength(ref FBuffer, 0);
			int Size = 0;
			FCertificationRequest.SaveToBuffer(ref FBuffer, ref Size);
			SBUtils.__Global.SetLength(ref FBuffer, Size);
			FCertificationRequest.SaveToBuffer(ref FBuffer, ref Size);
			SBUtils.__Global.SetLength(ref FBuffer, Size);
			try
			{
				SeqTag = (TElASN1ConstrainedTag)(TElASN1CustomTag)(Tag.GetField(Tag.AddField(true)));
				SeqTag.WriteHeader = false;
				if (!SeqTag.LoadFromBuffer(FBuffer, 0, FBuffer == null ? 0 : ((Array)(FBuffer)).Length))
					throw new EElCertificateRequestError("Wrong parameters set");
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref FBuffer);
			}
		}

		public TElTaggedCertificationRequest() : base()
		{
			FBodyPartId = 0;
			FCertificationRequest = new SBPKCS10.TElCertificateRequest();
		}

		public override void Destroy()
		{
			object temp = FCertificationRequest;
			SBUtils.__Global.FreeAndNil(ref temp);
			FCertificationRequest = (SBPKCS10.TElCertificateRequest)(temp);
			base.Destroy();
		}


		public uint BodyPartId
		{
			get { 
				return GetBodyPartId(); }
			set { SetBodyPartId(value); }
		}

		public SBPKCS10.TElCertificateRequest CertificationRequest
		{
			get { 
				return GetCertificationRequest(); }
			set { SetCertificationRequest(value); }
		}
	}

	/// <summary>
	/// A request in a format named by an OID: body part id, message type as OID content bytes, and
	/// the message value kept as its full encoding.
	/// </summary>
	public class TElExternallyDefinedCertificationRequest : SBBaseClasses.TSBDisposableBase
	{
		private uint FBodyPartId;
		private byte[] FMessageType;
		private byte[] FMessageValue;
		private uint GetBodyPartId()
		{
			uint result;
			result = FBodyPartId;
			return result;
		}
		
		private void SetBodyPartId(uint Value)
		{
			FBodyPartId = Value;
		}
		
		private byte[] GetMessageType()
		{
			byte[] result;
			result = FMessageType;
			return result;
		}
		
		private void SetMessageType(byte[] Value)
		{
			FMessageType = SBUtils.__Global.CloneArray(Value);
		}
		
		private byte[] GetMessageValue()
		{
			byte[] result;
			result = FMessageValue;
			return result;
		}
		
		private void SetMessageValue(byte[] Value)
		{
			FMessageValue = SBUtils.__Global.CloneArray(Value);
		}
		
		protected internal void LoadFromTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			// Only the first two children are type-checked. The third may be any element, and its
			// complete encoding becomes MessageValue.
			if (!Tag.IsConstrained || Tag.Count != 3 || !Tag.GetField(0).CheckType(SBASN1Tree.__Global.SB_ASN1_INTEGER, false) ||
			     !Tag.GetField(1).CheckType(SBASN1Tree.__Global.SB_ASN1_OBJECT, false))
			{
				throw new EElCertificateRequestError("Invalid full PKI request data");
			}

			FBodyPartId = (uint)(SBASN1Tree.__Global.ASN1ReadInteger((TElASN1SimpleTag)(TElASN1CustomTag)(Tag.GetField(0))));
			FMessageType = ((TElASN1SimpleTag)(TElASN1CustomTag)(Tag.GetField(1))).Content;
			TElASN1CustomTag ValueTag;
			ValueTag = Tag.GetField(2) as TElASN1CustomTag;
			SBUtils.__Global.SetLength(ref FMessageValue, 0);
			int Size = 0;
			ValueTag.SaveToBuffer(ref FMessageValue, 0, ref Size);
			SBUtils.__Global.SetLength(ref FMessageValue, Size);
			ValueTag.SaveToBuffer(ref FMessageValue, 0, ref Size);
			SBUtils.__Global.SetLength(ref FMessageValue, Size);
		}

		protected internal void SaveToTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			// 0xA2 is the tag that TElTaggedRequest.LoadFromTag maps to this type.
			Tag.TagId = 0xA2;
			TElASN1ConstrainedTag SeqTag;
			TElASN1SimpleTag SimpleTag;
			SimpleTag = (TElASN1SimpleTag)(TElASN1CustomTag)(Tag.GetField(Tag.AddField(false)));
			SBASN1Tree.__Global.ASN1WriteInteger(SimpleTag, (int)(FBodyPartId));
			SimpleTag = (TElASN1SimpleTag)(TElASN1CustomTag)(Tag.GetField(Tag.AddField(false)));
			SimpleTag.TagId = SBASN1Tree.__Global.SB_ASN1_OBJECT;
			SimpleTag.Content = FMessageType;
			SeqTag = (TElASN1ConstrainedTag)(TElASN1CustomTag)(Tag.GetField(Tag.AddField(true)));
			SeqTag.WriteHeader = false;
			// The stored encoding is loaded back into a headerless child. A false result from
			// LoadFromBuffer throws EElCertificateRequestError.
			if (!SeqTag.LoadFromBuffer(FMessageValue, 0, FMessageValue == null ? 0 : ((Array)(FMessageValue)).Length))
				throw new EElCertificateRequestError("Wrong parameters set");
		}

		public TElExternallyDefinedCertificationRequest() : base()
		{
			FBodyPartId = 0;
			FMessageType = SBUtils.__Global.EmptyArray();
			FMessageValue = SBUtils.__Global.EmptyArray();
		}

		public override void Destroy()
		{
			base.Destroy();
		}


		public uint BodyPartId
		{
			get { 
				return GetBodyPartId(); }
			set { SetBodyPartId(value); }
		}

		public byte[] MessageType
		{
			get { 
				return GetMessageType(); }
			set { SetMessageType(value); }
		}

		public byte[] MessageValue
		{
			get { 
				return GetMessageValue(); }
			set { SetMessageValue(value); }
		}
	}

	/// <summary>
	/// Holds one of three alternatives chosen by the node's tag: 0xA0 a PKCS#10 request, 0xA1 raw
	/// CRMF message bytes, 0xA2 an externally defined request.
	/// </summary>
	public class TElTaggedRequest : SBBaseClasses.TSBDisposableBase
	{
		private TElTaggedCertificationRequest FTaggedCertificationRequest;
		private byte[] FCertReqMsg;
		private TElExternallyDefinedCertificationRequest FExternallyDefinedCertificationRequest;
		/// <summary>
		/// When several alternatives are set, a non-null TaggedCertificationRequest wins, then a
		/// non-empty CertReqMsg, then a non-null external request. SaveToTag uses the same order.
		/// For example, with 10 bytes in CertReqMsg plus an external request, the type is trtCRMF
		/// and only those bytes are written.
		/// </summary>
		private TSBTaggedRequestType GetType()
		{
			TSBTaggedRequestType result;
			if (FTaggedCertificationRequest != null)
				result = TSBTaggedRequestType.trtPKCS10;
			else if ((FCertReqMsg != null ? ((Array)(FCertReqMsg)).Length : 0) > 0)
				result = TSBTaggedRequestType.trtCRMF;
			else if (ExternallyDefinedCertificationRequest != null)
				result = TSBTaggedRequestType.trtExternal;
			else
				result = TSBTaggedRequestType.trtUnknown;
			return result;
		}
		
		private TElTaggedCertificationRequest GetTaggedCertificationRequest()
		{
			TElTaggedCertificationRequest result;
			result = FTaggedCertificationRequest;
			return result;
		}
		
		private void SetTaggedCertificationRequest(TElTaggedCertificationRequest Value)
		{
			FTaggedCertificationRequest = Value;
		}
		
		private byte[] GetCertReqMsg()
		{
			byte[] result;
			result = FCertReqMsg;
			return result;
		}
		
		private void SetCertReqMsg(byte[] Value)
		{
			FCertReqMsg = SBUtils.__Global.CloneArray(Value);
		}
		
		private TElExternallyDefinedCertificationRequest GetExternallyDefinedCertificationRequest()
		{
			TElExternallyDefinedCertificationRequest result;
			result = FExternallyDefinedCertificationRequest;
			return result;
		}
		
		private void SetExternallyDefinedCertificationRequest(TElExternallyDefinedCertificationRequest Value)
		{
			FExternallyDefinedCertificationRequest = Value;
		}
		
		/// <summary>
		/// A 0xA0 node always gets a new TElTaggedCertificationRequest, while a 0xA2 node reuses an
		/// existing external request object if one is held. For 0xA1, the whole node, tag included,
		/// is stored in CertReqMsg.
		/// </summary>
		protected internal void LoadFromTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			if (Tag.CheckType(0xA0, true))
			{
				FTaggedCertificationRequest = new TElTaggedCertificationRequest();
				FTaggedCertificationRequest.LoadFromTag(Tag);
			}
			else if (Tag.CheckType(0xA1, true))
			{
				SBUtils.__Global.SetLength(ref FCertReqMsg, 0);
				int Size = 0;
				Tag.SaveToBuffer(ref FCertReqMsg, 0, ref Size);
				SBUtils.__Global.SetLength(ref FCertReqMsg, Size);
				Tag.SaveToBuffer(ref FCertReqMsg, 0, ref Size);
				SBUtils.__Global.SetLength(ref FCertReqMsg, Size);
			}
			else if (Tag.CheckType(0xA2, true))
			{
				if (FExternallyDefinedCertificationRequest == null)
					FExternallyDefinedCertificationRequest = new TElExternallyDefinedCertificationRequest();
				FExternallyDefinedCertificationRequest.LoadFromTag(Tag);
			}
			else
			{
				throw new EElCertificateRequestError("Invalid full PKI request data");
			}
		}

		/// <summary>
		/// For CRMF, the stored bytes are loaded into Tag and then TagId is forced to 0xA1. With no
		/// alternative set, "Wrong parameters set" is thrown.
		/// </summary>
		protected internal void SaveToTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			if (FTaggedCertificationRequest != null)
				FTaggedCertificationRequest.SaveToTag(Tag);
			else if (FCertReqMsg != null && (FCertReqMsg != null ? ((Array)(FCertReqMsg)).Length : 0) > 0)
			{
				if (!Tag.LoadFromBuffer(FCertReqMsg, 0, FCertReqMsg == null ? 0 : ((Array)(FCertReqMsg)).Length))
					throw new EElCertificateRequestError("Wrong parameters set");
				Tag.TagId = 0xA1;
			}
			else if (FExternallyDefinedCertificationRequest != null)
				FExternallyDefinedCertificationRequest.SaveToTag(Tag);
			else
				throw new EElCertificateRequestError("Wrong parameters set");
		}

		/// <summary>
		/// All alternatives start empty, so RequestType is trtUnknown until one is loaded or
		/// assigned.
		/// </summary>
		public TElTaggedRequest() : base()
		{
			FTaggedCertificationRequest = null;
			FCertReqMsg = SBUtils.__Global.EmptyArray();
			FExternallyDefinedCertificationRequest = null;
		}

		/// <summary>
		/// Frees the PKCS#10 and external request objects held, including ones assigned through the
		/// setters.
		/// </summary>
		public override void Destroy()
		{
			object temp;
			if (FTaggedCertificationRequest != null)
			{
				temp = FTaggedCertificationRequest;
				SBUtils.__Global.FreeAndNil(ref temp);
				FTaggedCertificationRequest = (TElTaggedCertificationRequest)(temp);
			}
			if (FExternallyDefinedCertificationRequest != null)
			{
				temp = FExternallyDefinedCertificationRequest;
				SBUtils.__Global.FreeAndNil(ref temp);
				FExternallyDefinedCertificationRequest = (TElExternallyDefinedCertificationRequest)(temp);
			}
			base.Destroy();
		}


		public TSBTaggedRequestType RequestType
		{
			get { 
				return GetType(); }
		}

		public TElTaggedCertificationRequest TaggedCertificationRequest
		{
			get { 
				return GetTaggedCertificationRequest(); }
			set { SetTaggedCertificationRequest(value); }
		}

		public byte[] CertReqMsg
		{
			get { 
				return GetCertReqMsg(); }
			set { SetCertReqMsg(value); }
		}

		public TElExternallyDefinedCertificationRequest ExternallyDefinedCertificationRequest
		{
			get { 
				return GetExternallyDefinedCertificationRequest(); }
			set { SetExternallyDefinedCertificationRequest(value); }
		}
	}

	/// <summary>
	/// Content type as OID content bytes, plus the single element inside an explicit [0] wrapper,
	/// kept as its full encoding.
	/// </summary>
	public class TElContentInfo : SBBaseClasses.TSBDisposableBase
	{
		private byte[] FContentType;
		private byte[] FContent;
		protected internal void LoadFromTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			TElASN1ConstrainedTag SeqTag;
			TElASN1CustomTag IntegerTag;

			// Requires a constructed node holding a primitive OBJECT IDENTIFIER followed by a
			// constructed 0xA0 wrapper. The wrapper must in turn hold exactly one element.
			if (!Tag.IsConstrained || Tag.Count != 2 || !Tag.GetField(0).CheckType(SBASN1Tree.__Global.SB_ASN1_OBJECT, false) ||
			      !Tag.GetField(1).CheckType(0xA0, true))
			{
				throw new EElCertificateRequestError("Invalid full PKI request data");
			}

			FContentType = ((TElASN1SimpleTag)(TElASN1CustomTag)(Tag.GetField(0))).Content;
			SeqTag = (TElASN1ConstrainedTag)(TElASN1CustomTag)(Tag.GetField(1));
			if (SeqTag.Count != 1)
			{
				throw new EElCertificateRequestError("Invalid full PKI request data");
			}
			// The inner element, of any type, is re-encoded into FContent with the two-call
			// sizing.
			IntegerTag = SeqTag.GetField(0);
			SBUtils.__Global.SetLength(ref FContent, 0);
			int Size = 0;
			IntegerTag.SaveToBuffer(ref FContent, 0, ref Size);
			SBUtils.__Global.SetLength(ref FContent, Size);
			IntegerTag.SaveToBuffer(ref FContent, 0, ref Size);
			SBUtils.__Global.SetLength(ref FContent, Size);
		}

		/// <summary>
		/// Writes SEQUENCE { OID, [0] { content } }. The content sits in a headerless simple child,
		/// so the stored encoding appears inside [0] byte for byte.
		/// </summary>
		protected internal void SaveToTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			Tag.TagId = SBASN1Tree.__Global.SB_ASN1_SEQUENCE;
			TElASN1SimpleTag SimpleTag;
			TElASN1ConstrainedTag SeqTag;

			SimpleTag = (TElASN1SimpleTag)(TElASN1CustomTag)(Tag.GetField(Tag.AddField(false)));
			SimpleTag.TagId = SBASN1Tree.__Global.SB_ASN1_OBJECT;
			SimpleTag.Content = FContentType;
			SeqTag = (TElASN1ConstrainedTag)(TElASN1CustomTag)(Tag.GetField(Tag.AddField(true)));
			SeqTag.TagId = 0xA0;
			SimpleTag = (TElASN1SimpleTag)(TElASN1CustomTag)(SeqTag.GetField(SeqTag.AddField(false)));
			SimpleTag.WriteHeader = false;
			SimpleTag.Content = FContent;
		}

		protected internal void SetContentType(byte[] V)
		{
			FContentType = SBUtils.__Global.CloneArray(V);
		}

		protected internal void SetContent(byte[] V)
		{
			FContent = SBUtils.__Global.CloneArray(V);
		}

		public TElContentInfo() : base()
		{
			FContentType = SBUtils.__Global.EmptyArray();
			FContent = SBUtils.__Global.EmptyArray();
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		public byte[] ContentType
		{
			get { return FContentType; }
			set { SetContentType(value); }
		}

		public byte[] Content
		{
			get { return FContent; }
			set { SetContent(value); }
		}
	}
}
