/*
 * Describes a requested operation on a document: the operation kind, identifiers, a source and a
 * hash-algorithm value held as byte arrays, which certificates to return, signing-certificate
 * attributes and a transaction identifier. CustomSaveToNode writes each field as a named child
 * node, turning the operation and the certificate option into text and the byte arrays into
 * strings. CustomLoadFromNode reads the same names back and decodes the byte strings with
 * Base16DecodeString. Both paths first write the values to the debug dumper when one is active.
 * Assign copies every field from another request, and Clone uses it.
 */
namespace SBDC
{
	using System;
	
	using SBStrUtils;
	
	using SBUtils;
	using SBDumper = SBDumper;

	using SBRDN = SBRDN;
	
	using SBEncoding = SBEncoding;
	using SBDCEnc = SBDCEnc;
	
	public class TElDCOperationRequestMessage : TElDCBaseMessage
	{
		/// <summary>
		/// Held as an enum, but carried in the node as text through OperationTypeToStr and
		/// StrToOperationType.
		/// </summary>
		protected internal TSBDCOperation FOperation;
		protected internal string FOperationID;
		protected internal string FDocumentID;
		protected internal byte[] FSource;
		protected internal byte[] FHashAlgorithm;
		protected internal TSBDCRequestedCertificatesOption FRequestedCertificates;
		/// <summary>
		/// A single object for the life of the message: Assign and loading fill it in place, and
		/// Destroy frees it, so callers of SigningCertInfo edit this instance directly.
		/// </summary>
		protected internal SBRDN.TElRelativeDistinguishedName FSigningCertInfo;
		/// <summary>
		/// Saved under the node name TrID, not TransactionID, and save and load must use the same
		/// key.
		/// </summary>
		protected internal string FTransactionID;
		
		protected internal override string GetMessageTypeID()
		{
			string Result;
			Result = "Message.OperationRequest";
			return Result;
		}
		
