/*
 * Implements the shared core of a WebSocket endpoint that runs over an SSL control. Bytes arriving
 * through the control's OnData event are added to a receive buffer, split into frames, passed
 * through the extension list's Decode, and dispatched by opcode to text, binary, close, ping and
 * pong handling and to the user events. Outgoing data is split into frames of at most FrameLength
 * bytes, passed through the extension list's Encode, serialized and handed to the subclass's
 * IntDoSend under the FCS write lock. The closing handshake is tracked through FClosing and
 * FCloseDesc, and fragmented text or binary messages through FCurrentMsgType. Peer header strings
 * activate and rank configured subprotocols and extensions, and a static helper derives the
 * handshake accept key from a client key.
 */
using System;
using System.IO;

namespace SBWebSocketCommon
{
	using SBStrUtils;
	using SBUtils;
	using SBConstants;
	using SBStringList;
	using SBSharedResource;
	using SBSSLCommon;
	using SBHashFunction;
	using SBEncoding;

	/// <summary>
	/// Abstract base. Subclasses supply IntDoSend, which writes serialized frames to the transport,
	/// and IntCloseControl, which shuts the transport down. Destroy frees the lists, the receive
	/// buffer, the lock and ParentObject, but not the control.
	/// </summary>
	public abstract class TElWebSocketBase : SBBaseClasses.TSBDisposableBase
	{
		public class MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();

			protected MetaClass()
			{
				return;
			}
			public virtual System.Type ActualType()
			{
				return typeof(TElWebSocketBase);
			}
			public virtual object @new()
			{
				throw new Exception("abstract method");
			}
			public virtual object @new(TElSSLClass Control)
			{
				throw new Exception("abstract method");
			}
			public virtual string CreateWebSocketAccept(string Key)
			{
				return SBWebSocketCommon.TElWebSocketBase.ComputeAcceptKey(this, Key);
			}
		}
		
		

		
		/// <summary>
		/// Transport set by SetControl. Active reads its Active property, and its OnData event
		/// feeds IntDoData.
		/// </summary>
		protected TElSSLClass FControl;

		protected bool FOwnControl;

		/// <summary>
		/// Lock taken for writing around every frame send in SendMsg and at the start of Destroy,
		/// so two senders never write parts of their frames in between each other.
		/// </summary>
		protected TElSharedResource FCS;

		/// <summary>
		/// Set by a non-silent Close after its Close frame has been sent. From then on SendMsg
		/// refuses to send, and an incoming Close is treated as the peer's answer.
		/// </summary>
		protected bool FClosing;

		/// <summary>
		/// Close code passed to our own Close. It is reported to OnCloseConnection once the peer
		/// answers.
		/// </summary>
		protected ushort FCloseDesc;

		/// <summary>
		/// Owned object: Destroy frees whatever is stored here.
		/// </summary>
		protected object FParentObject;

		protected string FPeerSubProtocolsStr;

		protected string FPeerExtensionsStr;

		/// <summary>
		/// Frames built by this class get Mask set only while this value is 0.
		/// </summary>
		protected int FMode;

		/// <summary>
		/// Upper bound on payload bytes per frame in SendData(Stream, int); 1024 by default.
		/// </summary>
		protected int FFrameLength;

		/// <summary>
		/// Cache of the first active subprotocol, filled lazily by GetSubProtocol.
		/// </summary>
		protected TElWebSocketSubProtocol FSubProtocol;

		protected TElWebSocketSubProtocols FSubProtocols;

		protected TElWebSocketExtensions FExtensions;

		/// <summary>
		/// Received bytes not yet consumed as whole frames. AnalyzeBuffer removes complete frames
		/// from its front and keeps the rest.
		/// </summary>
		protected byte[] FBuffer;

		/// <summary>
		/// Type of a fragmented message in progress. An unfinished text or binary frame sets it,
		/// and the final continuation resets it to wmtNone.
		/// </summary>
		protected TSBMsgType FCurrentMsgType;

		/// <summary>
		/// Stateful UTF-8 decoder shared across text fragments, so a multibyte character split
		/// between two frames still decodes correctly.
		/// </summary>
		private System.Text.Decoder FTextDecoder = new System.Text.UTF8Encoding().GetDecoder();

		protected TSBWSBeforeMsgSendEvent FOnBeforeMsgSend;

		protected TSBWSMsgReceivedEvent FOnMsgReceived;

		protected TSBWSBinaryDataEvent FOnBinaryData;

		protected TSBWSTextDataEvent FOnTextData;

		protected TSBWSPongEvent FOnPong;

		protected TSBWSCloseConnectionEvent FOnCloseConnection;

		/// <summary>
		/// Writes one fully serialized frame to the transport. It is called with the FCS write lock
		/// held.
		/// </summary>
		protected abstract void IntDoSend(byte[] Buffer);

		/// <summary>
		/// Shuts the transport down. Silent is true only when called from Close with Silent set.
		/// </summary>
		protected abstract void IntCloseControl(bool Silent);

		/// <summary>
		/// With no control set, the object counts as inactive, so SendMsg throws until SetControl
		/// has been called.
		/// </summary>
		protected bool GetActive()
		{
			bool Result;
			if (FControl != null)
			{
				Result = FControl.Active;
			}
			else
			{
				Result = false;
			}
			return Result;
		}

