/*
 * Carries an integer code and an error text, saved as the Code and ErrorMessage child nodes and
 * read back from the same names. When a dumper is present and its level is not none, each value is
 * also sent to the debug log during saving and loading. Clone makes a fresh instance and fills it
 * through Assign.
 */
namespace SBDC
{
	using System;
	
	using SBStrUtils;
	
	using SBDumper = SBDumper;
	
	using SBDCEnc = SBDCEnc;
	
	public class TElDCErrorMessage : TElDCBaseMessage
	{
		protected internal int FCode;
		protected internal string FErrorMessage;
		
		protected internal override string GetMessageTypeID()
		{
			string Result;
			Result = "Message.Error";
			return Result;
		}
		
		protected internal override void CustomSaveToNode(SBDCEnc.TElDCNode Node)
		{
			TElDCErrorMessage _;
			_ = this;
			// Logging runs only when a dumper is set and its level is not none, so normal saving
			// costs just this check.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Base", "SBDC", "TElDCErrorMessage", "CustomSaveToNode", "Code: " + SBStrUtils.__Global.IntToStr(FCode));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Base", "SBDC", "TElDCErrorMessage", "CustomSaveToNode", "ErrorMessage: " + FErrorMessage);
			}
			Node.AddNode("Code", FCode);
			Node.AddNode("ErrorMessage", FErrorMessage);
		}
		
		protected internal override void CustomLoadFromNode(SBDCEnc.TElDCNode Node)
		{
			TElDCErrorMessage _;
			_ = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				// The values are read from the node once here for the log and again below for the
				// fields, so logging does not change what is loaded.
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Base", "SBDC", "TElDCErrorMessage", "CustomLoadFromNode", "Code: " + SBStrUtils.__Global.IntToStr(Node.ReadInteger("Code", 0, false)));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Base", "SBDC", "TElDCErrorMessage", "CustomLoadFromNode", "ErrorMessage: " + Node.ReadString("ErrorMessage", "", false));
			}
			// Missing nodes give the defaults Code 0 and an empty text, the same values the
			// parameterless constructor sets.
			FCode = Node.ReadInteger("Code", 0, false);
			FErrorMessage = Node.ReadString("ErrorMessage", "", false);
		}
		
		public TElDCErrorMessage() : base()
		{
			FCode = 0;
			FErrorMessage = SBStrUtils.__Global.EmptyString;
		}

		public TElDCErrorMessage(TElDCBaseMessage OrigMessage) : base(OrigMessage)
		{
		}
		
		public override void Assign(TElDCBaseMessage Source)
		{
			// Only another error message is accepted. Any other type raises EElDCMessageError
			// before the base fields are touched.
			if (!(Source is TElDCErrorMessage))
			{
				throw new EElDCMessageError("Bad object type");
			}
			base.Assign(Source);
			FCode = ((TElDCErrorMessage) Source).FCode;
			FErrorMessage = ((TElDCErrorMessage) Source).FErrorMessage;
		}
		
		public override TElDCBaseMessage CreateInstance()
		{
			TElDCBaseMessage Result;
			Result = new TElDCErrorMessage();
			return Result;
		}
		
		public override TElDCBaseMessage Clone()
		{
			TElDCBaseMessage Result;
			Result = new TElDCErrorMessage();
			Result.Assign(this);
			return Result;
		}
		
		public int Code { get { return FCode; } set { FCode = value; } }

		public string ErrorMessage { get { return FErrorMessage; } set { FErrorMessage = value; } }
		
		public override TElDCBaseMessage.MetaClass GetMetaClass() {return MetaClass.Instance; }
		
		public class MetaClass : TElDCBaseMessage.MetaClass  {
			public static readonly MetaClass Instance;

			protected MetaClass() : base() 
			{
			}

			static MetaClass() {
				Instance = new MetaClass();
			}
			
			public override System.Type ActualType() {return typeof(TElDCErrorMessage);}
			
			public override object @new() { return new TElDCErrorMessage(); }

			public override object @new(TElDCBaseMessage OrigMessage) { return new TElDCErrorMessage(OrigMessage); }
		}
	}

}
