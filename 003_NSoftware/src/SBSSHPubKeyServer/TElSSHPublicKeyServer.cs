/*
 * Implements the server side of a length-framed SSH public-key protocol; the host application
 * supplies the transport through OnReceive and OnSend. GetDataPacket reads a 4-byte length and
 * then the body into FInBuffer. DispatchDataPacket reads the leading command name and passes the
 * rest to one Do* handler. Each handler decodes its fields, raises an event so the host can act,
 * and answers through SendStatus or SendReply. SendReply frames every reply in FOutBuffer behind a
 * 4-byte length. The version command sets FActualVersion, which changes the field layout that
 * DoAdd reads and DoList writes; until then it is 0.
 */
using System;
using SBSSHPubKeyCommon;
using SBConstants;
using SBStringList;
using SBUtils;
using SBTypes;
using SBSSHKeyStorage;
using SBLists;

namespace SBSSHPubKeyServer
{
	using TSBSSHPublicKeyErrorEvent = SBSSHPubKeyCommon.TSBSSHPublicKeyErrorEvent;
	using TSBSSHPublicKeyReceiveEvent = SBSSHPubKeyCommon.TSBSSHPublicKeyReceiveEvent;
	using TSBSSHPublicKeySendEvent = SBSSHPubKeyCommon.TSBSSHPublicKeySendEvent;
	using TSBSSHPublicKeyStatusEvent = SBSSHPubKeyCommon.TSBSSHPublicKeyStatusEvent;
	using TSBSSHPublicKeyAddEvent = SBSSHPubKeyCommon.TSBSSHPublicKeyAddEvent;
	using TSBSSHPublicKeyRemoveEvent = SBSSHPubKeyCommon.TSBSSHPublicKeyRemoveEvent;
	using TSBSSHPublicKeyAttrubuteSupportedEvent = SBSSHPubKeyCommon.TSBSSHPublicKeyAttrubuteSupportedEvent;
	using TSBSSHPublicKeyListEvent = SBSSHPubKeyCommon.TSBSSHPublicKeyListEvent;
	using TSBSSHPublicKeyListAttributesEvent = SBSSHPubKeyCommon.TSBSSHPublicKeyListAttributesEvent;
	using TElSSHPublicKeyAttributes = SBSSHPubKeyCommon.TElSSHPublicKeyAttributes;

	public partial class TElSSHPublicKeyServer : SBBaseClasses.TSBControlBase
	{
		private SBTypes.TNotifyEvent FOnOpen;
		private SBTypes.TNotifyEvent FOnClose;
		private TSBSSHPublicKeyErrorEvent FOnError;
		private TSBSSHPublicKeyReceiveEvent FOnReceive;
		private TSBSSHPublicKeySendEvent FOnSend;
		private TSBSSHPublicKeyStatusEvent FOnStatus;
		private TSBSSHPublicKeyAddEvent FOnAdd;
		private TSBSSHPublicKeyRemoveEvent FOnRemove;
		private SBSSHPubKeyCommon.TSBSSHPublicKeyListEvent FOnList;
		private SBSSHPubKeyCommon.TSBSSHPublicKeyListAttributesEvent FOnListAttributes;
		/// <summary>
		/// Asked by CheckAttrs about each mandatory attribute; without a handler every mandatory
		/// attribute counts as unsupported.
		/// </summary>
		private SBSSHPubKeyCommon.TSBSSHPublicKeyAttrubuteSupportedEvent FOnAttributeSupported;

		/// <summary>
		/// Highest version this side offers, set to 2 in the constructor; the negotiated version is
		/// the smaller of this and the client's.
		/// </summary>
		private int FLocalVersion;
		private int FRemoteVersion;
		private int FActualVersion;

		protected byte[] FInBuffer;
		protected byte[] FOutBuffer;
		protected int FInBufferIndex;
		protected bool FActive;
		/// <summary>
		/// Expects the payload already stored at offset 4 of FOutBuffer. Writes the GetBytes32
		/// length in front of it and sends the header plus payload, e.g. a 10-byte payload goes out
		/// as 14 bytes.
		/// </summary>
		protected virtual void SendReply(int Size)
		{
			byte[] Hdr = null;
			try
			{
				Hdr = SBUtils.__Global.GetBytes32((uint)Size);
				SBUtils.__Global.SBMove(Hdr, 0, FOutBuffer, 0, ((Hdr != null) ? (Hdr.Length) : (0)));
				DoSend(FOutBuffer, 0, Size + ((Hdr != null) ? (Hdr.Length) : (0)));
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Hdr);
			}
		}