		protected void DoBeforeMsgSend(TElWebSocketMessage Msg)
		{
			if (FOnBeforeMsgSend != null)
			{
				FOnBeforeMsgSend(this, Msg);
			}
		}

		/// <summary>
		/// The user handler sees each decoded message before the active subprotocol does, for every
		/// opcode, including control frames.
		/// </summary>
		protected void DoMsgReceived(TElWebSocketMessage Msg)
		{
			if (FOnMsgReceived != null)
			{
				FOnMsgReceived(this, Msg);
			}
			TElWebSocketSubProtocol SubProto = GetSubProtocol();
			if (SubProto != null)
			{
				SubProto.DoMsgReceived(Msg);
			}
		}

		protected void DoBinaryData(byte[] Buffer, bool Last)
		{
			if (FOnBinaryData != null)
			{
				FOnBinaryData(this, Buffer, Last);
			}
		}

		protected void DoTextData(byte[] Buffer, bool Last)
		{
			if (FOnTextData != null)
			{
				// GetCharCount and GetChars get the same flush flag. With Last false, an
				// incomplete trailing byte sequence stays in the decoder for the next fragment;
				// with Last true it is flushed. A null payload decodes as zero bytes. Decoding
				// happens only when a handler is attached.
				byte[] Data = Buffer != null ? Buffer : new byte[0];
				char[] Chars = new char[FTextDecoder.GetCharCount(Data, 0, Data.Length, Last)];
				FTextDecoder.GetChars(Data, 0, Data.Length, Chars, 0, Last);
				string S = new string(Chars);
				FOnTextData(this, S, Last);
			}
		}

		protected void DoCloseConnection(bool Remote, int CloseDescription)
		{
			if (FOnCloseConnection != null)
			{
				FOnCloseConnection(this, Remote, CloseDescription);
			}
		}

		/// <summary>
		/// Hook called for each peer-listed name that matches no configured subprotocol or
		/// extension. It does nothing here.
		/// </summary>
		protected virtual void OptionNotFound()
		{
			return;
		}

		/// <summary>
		/// Attached to the control's OnData event. It appends the chunk to FBuffer, then parses as
		/// many whole frames as the buffer now holds. A null chunk appends nothing but still
		/// triggers parsing.
		/// </summary>
		protected void IntDoData(object Sender, byte[] Buffer)
		{
			int l = FBuffer != null ? ((System.Array)FBuffer).Length : 0;
			SBUtils.__Global.SetLength(ref FBuffer, l + (Buffer != null ? ((System.Array)Buffer).Length : 0));
			SBUtils.__Global.SBMove(Buffer, (int)0, FBuffer, l, Buffer != null ? ((System.Array)Buffer).Length : 0);
			AnalyzeBuffer();
		}

		/// <summary>
		/// Builds a final, single-frame message of the given opcode with no payload set here.
		/// Masking follows Mode.
		/// </summary>
		protected TElWebSocketMessage CreateSimpleMsg(int OpCode)
		{
			TElWebSocketMessage Result = new TElWebSocketMessage();
			Result.IsFinal = true;
			Result.OpCode = (byte)OpCode;
			Result.Mask = FMode == 0;
			return Result;
		}

		/// <summary>
		/// A value of -1 gives a Close frame with an empty payload. Any other value is cast to
		/// ushort and stored by SwapUInt16 into a two-byte payload. For example, 1000 gives two
		/// bytes, while 70000 would wrap to 4464.
		/// </summary>
		protected TElWebSocketMessage CreateCloseMsg(int CloseDescription)
		{
			byte[] Data = null;
			if (CloseDescription != -1)
			{
				SBUtils.__Global.SetLength(ref Data, 2);
				SBUtils.__Global.SwapUInt16((ushort) CloseDescription, ref Data);
			}
			else
			{
				SBUtils.__Global.SetLength(ref Data, 0);
			}
			TElWebSocketMessage Result = new TElWebSocketMessage();
			Result.IsFinal = true;
			Result.OpCode = 8;
			Result.Mask = FMode == 0;
			Result.PayloadData = Data;
			return Result;
		}

		/// <summary>
		/// Answers a ping with opcode 10, echoing the ping's payload. The payload is copied because
		/// SendMsg frees the message it sends, while ProcessMsg later frees the ping itself.
		/// </summary>
		protected void Pong(TElWebSocketMessage Msg)
		{
			TElWebSocketMessage O = CreateSimpleMsg(10);
			O.PayloadData = SBStrUtils.__Global.SBCopy(Msg.PayloadData);
			SendMsg(O);
		}

