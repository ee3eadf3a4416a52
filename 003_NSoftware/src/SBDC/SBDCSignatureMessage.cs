/*
 * Defines a signature message that holds a signature type, raw signature bytes, a list of
 * parameter strings and a list of target strings, and moves them into and out of a TElDCNode tree
 * under fixed element names. CustomSaveToNode writes SigType, SigValue, SigParams and Targets, and
 * CustomLoadFromNode reads the same names back, decoding SigValue as base16. Both methods log the
 * field values at debug level, but only when a global dumper exists and its level is not ddlNone.
 * Assign and Clone copy all four fields, and the nested MetaClass acts as a factory for the type.
 * The file also declares an exception type for async state errors and a comparer that orders
 * messages by ID.
 */
using SBStringList;
using SBDCEnc;
using SBUtils;
using SBEncoding;
using SBDumper;
using SBStrUtils;
using System;

namespace SBDC
{
	/// <summary>
	/// This class represents a DC signature message.
	/// </summary>
	public class TElDCSignatureMessage : TElDCBaseMessage
	{
		/// <summary>
		/// Owned list of target strings, created in both constructors and freed in Destroy; it has
		/// only a getter, so callers change the contents in place.
		/// </summary>
		protected internal TElStringList FTargets;

		protected internal string FSignatureType;

		/// <summary>
		/// Starts as an empty array, never null; the Signature setter stores whatever array it is
		/// given, while Assign stores a copy made by CloneArray.
		/// </summary>
		protected internal byte[] FSignature;

		/// <summary>
		/// Owned parameter list with the same lifetime and getter-only access as FTargets.
		/// </summary>
		protected internal TElStringList FSignatureParams;
		protected internal override string GetMessageTypeID()
		{
			return "Message.Sig";
		}

		protected internal override void CustomSaveToNode(TElDCNode Node)
		{
			TElDCSignatureMessage Self = this;

			// Both checks must pass before any log text is built, so the string building and loops
			// cost nothing when no dumper is set or logging is off.
			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Base", "SBDC", "TElDCSignatureMessage", "CustomSaveToNode", "SignatureType: " + FSignatureType);
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Base", "SBDC", "TElDCSignatureMessage", "CustomSaveToNode", "Signature: " + SBUtils.__Global.BinaryToString(FSignature));
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Base", "SBDC", "TElDCSignatureMessage", "CustomSaveToNode", "SignatureParams: " + SBStrUtils.__Global.IntToStr(FSignatureParams.Count));
					// Count-driven loop: stop starts at Count - 1, so an empty list gives -1 and
					// the body is skipped; otherwise stop becomes Count and the do-while runs i
					// from 0 to Count - 1, e.g. Count 3 gives stop 2, then 3, and writes items 0,
					// 1 and 2.
					int i = 0;
					int stop = FSignatureParams.Count - 1;
					if (i <= stop)
					{
						stop++;
						do
						{
							SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Base", "SBDC", "TElDCSignatureMessage", "CustomSaveToNode", FSignatureParams[i]);
							i++;
						}
						while (i != stop);
					}
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Base", "SBDC", "TElDCSignatureMessage", "CustomSaveToNode", "Targets: " + SBStrUtils.__Global.IntToStr(FTargets.Count));
					stop = FTargets.Count - 1;
					i = 0;
					if (i <= stop)
					{
						stop++;
						do
						{
							SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Base", "SBDC", "TElDCSignatureMessage", "CustomSaveToNode", FTargets[i]);
							i++;
						}
						while (i != stop);
					}
				}
			}