		protected internal override void CustomSaveToNode(SBDCEnc.TElDCNode Node)
		{
			TElDCOperationRequestMessage _;
			_ = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Base", "SBDC", "TElDCOperationRequestMessage", "CustomSaveToNode", "Operation: " + __Global.OperationTypeToStr(FOperation));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Base", "SBDC", "TElDCOperationRequestMessage", "CustomSaveToNode", "OperationID: " + FOperationID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Base", "SBDC", "TElDCOperationRequestMessage", "CustomSaveToNode", "DocumentID: " + FDocumentID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Base", "SBDC", "TElDCOperationRequestMessage", "CustomSaveToNode", "Source: " + SBUtils.__Global.BinaryToString(FSource));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Base", "SBDC", "TElDCOperationRequestMessage", "CustomSaveToNode", "HashAlgorithm: " + SBUtils.__Global.BinaryToString(FHashAlgorithm));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Base", "SBDC", "TElDCOperationRequestMessage", "CustomSaveToNode", "RequestedCertificates: " + __Global.RequestedCertificatesToStr(FRequestedCertificates));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Base", "SBDC", "TElDCOperationRequestMessage", "CustomSaveToNode", "TransactionID: " + FTransactionID);
			}
			// These node names are the contract with CustomLoadFromNode. Renaming one on only one
			// side makes the loader fall back to its default for that field.
			Node.AddNode("Operation", __Global.OperationTypeToStr(FOperation));
			Node.AddNode("OperationID", FOperationID);
			// DocumentID is written only when it is non-empty. The loader's default is an empty
			// string, so an empty DocumentID and a missing one load the same.
			if (!string.IsNullOrEmpty(FDocumentID))
				Node.AddNode("DocumentID", FDocumentID);
			// Byte arrays are saved through BinaryToString and read back with Base16DecodeString,
			// so the two must stay matched for a round trip.
			Node.AddNode("Source", SBUtils.__Global.BinaryToString(FSource));
			Node.AddNode("HashAlgorithm", SBUtils.__Global.BinaryToString(FHashAlgorithm));
			Node.AddNode("RequestedCerts", __Global.RequestedCertificatesToStr(FRequestedCertificates));
			// The RDN is written as a subtree named SigningCertInfo, with Element passed as the
			// child name; ReadRDN reads the same node on load.
			Node.AddNode("SigningCertInfo", FSigningCertInfo, "Element");
			Node.AddNode("TrID", FTransactionID);
		}

		protected internal override void CustomLoadFromNode(SBDCEnc.TElDCNode Node)
		{
			TElDCOperationRequestMessage _;
			_ = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				// The logged values are read raw from the node, so byte fields appear in their
				// saved text form, not decoded.
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Base", "SBDC", "TElDCOperationRequestMessage", "CustomLoadFromNode", "Operation: " + Node.ReadString("Operation", "Unknown", false));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Base", "SBDC", "TElDCOperationRequestMessage", "CustomLoadFromNode", "OperationID: " + Node.ReadString("OperationID", "", false));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Base", "SBDC", "TElDCOperationRequestMessage", "CustomLoadFromNode", "DocumentID: " + Node.ReadString("DocumentID", "", false));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Base", "SBDC", "TElDCOperationRequestMessage", "CustomLoadFromNode", "Source: " + Node.ReadString("Source", "", false));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Base", "SBDC", "TElDCOperationRequestMessage", "CustomLoadFromNode", "HashAlgorithm: " + Node.ReadString("HashAlgorithm", "", false));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Base", "SBDC", "TElDCOperationRequestMessage", "CustomLoadFromNode", "RequestedCertificates: " + Node.ReadString("RequestedCerts", "None", false));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Base", "SBDC", "TElDCOperationRequestMessage", "CustomLoadFromNode", "TransactionID: " + Node.ReadString("TrID", "", false));
			}
			// A missing Operation node yields the text Unknown, which StrToOperationType then
			// converts.
			string S = Node.ReadString("Operation", "Unknown", false);
			FOperation = __Global.StrToOperationType(S);
			FOperationID = Node.ReadString("OperationID", "", false);
			FDocumentID = Node.ReadString("DocumentID", "", false);
			S = Node.ReadString("Source", "", false);
			FSource = SBEncoding.__Global.Base16DecodeString(S);
			S = Node.ReadString("HashAlgorithm", "", false);
			FHashAlgorithm = SBEncoding.__Global.Base16DecodeString(S);
			// A missing RequestedCerts node yields the text None, which goes to
			// StrToRequestedCertificates, while the parameterless constructor starts at
			// rcoSigningOnly instead.
			FRequestedCertificates = __Global.StrToRequestedCertificates(Node.ReadString("RequestedCerts", "None", false));
			// ReadRDN is handed the existing FSigningCertInfo rather than a new object, so the
			// instance callers hold is the one that is filled.
			Node.ReadRDN("SigningCertInfo", FSigningCertInfo, false);
			FTransactionID = Node.ReadString("TrID", "", false);
		}

		protected internal void SetSource(byte[] V)
		{
			// The setters pass the value through CloneArray instead of storing the caller's
			// reference, while the getters return the stored array itself.
			FSource = SBUtils.__Global.CloneArray(V);
		}

		protected internal void SetHashAlgorithm(byte[] V)
		{
			FHashAlgorithm = SBUtils.__Global.CloneArray(V);
		}
		
		public TElDCOperationRequestMessage() : base()
		{
			// The starting values are an unknown operation, empty strings and arrays, signing-only
			// certificates and a new RDN object that this message owns.
			FOperation = TSBDCOperation.dcUnknown;
			FOperationID = SBStrUtils.__Global.EmptyString;
			FDocumentID = SBStrUtils.__Global.EmptyString;
			FSource = SBUtils.__Global.EmptyArray();
			FHashAlgorithm = SBUtils.__Global.EmptyArray();
			FRequestedCertificates = TSBDCRequestedCertificatesOption.rcoSigningOnly;
			FSigningCertInfo = new SBRDN.TElRelativeDistinguishedName();
			FTransactionID = "";
		}

		/// <summary>
		/// Sets the same starting values as the parameterless constructor, except the two
		/// identifier strings, which this body does not assign.
		/// </summary>
		public TElDCOperationRequestMessage(TElDCBaseMessage OrigMessage) : base(OrigMessage)
		{
			FOperation = TSBDCOperation.dcUnknown;
			FSource = SBUtils.__Global.EmptyArray();
			FHashAlgorithm = SBUtils.__Global.EmptyArray();
			FRequestedCertificates = TSBDCRequestedCertificatesOption.rcoSigningOnly;
			FSigningCertInfo = new SBRDN.TElRelativeDistinguishedName();
			FTransactionID = "";
		}

		public override void Destroy()
		{
			// The strings and byte arrays are released before the RDN is freed. base.Destroy runs
			// last, after all of this class's fields.
			SBUtils.__Global.ReleaseString(ref FOperationID);
			SBUtils.__Global.ReleaseString(ref FDocumentID);
			SBUtils.__Global.ReleaseArrays(ref FSource, ref FHashAlgorithm);
			SBUtils.__Global.ReleaseString(ref FTransactionID);
			object tempObject;
			tempObject = FSigningCertInfo;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FSigningCertInfo = (SBRDN.TElRelativeDistinguishedName) tempObject;
			base.Destroy();
		}
		
		public override void Assign(TElDCBaseMessage Source)
		{
			// Only another operation request is accepted. Other types raise EElDCMessageError
			// before any field changes.
			if (!(Source is TElDCOperationRequestMessage))
			{
				throw new EElDCMessageError("Bad object type");
			}
			base.Assign(Source);
			FOperation = ((TElDCOperationRequestMessage) Source).FOperation;
			FOperationID = ((TElDCOperationRequestMessage) Source).FOperationID;
			FDocumentID = ((TElDCOperationRequestMessage) Source).FDocumentID;
			// The byte arrays go through CloneArray, and the RDN is copied with Assign into the
			// existing object, so the source's RDN object is never shared.
			FSource = SBUtils.__Global.CloneArray(((TElDCOperationRequestMessage) Source).FSource);
			FHashAlgorithm = SBUtils.__Global.CloneArray(((TElDCOperationRequestMessage) Source).FHashAlgorithm);
			FRequestedCertificates = ((TElDCOperationRequestMessage) Source).FRequestedCertificates;
			FSigningCertInfo.Assign(((TElDCOperationRequestMessage) Source).FSigningCertInfo);
			FTransactionID = ((TElDCOperationRequestMessage) Source).FTransactionID;
		}
		
		public override TElDCBaseMessage CreateInstance()
		{
			TElDCBaseMessage Result;
			Result = new TElDCOperationRequestMessage();
			return Result;
		}
		
		public override TElDCBaseMessage Clone()
		{
			TElDCBaseMessage Result;
			Result = new TElDCOperationRequestMessage();
			Result.Assign(this);
			return Result;
		}
		
		public TSBDCOperation Operation { get { return FOperation; } set { FOperation = value; } }

		public string OperationID { get { return FOperationID; } set { FOperationID = value; } }

		public string DocumentID { get { return FDocumentID; } set { FDocumentID = value; } }

		public byte[] Source { get { return FSource; } set { SetSource(value); } }

		public byte[] HashAlgorithm { get { return FHashAlgorithm; } set { SetHashAlgorithm(value); } }

		public TSBDCRequestedCertificatesOption RequestedCertificates { get { return FRequestedCertificates; } set { FRequestedCertificates = value; } }

		/// <summary>
		/// Read-only: the RDN object itself stays fixed, and callers change its contents rather
		/// than replace it.
		/// </summary>
		public SBRDN.TElRelativeDistinguishedName SigningCertInfo { get { return FSigningCertInfo; } }

		public string TransactionID { get { return FTransactionID; } set { FTransactionID = value; } }
		
		public override TElDCBaseMessage.MetaClass GetMetaClass() {return MetaClass.Instance; }
		
		public class MetaClass : TElDCBaseMessage.MetaClass  {
			public static readonly MetaClass Instance;

			protected MetaClass() : base() 
			{
			}

			static MetaClass() {
				Instance = new MetaClass();
			}
			
			public override System.Type ActualType() {return typeof(TElDCOperationRequestMessage);}
			
			public override object @new() { return new TElDCOperationRequestMessage(); }

			public override object @new(TElDCBaseMessage OrigMessage) { return new TElDCOperationRequestMessage(OrigMessage); }
		}
	}

}