		/// <summary>
		/// Takes ownership of Msg: Msg and its extension-encoded form are freed in finally whether
		/// sending succeeds or throws, so callers must not touch Msg afterwards. When the control
		/// is inactive or a close is under way, it throws before taking the lock and without
		/// freeing Msg.
		/// </summary>
		protected void SendMsg(TElWebSocketMessage Msg)
		{
			if (!Active)
			{
				throw new EElWebSocketException("Connection is already closed");
			}
			if (FClosing)
			{
				throw new EElWebSocketException("The connection is being closed");
			}
			byte[] Buffer = null;
			int L;
			TElWebSocketMessage M = null;
			// Holding the write lock across encoding and IntDoSend keeps each frame's bytes
			// together, since SendMsg is the only caller of IntDoSend here.
			this.FCS.WaitToWrite();
			try
			{
				DoBeforeMsgSend(Msg);
				M = FExtensions.Encode(Msg);
				L = 0;
				// SaveToBuffer runs twice. The first call, on an empty buffer, yields in L the
				// size the buffer is then set to. The second call fills that buffer.
				SBUtils.__Global.SetLength(ref Buffer, 0);
				M.SaveToBuffer(ref Buffer, ref L);
				SBUtils.__Global.SetLength(ref Buffer, L);
				M.SaveToBuffer(ref Buffer, ref L);
				IntDoSend(Buffer);
			}
			finally
			{
				object __ref = Msg;
				SBUtils.__Global.FreeAndNil(ref __ref);
				Msg = (TElWebSocketMessage) __ref;
				__ref = M;
				SBUtils.__Global.FreeAndNil(ref __ref);
				M = (TElWebSocketMessage) __ref;
				SBUtils.__Global.ReleaseArray(ref Buffer);
				this.FCS.Done();
			}
		}

		/// <summary>
		/// The decoded message, not the raw frame, reaches the events and handlers. Opcodes other
		/// than 0, 1, 2, 8, 9 and 10 get only the OnMessageReceived and subprotocol notifications.
		/// The decoded message is freed here; AnalyzeBuffer frees the raw frame.
		/// </summary>
		protected virtual void ProcessMsg(TElWebSocketMessage Msg)
		{
			TElWebSocketMessage O = FExtensions.Decode(Msg);
			DoMsgReceived(O);
			try
			{
				switch (O.OpCode)
				{
					case 0:
						ProcessContinuation(O);
						break;
					case 1:
						ProcessText(O);
						break;
					case 2:
						ProcessBinary(O);
						break;
					case 8:
						ProcessClose(O);
						break;
					case 9:
						ProcessPing(O);
						break;
					case 10:
						ProcessPong(O);
						break;
				}
			}
			finally
			{
				object __ref = O;
				SBUtils.__Global.FreeAndNil(ref __ref);
				O = (TElWebSocketMessage) __ref;
			}
		}

		/// <summary>
		/// Parses frames from offset N until LoadFromBuffer reports an incomplete frame, advancing
		/// N by each frame's FullSize. For example, 10 buffered bytes holding one 6-byte frame plus
		/// 4 bytes of the next: one frame is processed, N ends at 6, and FBuffer is cut to those 4
		/// bytes until more data arrives.
		/// </summary>
		protected void AnalyzeBuffer()
		{
			TElWebSocketMessage M;
			bool CanAnalyze;
			int N = 0;
			do
			{
				M = new TElWebSocketMessage();
				try
				{
					CanAnalyze = M.LoadFromBuffer(FBuffer, N, (FBuffer != null ? ((System.Array)FBuffer).Length : (int)0) - N);
					if (CanAnalyze)
					{
						ProcessMsg(M);
						N += M.FullSize;
					}
				}
				finally
				{
					object __ref = M;
					SBUtils.__Global.FreeAndNil(ref __ref);
					M = (TElWebSocketMessage) __ref;
				}
			}
			while(CanAnalyze);
			// Keeps only the unparsed tail.
			FBuffer = SBStrUtils.__Global.SBCopy(FBuffer, N, (FBuffer != null ? ((System.Array)FBuffer).Length : (int)0) - N);
		}

		/// <summary>
		/// Routes a continuation by the type its first frame recorded. A continuation arriving with
		/// no message in progress reaches no data event.
		/// </summary>
		protected void ProcessContinuation(TElWebSocketMessage Msg)
		{
			if (FCurrentMsgType == TSBMsgType.wmtBinary)
			{
				DoBinaryData(Msg.PayloadData, Msg.IsFinal);
			}
			else
			{
				if (FCurrentMsgType == TSBMsgType.wmtText)
				{
					DoTextData(Msg.PayloadData, Msg.IsFinal);
				}
			}
			if (Msg.IsFinal)
			{
				FCurrentMsgType = TSBMsgType.wmtNone;
			}
		}

		/// <summary>
		/// Only an unfinished first frame records the type. A single-frame message leaves
		/// FCurrentMsgType unchanged, and the same holds for ProcessBinary.
		/// </summary>
		protected void ProcessText(TElWebSocketMessage Msg)
		{
			if (!Msg.IsFinal)
			{
				FCurrentMsgType = TSBMsgType.wmtText;
			}
			DoTextData(Msg.PayloadData, Msg.IsFinal);
		}

		protected void ProcessBinary(TElWebSocketMessage Msg)
		{
			if (!Msg.IsFinal)
			{
				FCurrentMsgType = TSBMsgType.wmtBinary;
			}
			DoBinaryData(Msg.PayloadData, Msg.IsFinal);
		}