			// These element names must match the names CustomLoadFromNode reads, or a saved
			// message will not load its fields back.
			Node.AddNode("SigType", FSignatureType);
			// The byte array is written as a string; the load path base16-decodes this value, so
			// the two conversions must stay paired.
			Node.AddNode("SigValue", SBUtils.__Global.BinaryToString(FSignature));
			Node.AddNode("SigParams", FSignatureParams, "Param");
			Node.AddNode("Targets", FTargets, "Target");
		}

		protected internal override void CustomLoadFromNode(TElDCNode Node)
		{
			TElDCSignatureMessage Self = this;
			// Targets is emptied first so that loading into a reused message does not leave
			// earlier targets mixed in with the loaded ones.
			FTargets.Clear();
			// A missing SigType element yields the empty-string default.
			FSignatureType = Node.ReadString("SigType", "", false);
			// SigValue is read as text and base16-decoded back into the signature bytes.
			FSignature = SBEncoding.__Global.Base16DecodeString(Node.ReadString("SigValue", "", false));
			Node.ReadStringList("SigParams", FSignatureParams, false);
			Node.ReadStringList("Targets", FTargets, false);

			// Logging runs after reading, so it shows the values just loaded rather than the
			// earlier state.
			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Base", "SBDC", "TElDCSignatureMessage", "CustomLoadFromNode", "SignatureType: " + FSignatureType);
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Base", "SBDC", "TElDCSignatureMessage", "CustomLoadFromNode", "Signature: " + SBUtils.__Global.BinaryToString(FSignature));
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Base", "SBDC", "TElDCSignatureMessage", "CustomLoadFromNode", "SignatureParams: " + SBStrUtils.__Global.IntToStr(FSignatureParams.Count));
					int i = 0;
					int stop = FSignatureParams.Count - 1;
					if (i <= stop)
					{
						stop++;
						do
						{
							SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Base", "SBDC", "TElDCSignatureMessage", "CustomLoadFromNode", FSignatureParams[i]);
							i++;
						}
						while (i != stop);
					}
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Base", "SBDC", "TElDCSignatureMessage", "CustomLoadFromNode", "Targets: " + SBStrUtils.__Global.IntToStr(FTargets.Count));
					stop = FTargets.Count - 1;
					i = 0;
					if (i <= stop)
					{
						stop++;
						do
						{
							SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Base", "SBDC", "TElDCSignatureMessage", "CustomLoadFromNode", FTargets[i]);
							i++;
						}
						while (i != stop);
					}
				}
			}
		}

		/// <summary>
		/// All fields start empty, not null, so a new message can be saved or logged before
		/// anything is set.
		/// </summary>
		public TElDCSignatureMessage()
		{
			FTargets = new TElStringList();
			FSignatureType = "";
			FSignature = SBUtils.__Global.EmptyArray();
			FSignatureParams = new TElStringList();
		}

		/// <summary>
		/// The base constructor handles OrigMessage; this class's own fields still start empty and
		/// are not taken from OrigMessage.
		/// </summary>
		public TElDCSignatureMessage(TElDCBaseMessage OrigMessage) : base(OrigMessage)
		{
			FTargets = new TElStringList();
			FSignatureType = "";
			FSignature = SBUtils.__Global.EmptyArray();
			FSignatureParams = new TElStringList();
		}

		/// <summary>
		/// Each list goes through FreeAndNil via an object temporary because the call takes an
		/// object reference; afterwards both fields are null, so the message must not be used
		/// again.
		/// </summary>
		public override void Destroy()
		{
			object TempObj = FTargets;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FTargets = (TElStringList)TempObj;
			TempObj = FSignatureParams;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FSignatureParams = (TElStringList)TempObj;
			base.Destroy();
		}

		/// <summary>
		/// Any source that is not a signature message raises EElDCMessageError before anything is
		/// changed. Base fields are copied first, then the lists are copied through their own
		/// Assign and the signature bytes are cloned, so the two messages share no mutable data.
		/// </summary>
		public override void Assign(TElDCBaseMessage Source)
		{
			if (!(Source is TElDCSignatureMessage))
			{
				throw new EElDCMessageError("Bad object type");
			}

			base.Assign(Source);
			FTargets.Assign((Source as TElDCSignatureMessage).Targets);
			FSignatureType = (Source as TElDCSignatureMessage).SignatureType;
			FSignature = SBUtils.__Global.CloneArray((Source as TElDCSignatureMessage).Signature);
			FSignatureParams.Assign((Source as TElDCSignatureMessage).SignatureParams);
		}

		public override TElDCBaseMessage CreateInstance()
		{
			// Returns a new empty message; unlike Clone, nothing is copied from this one.
			TElDCBaseMessage Result = new TElDCSignatureMessage();
			return Result;
		}

		public override TElDCBaseMessage Clone()
		{
			TElDCBaseMessage Result = new TElDCSignatureMessage();
			// Clone is a new instance plus Assign, so it copies exactly what Assign copies.
			Result.Assign(this);
			return Result;
		}

		public TElStringList Targets
		{
			get { return FTargets; }
		}

		public string SignatureType
		{
			get { return FSignatureType; }
			set { FSignatureType = value; }
		}

		public byte[] Signature
		{
			get { return FSignature; }
			// The array is stored without copying, so later changes by the caller to that array
			// also show up in this message.
			set { FSignature = value; }
		}

		public TElStringList SignatureParams
		{
			get { return FSignatureParams; }
		}


		/// <summary>
		/// Returns the metaclass of the object.
		/// </summary>
		public override TElDCBaseMessage.MetaClass GetMetaClass()
		{
			return TElDCSignatureMessage.MetaClass.Instance;
		}


		/// <summary>
		/// The metaclass of the class.
		/// </summary>
		public new class MetaClass : TElDCBaseMessage.MetaClass
		{
			/// <summary>
			/// Single shared instance, set once by the static constructor; the protected
			/// constructor keeps other code from making more.
			/// </summary>
			public new static readonly TElDCSignatureMessage.MetaClass Instance;
			protected MetaClass() : base()
			{
			}

			static MetaClass()
			{
				Instance = new TElDCSignatureMessage.MetaClass();
			}
			public override Type ActualType()
			{
				return typeof(TElDCSignatureMessage);
			}


			public override object @new()
			{
				return new TElDCSignatureMessage();
			}


			/// <summary>
			/// Builds the message through the constructor that passes OrigMessage to the base
			/// class.
			/// </summary>
			public override object @new(TElDCBaseMessage OrigMessage)
			{
				return new TElDCSignatureMessage(OrigMessage);
			}
		}
	}

	/// <summary>
	/// This exception is raised on async state errors.
	/// </summary>
	public class EElDCAsyncStateError : SBBaseClasses.ESecureBlackboxError
	{
		/// <summary>
		/// Each constructor passes its arguments unchanged to the matching ESecureBlackboxError
		/// constructor.
		/// </summary>
		public EElDCAsyncStateError(string AMessage) : base(AMessage)
		{
		}

		public EElDCAsyncStateError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		public EElDCAsyncStateError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElDCAsyncStateError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElDCAsyncStateError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElDCAsyncStateError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElDCAsyncStateError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElDCAsyncStateError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElDCAsyncStateError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElDCAsyncStateError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElDCAsyncStateError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElDCAsyncStateError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElDCAsyncStateError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElDCAsyncStateError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElDCAsyncStateError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElDCAsyncStateError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElDCAsyncStateError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElDCAsyncStateError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElDCAsyncStateError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}

	/// <summary>
	/// The comparer which compares the messages basing on their IDs.
	/// </summary>
	public class TElDCSigMessageSortComparer : System.Collections.IComparer
	{
		public int Compare(object Item1, object Item2)
		{
			// Both items are cast with as, so an item that is not a TElDCBaseMessage becomes null
			// and reading its ID throws NullReferenceException. The sign of the CompareStr result
			// on the two IDs decides the order.
			int Result = SBUtils.__Global.CompareStr((Item1 as TElDCBaseMessage).ID, (Item2 as TElDCBaseMessage).ID);
			return Result;
		}
	}

}
