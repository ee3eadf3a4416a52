/*
 * Carries the result of an operation: the operation kind, a result byte array and an RDN of keys.
 * Saving writes Operation as text, OperationResult as a string and the keys as a subtree named
 * Keys, with Key passed as the child name. Loading reads the same names, decodes the result with
 * Base16DecodeString and clears the keys before filling them. The fields are set up in
 * InitializeMessage rather than in the constructors, whose bodies are empty. Clone fills a fresh
 * instance through Assign.
 */
namespace SBDC
{
	using System;
	
	using SBStrUtils;
	

	using SBRDN = SBRDN;
	
	using SBUtils = SBUtils;
	
	using SBEncoding = SBEncoding;
	using SBDumper = SBDumper;
	
	using SBDCEnc = SBDCEnc;
	
	public class TElDCOperationResponseMessage : TElDCBaseMessage
	{
		protected internal TSBDCOperation FOperation;
		protected internal byte[] FOperationResult;
		/// <summary>
		/// An owned RDN, created in InitializeMessage and freed in Destroy. Loading and Assign
		/// change its contents in place.
		/// </summary>
		protected internal SBRDN.TElRelativeDistinguishedName FKeysRDN;
		
		protected internal override string GetMessageTypeID()
		{
			string Result;
			Result = "Message.OperationResponse";
			return Result;
		}

		protected internal override void CustomSaveToNode(SBDCEnc.TElDCNode Node)
		{
			TElDCOperationResponseMessage _;
			_ = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Base", "SBDC", "TElDCOperationResponseMessage", "CustomSaveToNode", "Operation: " + __Global.OperationTypeToStr(FOperation));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Base", "SBDC", "TElDCOperationResponseMessage", "CustomSaveToNode", "OperationResult: " + SBUtils.__Global.BinaryToString(FOperationResult));
			}
			Node.AddNode("Operation", __Global.OperationTypeToStr(FOperation));
			// Saved through BinaryToString and read back with Base16DecodeString, so the two must
			// stay matched for the bytes to survive a round trip.
			Node.AddNode("OperationResult", SBUtils.__Global.BinaryToString(FOperationResult));
			Node.AddNode("Keys", FKeysRDN, "Key");
		}

		protected internal override void CustomLoadFromNode(SBDCEnc.TElDCNode Node)
		{
			TElDCOperationResponseMessage _;
			_ = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Base", "SBDC", "TElDCOperationResponseMessage", "CustomLoadFromNode", "Operation: " + Node.ReadString("Operation", "Unknown", false));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Base", "SBDC", "TElDCOperationResponseMessage", "CustomLoadFromNode", "OperationResult: " + Node.ReadString("OperationResult", "", false));
			}
			string S = Node.ReadString("Operation", "Unknown", false);
			FOperation = __Global.StrToOperationType(S);
			S = Node.ReadString("OperationResult", "", false);
			// An absent OperationResult node gives an empty string to decode.
			FOperationResult = SBEncoding.__Global.Base16DecodeString(S);
			// ReadRDN is handed the existing object, so it is cleared first to drop keys left from
			// earlier content.
			FKeysRDN.Clear();
			Node.ReadRDN("Keys", FKeysRDN, false);
		}

		protected internal void SetOperationResult(byte[] V)
		{
			FOperationResult = SBUtils.__Global.CloneArray(V);
		}

		public override void Destroy()
		{
			// The result array and the RDN are released first, and base.Destroy runs last.
			SBUtils.__Global.ReleaseArray(ref FOperationResult);
			object tempObject;
			tempObject = FKeysRDN;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FKeysRDN = (SBRDN.TElRelativeDistinguishedName) tempObject;
			base.Destroy();
		}

		public override void InitializeMessage()
		{
			// base.InitializeMessage runs first. Then this class's fields get their starting
			// values: an unknown operation, an empty result and a new empty RDN.
			base.InitializeMessage();
			FKeysRDN = new SBRDN.TElRelativeDistinguishedName();
			FOperation = TSBDCOperation.dcUnknown;
			FOperationResult = SBUtils.__Global.EmptyArray();
		}
		
		public override void Assign(TElDCBaseMessage Source)
		{
			// Only another response is accepted. Other types raise EElDCMessageError before any
			// field changes.
			if (!(Source is TElDCOperationResponseMessage))
			{
				throw new EElDCMessageError("Bad object type");
			}
			base.Assign(Source);
			FOperation = ((TElDCOperationResponseMessage) Source).FOperation;
			FOperationResult = SBUtils.__Global.CloneArray(((TElDCOperationResponseMessage) Source).FOperationResult);
			// The keys are copied into the existing RDN with Assign, so references from KeysRDN
			// stay valid and the source's object is not shared.
			FKeysRDN.Assign(((TElDCOperationResponseMessage) Source).FKeysRDN);
		}
		
		public override TElDCBaseMessage CreateInstance()
		{
			TElDCBaseMessage Result;
			Result = new TElDCOperationResponseMessage();
			return Result;
		}
		
		public override TElDCBaseMessage Clone()
		{
			TElDCBaseMessage Result;
			Result = new TElDCOperationResponseMessage();
			Result.Assign(this);
			return Result;
		}
		
		public TSBDCOperation Operation { get { return FOperation; } set { FOperation = value; } }

		public byte[] OperationResult { get { return FOperationResult; } set { SetOperationResult(value); } }

		/// <summary>
		/// Read-only: callers edit the contents of this RDN instead of replacing it.
		/// </summary>
		public SBRDN.TElRelativeDistinguishedName KeysRDN { get { return FKeysRDN; } }
		
		
		public override TElDCBaseMessage.MetaClass GetMetaClass() {return MetaClass.Instance; }
		
		public class MetaClass : TElDCBaseMessage.MetaClass  {
			public static readonly MetaClass Instance;

			protected MetaClass() : base() 
			{
			}

			static MetaClass() {
				Instance = new MetaClass();
			}
			
			public override System.Type ActualType() {return typeof(TElDCOperationResponseMessage);}
			
			public override object @new() { return new TElDCOperationResponseMessage(); }

			public override object @new(TElDCBaseMessage OrigMessage) { return new TElDCOperationResponseMessage(OrigMessage); }
		}
		
		public TElDCOperationResponseMessage() : base()
		{
		}

		public TElDCOperationResponseMessage(TElDCBaseMessage OrigMessage) : base(OrigMessage)
		{
		}
	}
}