		/// <summary>
		/// If FClosing is false, the peer started the close: its code is read, a Close with 1000 is
		/// sent back, the transport is closed, and OnCloseConnection gets Remote true with the
		/// peer's code. If our own Close was already sent, this frame is the answer: the transport
		/// is closed, and the event gets Remote false with our own code.
		/// </summary>
		protected void ProcessClose(TElWebSocketMessage Msg)
		{
			byte[] Data = null;
			if (!CheckControl(Msg))
			{
				return;
			}
			if (!FClosing)
			{
				// 1005 (0x3ED) is reported when the peer's Close carries fewer than two payload
				// bytes.
				ushort CD = 0x3ED;
				if (Msg.PayloadLen >= 2)
				{
					SBUtils.__Global.SetLength(ref Data, 2);
					Data[0] = Msg.PayloadData[0];
					Data[1] = Msg.PayloadData[1];
					// SwapUInt16 reads the first two payload bytes as the code, the reverse of
					// what CreateCloseMsg writes.
					CD = SBUtils.__Global.SwapUInt16(Data, 0);
					SBUtils.__Global.ReleaseArray(ref Data);
				}
				// The reply must go out before IntCloseControl, because SendMsg throws once the
				// control is inactive.
				SendMsg(CreateCloseMsg(1000));
				IntCloseControl(false);
				DoCloseConnection(true, CD);
			}
			else
			{
				IntCloseControl(false);
				DoCloseConnection(false, FCloseDesc);
			}
		}

		protected void ProcessPing(TElWebSocketMessage Msg)
		{
			if (CheckControl(Msg))
			{
				Pong(Msg);
			}
		}

		protected void ProcessPong(TElWebSocketMessage Msg)
		{
			if (!CheckControl(Msg))
			{
				return;
			}
			if (FOnPong != null)
			{
				FOnPong(this);
			}
		}

		/// <summary>
		/// A fragmented control frame makes this send a Close with 1002, which also sets FClosing,
		/// and return false so the caller drops the frame.
		/// </summary>
		protected bool CheckControl(TElWebSocketMessage Msg)
		{
			bool Result = !Msg.Fragmented;
			if (!Result)
			{
				Close(false, 1002);
			}
			return Result;
		}

		/// <summary>
		/// Scans FSubProtocols in list order for the first Active entry and caches it. Once it is
		/// cached, later calls return it without scanning. While none is active, each call scans
		/// again and returns null.
		/// </summary>
		protected TElWebSocketSubProtocol GetSubProtocol()
		{
			TElWebSocketSubProtocol Proto;
			int I, Cnt;
			if (FSubProtocol == null)
			{
				Cnt = FSubProtocols.Count - 1;
				I = 0;
				if (I <= Cnt)
				{
					Cnt++;
					do
					{
						Proto = FSubProtocols[I];
						if (Proto.Active)
						{
							FSubProtocol = Proto;
							break;
						}
						I++;
					}
					while(I != Cnt);
				}
			}
			TElWebSocketSubProtocol Result = FSubProtocol;
			return Result;
		}

		/// <summary>
		/// Returns an empty string when no subprotocol is active.
		/// </summary>
		protected string GetProtocolStr()
		{
			TElWebSocketSubProtocol O = GetSubProtocol();
			string Result;
			if (O != null)
			{
				Result = O.Name;
			}
			else
			{
				Result = "";
			}
			return Result;
		}

		protected string GetExtensionsStr()
		{
			string Result = FExtensions.Name;
			return Result;
		}

		protected string GetPeerExtensionsStr()
		{
			string Result = FPeerExtensionsStr;
			return Result;
		}

		/// <summary>
		/// Parses a comma-separated list such as "a; x=1, b". Every extension is first deactivated.
		/// Each listed name found by ExtensionByName is then activated, given the next priority (a
		/// gets 1, b gets 2), and given the trimmed text after its first semicolon as ParamStr.
		/// Unknown names call OptionNotFound and don't use up a priority. A null or empty value
		/// leaves all extensions inactive.
		/// </summary>
		protected void SetPeerExtensionsStr(string S)
		{
			TElStringTokenizer oTok;
			TElWebSocketExtension O;
			string X = null;
			DisableExtensions();
			string N;
			string V;
			int SemPos;
			int Pr = 1;
			FPeerExtensionsStr = S;
			if ((S != null ? S.Length : (int)0) == 0)
			{
				return;
			}
			oTok = new TElStringTokenizer();
			try
			{
				oTok.SourceString = S;
				oTok.Delimiters = ",";
				oTok.TrimSpaces = true;
				oTok.ReturnEmptyTokens = false;
				while (oTok.GetNext(ref X))
				{
					SemPos = SBStrUtils.__Global.StringIndexOf(X, ';');
					// The check is SemPos > 0, not >= 0, so a token that starts with a semicolon
					// is taken whole as the name.
					if (SemPos > 0)
					{
						N = SBStrUtils.__Global.StringSubstring(X, 0, SemPos);
						V = SBStrUtils.__Global.StringTrim(SBStrUtils.__Global.StringSubstring(X, SemPos + 1));
					}
					else
					{
						N = X;
						V = "";
					}
					O = ExtensionByName(N);
					if (O != null)
					{
						O.Active = true;
						O.Priority = Pr;
						O.ParamStr = V;
						Pr++;
					}
					else
					{
						OptionNotFound();
					}
				}
			}
			finally
			{
				object __ref = oTok;
				SBUtils.__Global.FreeAndNil(ref __ref);
				oTok = (TElStringTokenizer) __ref;
			}
			// The list is sorted after the priorities have been assigned.
			FExtensions.Sort();
		}