		protected void SendReply(byte[] Buffer)
		{
			// The payload lands after the 4-byte header slot, so it has to fit in the 16384-byte
			// buffer minus 4.
			SBUtils.__Global.SBMove(Buffer, 0, FOutBuffer, 4, ((Buffer != null) ? (Buffer.Length) : (0)));
			SendReply((Buffer != null) ? (Buffer.Length) : (0));
		}

		/// <summary>
		/// Returns false at the first mandatory attribute that the handler does not confirm.
		/// Non-mandatory attributes are ignored, and an empty set passes.
		/// </summary>
		protected bool CheckAttrs(TElSSHPublicKeyAttributes attrs)
		{
			int I = 0;

			bool result = true;
			var stop = attrs.Count - 1;
			for (I = 0; I <= stop; I++)
			{
				if (attrs.get_Mandatory(I))
				{
					bool Supported = false;
					if (FOnAttributeSupported != null)
						FOnAttributeSupported(this, attrs[I], ref Supported);
					if (Supported == false)
					{
						result = false;
						return result;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns false and sends status 7 on a short header read, a length outside 1..16384 (the
		/// size of FInBuffer), or a short body read. Size is set only on success. For example, a
		/// header giving 20 reads 20 bytes into FInBuffer.
		/// </summary>
		protected virtual bool GetDataPacket(ref byte[] Buffer, ref int Size)
		{
			bool result = false;
			byte[] H = null;
			int L = 0;
			int W = 0;
			try
			{
				result = true;
				H = new byte[4];
				DoReceive(ref H, 4, ref W);
				L = (int)SBSSHUtils.__Global.ReadLength(H, 0, 4);
				// The length is decoded before this check, but it is only used once all 4 header
				// bytes are known to have arrived.
				if (W != 4)
				{
					SendStatus(7, "", "");
					result = false;
					return result;
				}
				if ((L < 1) || (L > 1024*16))
				{
					SendStatus(7, "", "");
					result = false;
					return result;
				}
				DoReceive(ref FInBuffer, L, ref W);
				if (W != L)
				{
					SendStatus(7, "", "");
					result = false;
					return result;
				}
				Size = L;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref H);
			}
			return result;
		}

		protected virtual void DoReceive(ref byte[] Buffer, int MaxSize, ref int Written)
		{
			// With no handler, Written stays unchanged, so GetDataPacket sees W as 0 and rejects
			// the packet.
			if (FOnReceive != null)
			{
				FOnReceive(this, ref Buffer, MaxSize, ref Written);
			}
		}

		protected virtual void DoSend(byte[] Buffer, int Offset, int Size)
		{
			if (FOnSend != null)
			{
				FOnSend(this, Buffer, Offset, Size);
			}
		}

		protected void DoStatus(byte[] P, int Size)
		{
			int StatusCode = 0;
			string Descr;
			string Tag;
			try
			{
				// Layout is a uint32 code, then a length-prefixed description, then a tag. The tag
				// offset is 4 for the code, plus 4 for the description's length prefix, plus the
				// description length.
				StatusCode = (int)SBSSHUtils.__Global.ReadLength(P, 0, Size);
				Descr = SBSSHUtils.__Global.ReadString(P, 4, Size);
				Tag = SBSSHUtils.__Global.ReadString(P, 8 + ((Descr != null) ? (Descr.Length) : (0)), Size);
			}
			catch (Exception E)
			{
				// DefaultExceptionHandler decides whether to rethrow; otherwise the peer gets
				// status 7 and no OnStatus event fires.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID)) {
					throw; } {
				SendStatus(7, "", "");
				return; }
			}
			if (FOnStatus != null)
			{
				FOnStatus(this, StatusCode, Descr, Tag);
			}
		}

		protected void DoVersion(byte[] P, int Size)
		{
			int V = 0;
			try
			{
				V = (int)SBSSHUtils.__Global.ReadLength(P, 0, Size);
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID)) {
					throw; } {
				SendStatus(7, "", "");
				return; }
			}
			FRemoteVersion = V;
			// With local version 2, a remote 1 gives 1 and a remote 5 gives 2. A remote 0 gives 0,
			// which is rejected with status 3 and error 108.
			FActualVersion = (int)(SBUtils.__Global.Min(FLocalVersion, FRemoteVersion));
			if ((FActualVersion != 1) && (FActualVersion != 2))
			{
				SendStatus(3, "Only 1 and 2 versions are supported", "");
				DoError(108, "Unsupported version");
			}
			else
			{
				// OnOpen fires before this side's version reply is sent.
				DoOpen();
				SendVersion();
			}
		}

		protected void DoAdd(byte[] P, int Size)
		{
			string Name = null;
			string Attr = null;
			string Val = null;
			byte[] BlobData = null;
			try
			{
				bool Force = false;
				// Without an OnAdd handler the request is refused with status 8 before any
				// parsing.
				if (FOnAdd == null)
				{
					SendStatus(8, "Unsupported feature", "");
					return;
				}
				try
				{
					bool B;
					int L = 0;
					int I = 0;
					int I1;
					TElSSHKey Key = new TElSSHKey();
					int Code;
					TElSSHPublicKeyAttributes Attrs = new TElSSHPublicKeyAttributes();
					try
					{
						I = 0;
						// In version 1 a leading string comes first; it is read only to be
						// skipped, because Name is overwritten by the next read.
						if (FActualVersion == 1)
						{
							Name = SBSSHUtils.__Global.ReadString(P, I, Size);
							I += 4 + ((Name != null) ? (Name.Length) : (0));
						}
						Name = SBSSHUtils.__Global.ReadString(P, I, Size);
						I += 4 + ((Name != null) ? (Name.Length) : (0));
						BlobData = SBUtils.__Global.BytesOfString(SBSSHUtils.__Global.ReadString(P, I, Size));
						I += 4 + ((BlobData != null) ? (BlobData.Length) : (0));
						// Version 2 adds a force byte, then an attribute count, then that many
						// triples of name string, value string and mandatory byte.
						if (FActualVersion >= 2)
						{
							Force = SBSSHUtils.__Global.ReadBoolean(P, I, Size);
							I++;
							L = (int)SBSSHUtils.__Global.ReadLength(P, I, Size);
							I += 4;
							var stop = L - 1;
							for (I1 = 0; I1 <= stop; I1++)
							{
								Attr = SBSSHUtils.__Global.ReadString(P, I, Size);
								I += 4 + ((Attr != null) ? (Attr.Length) : (0));
								Val = SBSSHUtils.__Global.ReadString(P, I, Size);
								I += 4 + ((Val != null) ? (Val.Length) : (0));
								B = SBSSHUtils.__Global.ReadBoolean(P, I, Size);
								I++;
								Attrs.Add(Attr, Val, B);
							}
						}
						Code = Key.LoadPublicKeyFromBlob(Name, BlobData, 0, (BlobData != null) ? (BlobData.Length) : (0));
						// A blob that does not load as a key gets status 5, and a mandatory
						// attribute that is not supported gets status 9. Neither case reaches
						// OnAdd.
						if (Code != 0)
						{
							SendStatus(5, "", "");
							return;
						}
						if (CheckAttrs(Attrs) == false)
						{
							SendStatus(9, "", "");
							return;
						}
						// Attr is reused as the handler's reply text, so it is cleared first. The
						// code and text the handler sets become the status sent back.
						Attr = "";
						FOnAdd(this, Key, Attrs, Force, ref Code, ref Attr);
						SendStatus(Code, Attr, "");
					}
					finally
					{
						// The key and attribute objects are freed as soon as OnAdd returns.
						object Obj = Key;
						SBUtils.__Global.FreeAndNil(ref Obj);
						Obj = Attrs;
						SBUtils.__Global.FreeAndNil(ref Obj);
					}
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID)) {
						throw; } {
					SendStatus(7, "", "");
					return; }
				}

			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref Name);
				SBUtils.__Global.ReleaseString(ref Attr);
				SBUtils.__Global.ReleaseString(ref Val);
				SBUtils.__Global.ReleaseArray(ref BlobData);
			}
		}

		protected void DoRemove(byte[] P, int Size)
		{
			// Without an OnRemove handler the request is refused with status 8 before any parsing.
			if (FOnRemove == null)
			{
				SendStatus(8, "Unsupported feature", "");
				return;
			}

			string Name;
			byte[] Blob = null;
			try
			{
				TElSSHKey Key;
				int Code;
				string Comment;
				try
				{
					// Payload is the key algorithm name followed by the key blob, each
					// length-prefixed. A failure while reading them sends status 7.
					Name = SBSSHUtils.__Global.ReadString(P, 0, Size);
					Blob = SBUtils.__Global.BytesOfString(SBSSHUtils.__Global.ReadString(P, 4 + ((Name != null) ? (Name.Length) : (0)), Size));
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID)) {
						throw; } {
					SendStatus(7, "", "");
					return; }
				}
				Key = new TElSSHKey();
				try
				{
					Code = Key.LoadPublicKeyFromBlob(Name, Blob, 0, (Blob != null) ? (Blob.Length) : (0));
					// A key that fails to load raises OnError with the loader's code, then status
					// 5. Otherwise OnRemove's code and comment become the status, which is sent
					// only after the key is freed.
					if (Code != 0)
					{
						DoError(Code, "Key parse error");
						SendStatus(5, "Key parse error", "");
						return;
					}
					Comment = "";
					FOnRemove(this, Key, ref Code, ref Comment);
				}
				finally
				{
					object Obj = Key;
					SBUtils.__Global.FreeAndNil(ref Obj);
				}
				SendStatus(Code, Comment, "");
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Blob);
			}
		}

		protected void DoList(byte[] P, int Size)
		{
			byte[] Buffer = null;
			TElSSHKey Key;
			SBSSHPubKeyCommon.TElSSHPublicKeyAttributes Attributes;
			ArrayList Keys, Attributes1;
			int Code, I, Index;
			string ErrorMsg;
			string sBlobName = null;
			byte[] BlobData = null;
			byte[] msg = null;
			byte[] attrs = null;
			int BlobSize = 0;
			if (FOnList == null)
			{
				SendStatus(8, "Unsupported feature", "");
				return;
			}
			try
			{
				Keys = new ArrayList();
				Attributes1 = new ArrayList();
				try
				{
					Code = 0;
					ErrorMsg = "";
					// The handler fills Keys and Attributes1 as parallel lists matched by index. A
					// non-key entry or a wrong attribute type throws. A key with no matching
					// attribute entry is sent with no attributes. If the handler's code is
					// nonzero, no keys are sent, only the status.
					FOnList(this, Keys, Attributes1, ref Code, ref ErrorMsg);
					if (Code == 0)
					{
						var stop = Keys.Count - 1;
						for (I = 0; I <= stop; I++)
						{
							if (!(Keys[I] is TElSSHKey))
							{
								throw new SBSSHPubKeyCommon.EElSSHPublicKeyError("Invalid object type");
							}
							Key = Keys[I] as TElSSHKey;
							if (I < Attributes1.Count)
							{
								if (!(Attributes1[I] is TElSSHPublicKeyAttributes))
								{
									throw new SBSSHPubKeyCommon.EElSSHPublicKeyError("Invalid object type");
								}
								Attributes = Attributes1[I] as TElSSHPublicKeyAttributes;
							}
							else
							{
								Attributes = null;
							}
							// The first call runs with size 0 to learn the needed blob size. The
							// buffer is then sized, the second call fills it, and BlobSize trims
							// it to the bytes written.
							BlobSize = 0;
							Key.SavePublicKeyToBlob(ref sBlobName, BlobData, 0, ref BlobSize);
							SBUtils.__Global.SetLength(ref BlobData, BlobSize);
							Code = Key.SavePublicKeyToBlob(ref sBlobName, BlobData, 0, ref BlobSize);
							SBUtils.__Global.SetLength(ref BlobData, BlobSize);
							// A key whose blob cannot be produced is skipped without a reply.
							if (Code != 0)
							{
								continue;
							}
							SBUtils.__Global.SetLength(ref Buffer, 0);
							attrs = SBUtils.__Global.EmptyArray();
							// Version 2 appends the attribute count and name/value pairs after the
							// blob; mandatory flags are not included. With no attributes the count
							// is 0.
							if (FActualVersion >= 2)
							{
								if (Attributes != null)
								{
									Buffer = SBUtils.__Global.GetBytes32((uint)Attributes.Count);
									{
										var stop1 = Attributes.Count - 1;
										for (Index = 0; Index <= stop1; Index++)
										{
											Buffer = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] {Buffer, SBSSHUtils.__Global.WriteString(SBUtils.__Global.BytesOfString(Attributes[Index]), false), SBSSHUtils.__Global.WriteString(SBUtils.__Global.BytesOfString(Attributes.get_Values(Index)), false)});
										}
									}
								}
								else
								{
										Buffer = SBUtils.__Global.GetBytes32(0);
								}
							}
							else
							{
								// Below version 2, only the value of the first attribute named
								// "comment" is sent, as a string between "publickey" and the
								// algorithm name. When there is none, that string is empty.
								if (Attributes != null)
								{
									var stop1 = Attributes.Count - 1;
									for (Index = 0; Index <= stop1; Index++)
									{
										if (SBUtils.__Global.CompareStr(Attributes[Index], "comment") == 0)
										{
											attrs = SBUtils.__Global.BytesOfString(Attributes.get_Values(Index));
											break;
										}
									}
								}
								attrs = SBSSHUtils.__Global.WriteString(attrs, false);
							}
							// In version 2, attrs is still the empty array, so it adds nothing
							// here and the attributes go at the end instead.
							msg = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] {SBSSHUtils.__Global.WriteString(SBUtils.__Global.BytesOfString("publickey"), false), attrs, SBSSHUtils.__Global.WriteString(SBUtils.__Global.BytesOfString(sBlobName), false), SBSSHUtils.__Global.WriteString(BlobData, false)});
							if (FActualVersion >= 2)
							{
								msg = SBUtils.__Global.SBConcatArrays(msg, Buffer);
							}
							// Each key is its own "publickey" reply, and the closing status
							// follows after all of them.
							SendReply(msg);
						}
					}
					SendStatus(Code, ErrorMsg, "");
				}
				finally
				{
					object Obj = Keys;
					SBUtils.__Global.FreeAndNil(ref Obj);
					Obj = Attributes1;
					SBUtils.__Global.FreeAndNil(ref Obj);
				}

			}
			finally
			{
					SBUtils.__Global.ReleaseArray(ref Buffer);
					SBUtils.__Global.ReleaseArray(ref BlobData);
					SBUtils.__Global.ReleaseArray(ref msg);
					SBUtils.__Global.ReleaseArray(ref attrs);
			}
		}

		protected void DoListAttributes(byte[] P, int Size)
		{
			// Without an OnListAttributes handler the request is refused with status 8.
			if (FOnListAttributes == null)
			{
				SendStatus(8, "Unsupported feature", "");
				return;
			}
			int Code = 0;
			string ErrorMsg = "";
			TElStringList list = new TElStringList();
			TElBits supported = new TElBits();
			try
			{
				// The handler fills the attribute names and a bit set of support flags. Each name
				// is sent as an "attribute" reply with its flag, followed by one status carrying
				// the handler's code and message.
				FOnListAttributes(this, list, supported, ref Code, ref ErrorMsg);
				if (Code == 0)
				{
					bool supp;
					var stop = list.Count - 1;
					for (int I = 0; I <= stop; I++)
					{
						if (I < (supported.Size-1))
						{
							supp = supported[I];
						}
						else
						{
							supp = false;
						}

						SendReply(SBUtils.__Global.SBConcatMultipleArrays(new byte[][] {SBSSHUtils.__Global.WriteString(SBUtils.__Global.BytesOfString("attribute"), false), SBSSHUtils.__Global.WriteString(SBUtils.__Global.BytesOfString(list[I]), false), SBSSHUtils.__Global.WriteBoolean(supp)}));
					}
				}
				SendStatus(Code, ErrorMsg, "");
			}
			finally
			{
				object Obj = list;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Obj = supported;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
		}

		protected virtual void DispatchDataPacket(int Size)
		{
			byte[] B = null;
			try
			{
				// The command name is a length-prefixed string, so its body starts 4 bytes plus
				// the name length in. For example, "list" in a 20-byte packet gives an offset of 8
				// and passes 12 bytes to DoList.
				string CmdName = SBSSHUtils.__Global.ReadString(FInBuffer, 0, Size);
				int Ofs = 4 + ((string.IsNullOrEmpty(CmdName))?(0):(CmdName.Length));
				SBUtils.__Global.SetLength(ref B, Size - Ofs);
				SBUtils.__Global.SBMove(FInBuffer, Ofs, B, 0, Size - Ofs);
				// Names are matched exactly; any other command is answered with status 8.
				if (CmdName == "version")
				{
					DoVersion(B, Size - Ofs);
				}
				else if (CmdName == "status")
				{
					DoStatus(B, Size - Ofs);
				}
				else if (CmdName == "add")
				{
					DoAdd(B, Size - Ofs);
				}
				else if (CmdName == "remove")
				{
					DoRemove(B, Size - Ofs);
				}
				else if (CmdName == "list")
				{
					DoList(B, Size - Ofs);
				}
				else if (CmdName == "listattributes")
				{
					DoListAttributes(B, Size - Ofs);
				}
				else
				{
					SendStatus(8, "", "");
					return;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref B);
			}
		}

		protected virtual void DoClose()
		{
			if (FOnClose != null)
			{
				FOnClose(this);
			}
		}

		protected virtual void DoOpen()
		{
			if (FOnOpen != null)
			{
				FOnOpen(this);
			}
		}

		protected virtual void DoError(int ErrorCode, string Comment)
		{
			if (FOnError != null)
			{
				FOnError(this, ErrorCode, Comment);
			}
		}

		protected void SendStatus(int Status, string Descr, string Tag)
		{
			// Reply layout is the "status" string, a uint32 code, then description and tag
			// strings. Both may be empty, which still sends their 4-byte length prefixes.
			SendReply(SBUtils.__Global.SBConcatMultipleArrays(new byte[][] {SBSSHUtils.__Global.WriteString(SBUtils.__Global.BytesOfString("status"), false), SBUtils.__Global.GetBytes32((uint)Status), SBSSHUtils.__Global.WriteString(SBUtils.__Global.BytesOfString(Descr), false), SBSSHUtils.__Global.WriteString(SBUtils.__Global.BytesOfString(Tag), false)}));
		}

		protected void SendVersion()
		{
			SendReply(SBUtils.__Global.SBConcatArrays(SBSSHUtils.__Global.WriteString(SBUtils.__Global.BytesOfString("version"), false), SBUtils.__Global.GetBytes32((uint)FLocalVersion)));
		}

		public TElSSHPublicKeyServer(SBBaseClasses.Component AOwner)
		{
			fxg = false;
			// Both buffers are 16384 bytes, the same limit GetDataPacket enforces on incoming
			// bodies.
			FInBuffer = new byte[16384];
			FOutBuffer = new byte[16384];
			FInBufferIndex = 0;
			FLocalVersion = 2;
		}

		public TElSSHPublicKeyServer() : this((SBBaseClasses.Component)null)
		{
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FInBuffer);
			SBUtils.__Global.ReleaseArray(ref FOutBuffer);
			base.Destroy();
		}

		public void Close()
		{
			DoClose();
			FActive = false;
		}

		public void Open()
		{
			// Resets only the remote version; the negotiated version keeps its last value until
			// the next version command.
			FActive = true;
			FRemoteVersion = -1;
		}

		public bool Active
		{
			get { return FActive; }
		}

		public int RemoteVersion
		{
			get { return FRemoteVersion; }
		}

		public int Version
		{
			get { return FActualVersion; }
		}

		/// <summary>
		/// The host must handle OnReceive and OnSend to move bytes; without them nothing is read or
		/// written.
		/// </summary>
		public event TSBSSHPublicKeyReceiveEvent OnReceive
		{
			add { FOnReceive += value; }
			remove { FOnReceive -= value; }
		}

		public event TSBSSHPublicKeySendEvent OnSend
		{
			add { FOnSend += value; }
			remove { FOnSend -= value; }
		}

		public event SBTypes.TNotifyEvent OnClose
		{
			add { FOnClose += value; }
			remove { FOnClose -= value; }
		}

		public event TSBSSHPublicKeyErrorEvent OnError
		{
			add { FOnError += value; }
			remove { FOnError -= value; }
		}

		public event SBTypes.TNotifyEvent OnOpen
		{
			add { FOnOpen += value; }
			remove { FOnOpen -= value; }
		}

		public event TSBSSHPublicKeyStatusEvent OnStatus
		{
			add { FOnStatus += value; }
			remove { FOnStatus -= value; }
		}

		public event TSBSSHPublicKeyAddEvent OnAdd
		{
			add { FOnAdd += value; }
			remove { FOnAdd -= value; }
		}

		public event TSBSSHPublicKeyRemoveEvent OnRemove
		{
			add { FOnRemove += value; }
			remove { FOnRemove -= value; }
		}

		public event SBSSHPubKeyCommon.TSBSSHPublicKeyListEvent OnList
		{
			add { FOnList += value; }
			remove { FOnList -= value; }
		}

		public event SBSSHPubKeyCommon.TSBSSHPublicKeyListAttributesEvent OnListAttributes
		{
			add { FOnListAttributes += value; }
			remove { FOnListAttributes -= value; }
		}

		public event SBSSHPubKeyCommon.TSBSSHPublicKeyAttrubuteSupportedEvent OnAttributeSupported
		{
			add { FOnAttributeSupported += value; }
			remove { FOnAttributeSupported -= value; }
		}
	}
}