		protected string GetPeerSubProtocolsStr()
		{
			string Result = FPeerSubProtocolsStr;
			return Result;
		}

		/// <summary>
		/// Same parsing as SetPeerExtensionsStr, applied to FSubProtocols through
		/// SubProtocolByName.
		/// </summary>
		protected void SetPeerSubProtocolsStr(string S)
		{
			TElStringTokenizer oTok;
			TElWebSocketSubProtocol O;
			string X = null;
			DisableSubProtocols();
			string N;
			string V;
			int SemPos;
			int Pr = 1;
			FPeerSubProtocolsStr = S;
			if ((S != null ? S.Length : (int)0) == 0)
			{
				return;
			}
			oTok = new TElStringTokenizer();
			try
			{
				oTok.SourceString = S;
				oTok.Delimiters = ",";
				oTok.TrimSpaces = true;
				oTok.ReturnEmptyTokens = false;
				while (oTok.GetNext(ref X))
				{
					SemPos = SBStrUtils.__Global.StringIndexOf(X, ';');
					if (SemPos > 0)
					{
						N = SBStrUtils.__Global.StringSubstring(X, 0, SemPos);
						V = SBStrUtils.__Global.StringTrim(SBStrUtils.__Global.StringSubstring(X, SemPos + 1));
					}
					else
					{
						N = X;
						V = "";
					}
					O = SubProtocolByName(N);
					if (O != null)
					{
						O.Active = true;
						O.Priority = Pr;
						O.ParamStr = V;
						Pr++;
					}
					else
					{
						OptionNotFound();
					}
				}
			}
			finally
			{
				object __ref = oTok;
				SBUtils.__Global.FreeAndNil(ref __ref);
				oTok = (TElStringTokenizer) __ref;
			}
			FSubProtocols.Sort();
		}

		/// <summary>
		/// Linear search by Name, using the comparison option stored at index 1 of
		/// BoolStringCompareOption. It returns the first match, or null if none matches.
		/// </summary>
		protected TElWebSocketSubProtocol SubProtocolByName(string Name)
		{
			TElWebSocketSubProtocol Proto;
			int I;
			TElWebSocketSubProtocol Result = null;
			int Cnt = FSubProtocols.Count - 1;
			I = 0;
			// Cnt starts at Count - 1, so an empty list skips the loop; Cnt++ then turns it into
			// an exclusive bound for the do-while.
			if (I <= Cnt)
			{
				Cnt++;
				do
				{
					Proto = FSubProtocols[I];
					if (string.Compare(Proto.Name, Name, SBConstants.__Global.BoolStringCompareOption[1]) == 0)
					{
						Result = Proto;
						return Result;
					}
					I++;
				}
				while(I != Cnt);
			}
			return Result;
		}

		/// <summary>
		/// Same search as SubProtocolByName, over FExtensions.
		/// </summary>
		protected TElWebSocketExtension ExtensionByName(string Name)
		{
			TElWebSocketExtension Ext;
			int I;
			TElWebSocketExtension Result = null;
			int Cnt = FExtensions.Count - 1;
			I = 0;
			if (I <= Cnt)
			{
				Cnt++;
				do
				{
					Ext = FExtensions[I];
					if (string.Compare(Ext.Name, Name, SBConstants.__Global.BoolStringCompareOption[1]) == 0)
					{
						Result = Ext;
						return Result;
					}
					I++;
				}
				while(I != Cnt);
			}
			return Result;
		}

		/// <summary>
		/// Clears Active on every subprotocol before the peer-listed ones are reactivated.
		/// </summary>
		protected void DisableSubProtocols()
		{
			TElWebSocketSubProtocol Proto;
			int I;
			int Cnt = FSubProtocols.Count - 1;
			I = 0;
			if (I <= Cnt)
			{
				Cnt++;
				do
				{
					Proto = FSubProtocols[I];
					Proto.Active = false;
					I++;
				}
				while(I != Cnt);
			}
		}

		protected void DisableExtensions()
		{
			TElWebSocketExtension Ext;
			int I;
			int Cnt = FExtensions.Count - 1;
			I = 0;
			if (I <= Cnt)
			{
				Cnt++;
				do
				{
					Ext = FExtensions[I];
					Ext.Active = false;
					I++;
				}
				while(I != Cnt);
			}
		}

		protected int Mode
		{
			get
			{
				return this.FMode;
			}
			set
			{
				this.FMode = value;
			}
		}

		/// <summary>
		/// Without a control, the object stays inactive until SetControl is called. FSubProtocols
		/// gets this object as its owner.
		/// </summary>
		public TElWebSocketBase() : base()
		{
			FSubProtocols = new TElWebSocketSubProtocols();
			FSubProtocols.FOwner = this;
			FSubProtocol = null;
			FExtensions = new TElWebSocketExtensions();
			FFrameLength = 1024;
			FPeerSubProtocolsStr = "";
			FPeerExtensionsStr = "";
			FCurrentMsgType = TSBMsgType.wmtNone;
			SBUtils.__Global.SetLength(ref FBuffer, 0);
			FClosing = false;
			FCloseDesc = 0;
			FCS = new TElSharedResource();
			FParentObject = null;
		}

		/// <summary>
		/// Same setup as the parameterless constructor, followed by SetControl, which hooks the
		/// control's OnData event. A null control is ignored.
		/// </summary>
		public TElWebSocketBase(TElSSLClass Control) : base()
		{
			FSubProtocols = new TElWebSocketSubProtocols();
			FSubProtocols.FOwner = this;
			FSubProtocol = null;
			FExtensions = new TElWebSocketExtensions();
			FFrameLength = 1024;
			FPeerSubProtocolsStr = "";
			FPeerExtensionsStr = "";
			FCurrentMsgType = TSBMsgType.wmtNone;
			SBUtils.__Global.SetLength(ref FBuffer, 0);
			FClosing = false;
			FCloseDesc = 0;
			FCS = new TElSharedResource();
			SetControl(Control);
			FParentObject = null;
		}

		/// <summary>
		/// Takes the write lock first, then frees ParentObject, the receive buffer, both lists and
		/// the lock itself. The control is not freed.
		/// </summary>
		public override void Destroy()
		{
			FCS.WaitToWrite();
			object _ref;
			if (FParentObject != null)
			{
				_ref = FParentObject;
				SBUtils.__Global.FreeAndNil(ref _ref);
				FParentObject = _ref;
			}
			SBUtils.__Global.ReleaseString(ref FPeerSubProtocolsStr);
			SBUtils.__Global.ReleaseString(ref FPeerExtensionsStr);
			SBUtils.__Global.ReleaseArray(ref FBuffer);
			_ref = FSubProtocols;
			SBUtils.__Global.FreeAndNil(ref _ref);
			FSubProtocols = (TElWebSocketSubProtocols) _ref;
			_ref = FExtensions;
			SBUtils.__Global.FreeAndNil(ref _ref);
			FExtensions = (TElWebSocketExtensions) _ref;
			_ref = FCS;
			SBUtils.__Global.FreeAndNil(ref _ref);
			FCS = (TElSharedResource) _ref;
			base.Destroy();
		}

		/// <summary>Sets the SSL control that carries the WebSocket traffic.</summary>
		/// <remarks>
		///   All data received by the control is passed to this object for processing.
		/// </remarks>
		public void SetControl(TElSSLClass Control)
		{
			// A null control is ignored, and any earlier control stays set. Each call with a
			// control adds IntDoData to that control's OnData event.
			if (Control != null)
			{
				FControl = Control;
				FControl.OnData += IntDoData;
			}
		}

		/// <summary>
		/// Static form that passes the base meta-class Instance.
		/// </summary>
		public static string CreateWebSocketAccept(string Key)
		{
			return ComputeAcceptKey(SBWebSocketCommon.TElWebSocketBase.MetaClass.Instance, Key);
		}

		/// <summary>Closes the WebSocket Connection</summary>
		public void Close(bool Silent)
		{
			Close(Silent, 1000);
		}

		/// <summary>
		///   Closes the WebSocket Connection with the specified CloseDescription.
		/// </summary>
		/// <remarks>
		///   This method will send a Close message that contains the specified CloseDescription code to the WebSocket peer.
		/// </remarks>
		public void Close(bool Silent, int CloseDescription)
		{
			// A silent close drops the transport without sending a Close frame. FClosing stays
			// false, and no OnCloseConnection is raised here.
			if (Silent)
			{
				IntCloseControl(true);
				return;
			}
			// The frame is sent first, because setting FClosing beforehand would make SendMsg
			// refuse the Close frame itself.
			SendMsg(CreateCloseMsg(CloseDescription));
			FClosing = true;
			FCloseDesc = (ushort) CloseDescription;
		}

		/// <summary>
		///   Sends the WebSocket data contained in the supplied Buffer as a binary message.
		/// </summary>
		/// <remarks>
		///   The data is split into frames of at most FrameLength bytes.
		///   Please use the SendData(Stream, OpCode) if you need to send a Continuation or other message types.
		/// </remarks>
		public void SendData(byte[] Buffer)
		{
			SendData(Buffer, 0, Buffer != null ? ((System.Array)Buffer).Length : 0);
		}

		/// <summary>
		///   Sends the WebSocket data contained in the Buffer byte array starting at StartIndex and containing Count bytes.
		/// </summary>
		/// <remarks>
		///   This method sends bytes from the Buffer starting from StartIndex and of a size Count as a binary WebSocket message.
		///   Please use the SendData(Stream, OpCode) if you need to send a Continuation or other message types.
		/// </remarks>
		public void SendData(byte[] Buffer, int StartIndex, int Count)
		{
			// Copies the slice into a MemoryStream, so it goes through the framing in
			// SendData(Stream, int) as opcode 2.
			MemoryStream Strm;
			Strm = new MemoryStream();
			try
			{
				Strm.Write(Buffer, StartIndex, Count);
				Strm.Position = 0;
				SendData(Strm);
			}
			finally
			{
				object __ref = Strm;
				SBUtils.__Global.FreeAndNil(ref __ref);
				Strm = (MemoryStream) __ref;
			}
		}

		/// <summary>
		///   Sends the WebSocket data by reading it from the supplied Stream.
		/// </summary>
		/// <remarks>
		///  This method sends the Stream contents as a binary WebSocket message.
		///  Please use the SendData(Stream, OpCode) if you need to send a Continuation or other message types.
		/// </remarks>
		public void SendData(Stream Strm)
		{
			SendData(Strm, 2);
		}

		/// <summary>This method sends the WebSocket message with the message type specified with the OpCode parameter.</summary>
		/// <remarks>
		///   OpCode can be one of the following values:
		///   0 – continuation, 1 – text, 2 - binary, 8 – close, 9 – ping or 10 – pong.
		///   Note that the default setting for the SendData(Stream) method is 2 – Binary message type.
		/// </remarks>
		public void SendData(Stream Strm, int OpCode)
		{
			TElWebSocketMessage Msg;
			byte[] Buffer = null;
			int I;
			int L = 0;
			// Chunk buffer of FrameLength bytes. With a FrameLength of 0, the first Read returns 0
			// and nothing is sent.
			SBUtils.__Global.SetLength(ref Buffer, FFrameLength);
			try
			{
				// Repeats while Read returns data and Active stays true. For example, 2500 bytes
				// with FrameLength 1024 give frames of 1024, 1024 and 452 bytes. Only the first
				// frame carries OpCode; the others keep a new message's default opcode. An empty
				// stream sends nothing.
				do
				{
					I = Strm.Read(Buffer, (int)0, Buffer != null ? ((System.Array)Buffer).Length : (int)0);
					if (I > 0)
					{
						Msg = new TElWebSocketMessage();
						if (L == 0)
						{
							Msg.OpCode = (byte) OpCode;
						}
						// A frame is final when the stream is exhausted. Using Position and Length
						// requires a seekable stream.
						Msg.IsFinal = Strm.Position == Strm.Length;
						Msg.Mask = FMode == 0;
						// The payload is copied because Buffer is reused for the next Read and
						// SendMsg frees the message.
						Msg.PayloadData = SBStrUtils.__Global.SBCopy(Buffer, 0, I);
						SendMsg(Msg);
						L++;
					}
				}
				while(!(!(I > 0) || !Active));
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Buffer);
			}
		}

		/// <summary>
		///   Sends the textual data contained in the supplied string as a Text message.
		/// </summary>
		/// <remarks>
		///   The string is encoded using UTF-8.
		/// </remarks>
		public void SendText(string Text)
		{
			// Encodes Text as UTF-8 and sends it through SendData(Stream, int) with opcode 1,
			// framed by FrameLength. Text that encodes to no bytes sends no frame.
			MemoryStream Strm;
			byte[] Buffer = null;
			Strm = new MemoryStream();
			try
			{
				Buffer = SBStrUtils.__Global.StrToUTF8(Text);
				Strm.Write(Buffer, (int)0, Buffer != null ? ((System.Array)Buffer).Length : (int)0);
				Strm.Position = 0;
				SendData(Strm, 1);
			}
			finally
			{
				object __ref = Strm;
				SBUtils.__Global.FreeAndNil(ref __ref);
				Strm = (MemoryStream) __ref;
				SBUtils.__Global.ReleaseArray(ref Buffer);
			}
		}

		/// <summary>Sends the ping message to the WebSocket peer.</summary>
		public void Ping()
		{
			// Sends a final opcode-9 frame with no payload set. The peer's reply is handled by
			// ProcessPong, which raises OnPong.
			SendMsg(CreateSimpleMsg(9));
		}

		/// <summary>
		///   Provides access to the list of configured subprotocols.
		/// </summary>
		public TElWebSocketSubProtocols SubProtocols
		{
			get
			{
				return this.FSubProtocols;
			}
		}

		/// <summary>
		/// The active subprotocol as cached by GetSubProtocol, or null if none is active.
		/// </summary>
		public TElWebSocketSubProtocol SubProtocol
		{
			get
			{
				return GetSubProtocol();
			}
		}

		public TElWebSocketExtensions Extensions
		{
			get
			{
				return this.FExtensions;
			}
		}

		public object ParentObject
		{
			get
			{
				return this.FParentObject;
			}
			set
			{
				this.FParentObject = value;
			}
		}

		public bool Active
		{
			get
			{
				return GetActive();
			}
		}

		public string ProtocolStr
		{
			get
			{
				return GetProtocolStr();
			}
		}

		/// <summary>This property can be used to set the subprotocols the WebSocket peer has supplied in its request message.</summary>
		public string PeerSubProtocolStr
		{
			get
			{
				return GetPeerSubProtocolsStr();
			}
			// Setting this re-parses the list: all subprotocols are deactivated, then the listed
			// ones are activated and ranked.
			set
			{
				SetPeerSubProtocolsStr(value);
			}
		}

		/// <summary>
		/// Returns whatever the extension list's Name yields.
		/// </summary>
		public string ExtensionsStr
		{
			get
			{
				return GetExtensionsStr();
			}
		}

		/// <summary>
		///   This property can be used to set a list of extensions supported by a WebSocket peer.
		/// </summary>
		/// <remarks>
		///   The value is a comma-separated list of extension names, each optionally followed by parameters after a semicolon. The default string is empty.
		/// </remarks>
		public string PeerExtensionsStr
		{
			get
			{
				return GetPeerExtensionsStr();
			}
			set
			{
				SetPeerExtensionsStr(value);
			}
		}

		/// <summary>This property can be used to control the length of the payload the component is going to send in a single Websocket message.</summary>
		public int FrameLength
		{
			get
			{
				return this.FFrameLength;
			}
			// The value is not checked; 0 makes the SendData methods send nothing.
			set
			{
				this.FFrameLength = value;
			}
		}

		/// <summary>
		/// These accessors combine handlers into the F-fields that the Do helpers invoke. Receive
		/// events run inside IntDoData, and OnBeforeMessageSend runs inside SendMsg with the write
		/// lock held.
		/// </summary>
		public event TSBWSBeforeMsgSendEvent OnBeforeMessageSend
		{
			add
			{
				this.FOnBeforeMsgSend = (TSBWSBeforeMsgSendEvent) Delegate.Combine(this.FOnBeforeMsgSend, value);
			}
			remove
			{
				this.FOnBeforeMsgSend = (TSBWSBeforeMsgSendEvent) Delegate.Remove(this.FOnBeforeMsgSend, value);
			}
		}

		public event TSBWSMsgReceivedEvent OnMessageReceived
		{
			add
			{
				this.FOnMsgReceived = (TSBWSMsgReceivedEvent)Delegate.Combine(this.FOnMsgReceived, value);
			}
			remove
			{
				this.FOnMsgReceived = (TSBWSMsgReceivedEvent)Delegate.Remove(this.FOnMsgReceived, value);
			}
		}

		public event TSBWSBinaryDataEvent OnBinaryData
		{
			add
			{
				this.FOnBinaryData = (TSBWSBinaryDataEvent)Delegate.Combine(this.FOnBinaryData, value);
			}
			remove
			{
				this.FOnBinaryData = (TSBWSBinaryDataEvent)Delegate.Remove(this.FOnBinaryData, value);
			}
		}

		public event TSBWSTextDataEvent OnTextData
		{
			add
			{
				this.FOnTextData = (TSBWSTextDataEvent)Delegate.Combine(this.FOnTextData, value);
			}
			remove
			{
				this.FOnTextData = (TSBWSTextDataEvent)Delegate.Remove(this.FOnTextData, value);
			}
		}

		public event TSBWSPongEvent OnPong
		{
			add
			{
				this.FOnPong = (TSBWSPongEvent)Delegate.Combine(this.FOnPong, value);
			}
			remove
			{
				this.FOnPong = (TSBWSPongEvent)Delegate.Remove(this.FOnPong, value);
			}
		}

		public event TSBWSCloseConnectionEvent OnCloseConnection
		{
			add
			{
				this.FOnCloseConnection = (TSBWSCloseConnectionEvent)Delegate.Combine(this.FOnCloseConnection, value);
			}
			remove
			{
				this.FOnCloseConnection = (TSBWSCloseConnectionEvent)Delegate.Remove(this.FOnCloseConnection, value);
			}
		}
		
		/// <summary>
		/// Returns the shared base meta-class; it is virtual so subclasses can return their own.
		/// </summary>
		public virtual TElWebSocketBase.MetaClass GetMetaClass()
		{
			return SBWebSocketCommon.TElWebSocketBase.MetaClass.Instance;
		}
		
		/// <summary>
		/// Appends the fixed WebSocket handshake GUID to Key, hashes the UTF-8 bytes with SHA-1,
		/// and returns the 20-byte digest Base64-encoded, which gives 28 characters.
		/// </summary>
		public static string ComputeAcceptKey(TElWebSocketBase.MetaClass Meta, string Key)
		{
            byte[] KeyBytes = SBStrUtils.__Global.StrToUTF8(Key + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11");
            byte[] Digest = SBHashFunction.TElHashFunction.Hash(SBConstants.__Global.SB_ALGORITHM_DGST_SHA1, KeyBytes, 0, KeyBytes != null ? ((System.Array)KeyBytes).Length : 0);
            SBUtils.__Global.ReleaseArray(ref KeyBytes);
            string Result = SBEncoding.__Global.Base64EncodeArray(Digest, false);
            SBUtils.__Global.ReleaseArray(ref Digest);
            return Result;
		}
	}
	
	/// <summary>
	/// Exception thrown by this code, for example by SendMsg when the connection is closed or
	/// closing. Every constructor passes its arguments unchanged to ESecureBlackboxError.
	/// </summary>
	public class EElWebSocketException : SBBaseClasses.ESecureBlackboxError
	{
		public EElWebSocketException(string AMessage) : base(AMessage)
		{
			return;
		}
		public EElWebSocketException(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
			return;
		}
		public EElWebSocketException(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
			return;
		}
		public EElWebSocketException(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
			return;
		}
		public EElWebSocketException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
			return;
		}
		public EElWebSocketException(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
			return;
		}
		public EElWebSocketException(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
			return;
		}
		public EElWebSocketException(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
			return;
		}
		public EElWebSocketException(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
			return;
		}
		public EElWebSocketException(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
			return;
		}
		public EElWebSocketException(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
			return;
		}
		public EElWebSocketException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
			return;
		}
		public EElWebSocketException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
			return;
		}
		public EElWebSocketException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
			return;
		}
		public EElWebSocketException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
			return;
		}
		public EElWebSocketException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
			return;
		}
		public EElWebSocketException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
			return;
		}
		public EElWebSocketException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
			return;
		}
		public EElWebSocketException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
			return;
		}
	}
}
