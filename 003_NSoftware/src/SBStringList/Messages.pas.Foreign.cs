using System;
using SBLists;
using SBStrUtils;
using SBX509;
using SBRDN;
using SBStringList;
using SBDCEnc;
using SBRandom;
using SBUtils;
using SBEncoding;
using SBConstants;
using SBBaseClasses;
using SBTypes;
using SBDateTime;
using SBPEM;
using SBValueArrays;

// Declarations of another unit that stood in Messages.pas.cs (moved here unchanged).
namespace SBDC
{
	public class TElDCAsyncState : TSBDisposableBase
	{
		protected internal TElDCBatchMessage FMessages;
		protected internal string FStateType;
		protected internal TElStringList FStateSubtypes;
		protected internal string FGenerator;
		protected internal byte[] FUserData;
		protected internal TElDCAsyncState FInnerState;
		protected internal bool FReleaseInnerState;
		
		protected internal void SetUserData(byte[] V)
		{
			// Stores a private copy of the caller's array, so later changes to the caller's array
			// do not alter this state's user data.
			FUserData = SBUtils.__Global.CloneArray(V);
		}
		
		public TElDCAsyncState() : base()
		{
			FMessages = new TElDCBatchMessage();
			FStateType = "State.Generic";
			FGenerator = "SecureBlackbox 20.0.8260.0 (.NET edition)";
			FStateSubtypes = new TElStringList();
			FUserData = SBUtils.__Global.EmptyArray();
			FInnerState = null;
			FReleaseInnerState = false;
		}
		
		/// <summary>
		/// Wraps an existing state. The wrapper frees InnerState on destruction or Clear only when
		/// ReleaseOnDestruction is true; otherwise the caller keeps ownership.
		/// </summary>
		public TElDCAsyncState(TElDCAsyncState InnerState, bool ReleaseOnDestruction) : this()
		{
			FInnerState = InnerState;
			FReleaseInnerState = ReleaseOnDestruction;
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FStateType);
			SBUtils.__Global.ReleaseString(ref FGenerator);
			SBUtils.__Global.ReleaseArray(ref FUserData);
			{
				object tmp = FMessages;
				SBUtils.__Global.FreeAndNil(ref tmp);
				FMessages = (TElDCBatchMessage) tmp;
			}
			{
				object tmp = FStateSubtypes;
				SBUtils.__Global.FreeAndNil(ref tmp);
				FStateSubtypes = (TElStringList) tmp;
			}
			// The inner state is freed only when this object owns it. A borrowed inner state is
			// left for its owner to free.
			if (FReleaseInnerState)
			{
				{
					object tmp = FInnerState;
					SBUtils.__Global.FreeAndNil(ref tmp);
					FInnerState = (TElDCAsyncState) tmp;
				}
			}
			base.Destroy();
		}
		
		public void Clear()
		{
			FStateType = "";
			FGenerator = "";
			FUserData = SBUtils.__Global.EmptyArray();
			FMessages.Clear();
			FStateSubtypes.Clear();
			// Clear drops the inner state either way. An owned one is freed, and a borrowed one is
			// only unlinked, so a later Destroy cannot free it.
			if (FReleaseInnerState)
			{
				{
					object tmp = FInnerState;
					SBUtils.__Global.FreeAndNil(ref tmp);
					FInnerState = (TElDCAsyncState) tmp;
				}
			}
			else
			{
				FInnerState = null;
			}
		}
		
		/// <summary>
		/// Returns a deep copy that owns its cloned inner state. The result always has
		/// FReleaseInnerState set to true, even when the source only borrowed its inner state.
		/// </summary>
		public TElDCAsyncState Clone()
		{
			TElDCAsyncState result = new TElDCAsyncState();
			result.FMessages.Assign(FMessages);
			result.FStateType = FStateType;
			result.FStateSubtypes.Assign(FStateSubtypes);
			result.FGenerator = FGenerator;
			result.FUserData = SBUtils.__Global.CloneArray(FUserData);
			if (FInnerState != null)
			{
				result.FInnerState = FInnerState.Clone();
			}
			// Set even when FInnerState is null, which does no harm because the release paths
			// handle a null inner state.
			result.FReleaseInnerState = true;
			return result;
		}
		
		/// <summary>
		/// Replaces every field with a copy of State. Messages are copied only when CopyMessages is
		/// true; otherwise they stay empty after the Clear call. The inner state chain is copied
		/// recursively with the same flag, and this object owns the copies.
		/// </summary>
		public void Assign(TElDCAsyncState State, bool CopyMessages)
		{
			// Clear has already freed or unlinked any previous inner state, so the check below
			// normally finds FInnerState null.
			this.Clear();
			FStateType = State.FStateType;
			FStateSubtypes.Assign(State.FStateSubtypes);
			FGenerator = State.FGenerator;
			FUserData = SBUtils.__Global.CloneArray(State.FUserData);
			if (State.FInnerState != null)
			{
				if (FInnerState != null && FReleaseInnerState)
				{
					{
						object tmp = FInnerState;
						SBUtils.__Global.FreeAndNil(ref tmp);
						FInnerState = (TElDCAsyncState) tmp;
					}
				}
				FInnerState = new TElDCAsyncState();
				FInnerState.Assign(State.FInnerState, CopyMessages);
				FReleaseInnerState = true;
			}
			else
			{
				// With no inner state in the source, FInnerState is null after Clear, and
				// ownership is reset so no stale flag remains.
				FReleaseInnerState = false;
			}
			if (CopyMessages)
			{
				FMessages.Assign(State.FMessages);
			}
		}
		
		public void SaveToNode(TElDCNode Node)
		{
			// Any value of GetTimeLen other than 1 triggers a TickCounter call before
			// serialization. The same check appears in LoadFromNode.
			if (1 - SBUtils.__Global.GetTimeLen() != 0)
			{
				__Global.TickCounter();
			}
			Node.AddNode("Type", FStateType);
			Node.AddNode("Subtypes", FStateSubtypes, "Subtype");
			Node.AddNode("Generator", FGenerator);
			// User data is written as text through BinaryToString, and LoadFromNode reads it back
			// with Base16DecodeString. The two must stay a matching pair or loaded user data will
			// differ from what was saved.
			Node.AddNode("UserData", SBUtils.__Global.BinaryToString(FUserData));
			// The root message goes into its own child node so that LoadFromNode can find it by
			// the name "RootMessage".
			int index = Node.AddNode();
			Node[index].Name = "RootMessage";
			FMessages.SaveToNode(Node[index]);
			// The inner state is written as a nested node holding the same fields, so a chain of
			// states is saved recursively.
			if (FInnerState != null)
			{
				index = Node.AddNode();
				Node[index].Name = "InnerState";
				FInnerState.SaveToNode(Node[index]);
			}
		}
		
		public void SaveToStream(System.IO.Stream Stream, TElDCEncoding Encoding)
		{
			TElDCNode Node = new TElDCNode();
			try
			{
				// This root name is required: LoadFromNode rejects any node whose name is not
				// "SecureBlackboxAsyncState", compared without regard to case.
				Node.Name = "SecureBlackboxAsyncState";
				this.SaveToNode(Node);
				Node.SaveToStream(Stream, Encoding);
			}
			finally
			{
				object tmp = Node;
				SBUtils.__Global.FreeAndNil(ref tmp);
				Node = (TElDCNode) tmp;
			}
		}
		
		/// <summary>
		/// Loads into this object in place. Type defaults to "State.Generic" and Generator and
		/// UserData default to empty when those nodes are absent. Only the first RootMessage child
		/// and the first InnerState child are used.
		/// </summary>
		public void LoadFromNode(TElDCNode Node)
		{
			int i = 0;
			
			if (1 - SBUtils.__Global.GetTimeLen() != 0)
			{
				__Global.TickCounter();
			}
			// The name check comes first, so a node with the wrong name throws before any field is
			// changed.
			if (SBUtils.__Global.CompareStr(SBStrUtils.__Global.LowerCase(Node.Name), "secureblackboxasyncstate") != 0)
			{
				throw new EElDCAsyncStateError("Bad asynchronous state format");
			}
			// An owned inner state is freed before loading. A borrowed one stays referenced unless
			// the node holds an InnerState child, which replaces it.
			if (FReleaseInnerState)
			{
				{
					object tmp = FInnerState;
					SBUtils.__Global.FreeAndNil(ref tmp);
					FInnerState = (TElDCAsyncState) tmp;
				}
			}
			FStateType = Node.ReadString("Type", "State.Generic", false);
			Node.ReadStringList("Subtypes", FStateSubtypes, false);
			FGenerator = Node.ReadString("Generator", "", false);
			// An absent UserData node yields an empty string, which decodes to empty user data.
			FUserData = SBEncoding.__Global.Base16DecodeString(Node.ReadString("UserData", "", false));
			int stop_0 = Node.NodeCount - 1;
			if (i <= stop_0)
			{
				do
				{
					// Child names are compared in lower case, so "RootMessage" matches in any
					// letter case.
					if (SBUtils.__Global.CompareStr(SBStrUtils.__Global.LowerCase(Node[i].Name), "rootmessage") == 0)
					{
						FMessages.LoadFromNode(Node[i]);
						break;
					}
					i++;
				}
				while (i != stop_0 + 1);
			}
			i = 0;
			int stop_1 = Node.NodeCount - 1;
			if (i <= stop_1)
			{
				do
				{
					if (SBUtils.__Global.CompareStr(SBStrUtils.__Global.LowerCase(Node[i].Name), "innerstate") == 0)
					{
						// The new inner state is created and owned here, and it loads recursively.
						// Its own name check expects "SecureBlackboxAsyncState", so an inner node
						// saved under the name "InnerState" will be rejected by that nested check.
						FInnerState = new TElDCAsyncState();
						FReleaseInnerState = true;
						FInnerState.LoadFromNode(Node[i]);
						break;
					}
					i++;
				}
				while (i != stop_1 + 1);
			}
		}
		
		public void LoadFromStream(System.IO.Stream Stream, TElDCEncoding Encoding)
		{
			TElDCNode Node = new TElDCNode();
			try
			{
				Node.LoadFromStream(Stream, 0, Encoding);
				this.LoadFromNode(Node);
			}
			finally
			{
				object tmp = Node;
				SBUtils.__Global.FreeAndNil(ref tmp);
				Node = (TElDCNode) tmp;
			}
		}
		
		/// <summary>
		/// The match ignores case, so "Sign" and "sign" count as the same subtype. An empty subtype
		/// list returns false.
		/// </summary>
		public bool SubtypePresent(string Subtype)
		{
			int i = 0;
			
			bool result = false;
			int stop_2 = FStateSubtypes.Count - 1;
			if (i <= stop_2)
			{
				do
				{
					if (SBUtils.__Global.CompareStr(SBStrUtils.__Global.LowerCase(FStateSubtypes[i]), SBStrUtils.__Global.LowerCase(Subtype)) == 0)
					{
						result = true;
						break;
					}
					i++;
				}
				while (i != stop_2 + 1);
			}
			return result;
		}
		
		/// <summary>
		/// Matches only on the exact runtime type, so an instance of a subclass of MsgType's type
		/// is not found. Returns the first match, or null.
		/// </summary>
		public TElDCBaseMessage FindMessageByType(TElDCBaseMessage.MetaClass MsgType)
		{
			int i = 0;
			
			TElDCBaseMessage result = null;
			int stop_3 = this.Messages.Count - 1;
			if (i <= stop_3)
			{
				do
				{
					if ((this.Messages[i] == null ? null : this.Messages[i].GetType()) == MsgType.ActualType())
					{
						result = this.Messages[i];
						break;
					}
					i++;
				}
				while (i != stop_3 + 1);
			}
			return result;
		}
		
		public TElDCBaseMessage FindMessageByName(string Name)
		{
			int i = 0;
			
			TElDCBaseMessage result = null;
			int stop_4 = this.Messages.Count - 1;
			if (i <= stop_4)
			{
				do
				{
					// Matching is case-insensitive through LowerCase. A message whose Name is null
					// is not guarded against here.
					if (SBStrUtils.__Global.LowerCase(this.Messages[i].Name) == SBStrUtils.__Global.LowerCase(Name))
					{
						result = this.Messages[i];
						break;
					}
					i++;
				}
				while (i != stop_4 + 1);
			}
			return result;
		}
		
		public TElDCBatchMessage Messages
		{
			get
			{
				return FMessages;
			}
		}
		
		public string StateType
		{
			get
			{
				return FStateType;
			}
			set
			{
				FStateType = value;
			}
		}
		
		public TElStringList StateSubtypes
		{
			get
			{
				return FStateSubtypes;
			}
		}
		
		public byte[] UserData
		{
			get
			{
				return FUserData;
			}
			set
			{
				SetUserData(value);
			}
		}
		
		public string Generator
		{
			get
			{
				return FGenerator;
			}
		}
		
		public TElDCAsyncState InnerState
		{
			get
			{
				return FInnerState;
			}
		}
	}

	/// <summary>
	/// When OwnsObjects is true, the collection frees its states on Remove, Clear and Destroy. When
	/// it is false, the caller keeps ownership of every state added.
	/// </summary>
	public class TElDCAsyncStateCollection : TSBDisposableBase
	{
		protected internal bool FOwnsObjects;
		protected internal SBLists.ArrayList FStates;
		protected internal byte[] FUserData;
		
		protected internal TElDCAsyncState GetState(int Index)
		{
			TElDCAsyncState result = FStates[Index] as TElDCAsyncState;
			
			return result;
		}
		
		protected internal int GetCount()
		{
			int result = FStates.Count;
			
			return result;
		}
		
		protected internal void SetUserData(byte[] V)
		{
			FUserData = SBUtils.__Global.CloneArray(V);
		}
		
		public TElDCAsyncStateCollection(bool OwnsObjects) : base()
		{
			FOwnsObjects = OwnsObjects;
			FStates = new SBLists.ArrayList();
		}
		
		public override void Destroy()
		{
			this.Clear();
			{
				object tmp = FStates;
				SBUtils.__Global.FreeAndNil(ref tmp);
				FStates = (SBLists.ArrayList) tmp;
			}
			base.Destroy();
		}
		
		/// <summary>
		/// With Clone set to false, the given object itself is stored, and it will be freed later
		/// only if the collection owns its objects. A cloned copy is freed only in that same case,
		/// so clones in a non-owning collection are never freed by it.
		/// </summary>
		public int Add(TElDCAsyncState State, bool Clone)
		{
			TElDCAsyncState LocalState = null;
			
			if (Clone)
			{
				LocalState = State.Clone();
			}
			else
			{
				LocalState = State;
			}
			int result = FStates.Add(LocalState);
			return result;
		}
		
		public void Remove(int Index)
		{
			// The state is taken before RemoveAt so it can still be freed afterwards when the
			// collection owns it.
			TElDCAsyncState State = FStates[Index] as TElDCAsyncState;
			FStates.RemoveAt(Index);
			if (FOwnsObjects)
			{
				{
					object tmp = State;
					SBUtils.__Global.FreeAndNil(ref tmp);
					State = (TElDCAsyncState) tmp;
				}
			}
		}
		
		public void Clear()
		{
			int i = 0;
			
			TElDCAsyncState State = null;
			if (FOwnsObjects)
			{
				int stop_7 = FStates.Count - 1;
				if (i <= stop_7)
				{
					do
					{
						State = FStates[i] as TElDCAsyncState;
						{
							object tmp = State;
							SBUtils.__Global.FreeAndNil(ref tmp);
							State = (TElDCAsyncState) tmp;
						}
						i++;
					}
					while (i != stop_7 + 1);
				}
			}
			FStates.Clear();
		}
		
		/// <summary>
		/// Returns the index of the first state whose user data has the same content as UserData,
		/// or -1 when none matches, including when the collection is empty.
		/// </summary>
		public int FindState(byte[] UserData)
		{
			int i = 0;
			
			int result = -1;
			int stop_8 = FStates.Count - 1;
			if (i <= stop_8)
			{
				do
				{
					if (SBUtils.__Global.CompareContent((FStates[i] as TElDCAsyncState).UserData, UserData))
					{
						result = i;
						break;
					}
					i++;
				}
				while (i != stop_8 + 1);
			}
			return result;
		}
		
		/// <summary>
		/// The Type written here is never read back by LoadFromNode. Each state is saved under the
		/// name "SecureBlackboxAsyncState" so that the per-state name check in
		/// TElDCAsyncState.LoadFromNode accepts it on load.
		/// </summary>
		public void SaveToNode(TElDCNode Node)
		{
			int i = 0;
			
			Node.Name = "SecureBlackboxAsyncStateCollection";
			Node.AddNode("Type", "StateCollection.Generic");
			Node.AddNode("UserData", SBUtils.__Global.BinaryToString(FUserData));
			int index = Node.AddNode();
			TElDCNode node = Node[index];
			node.Name = "States";
			int stop_9 = FStates.Count - 1;
			if (i <= stop_9)
			{
				do
				{
					index = node.AddNode();
					node[index].Name = "SecureBlackboxAsyncState";
					(FStates[i] as TElDCAsyncState).SaveToNode(node[index]);
					i++;
				}
				while (i != stop_9 + 1);
			}
		}
		
		public void SaveToStream(System.IO.Stream Stream, TElDCEncoding Encoding)
		{
			TElDCNode Node = new TElDCNode();
			try
			{
				Node.Name = "SecureBlackboxAsyncStateCollection";
				this.SaveToNode(Node);
				Node.SaveToStream(Stream, Encoding);
			}
			finally
			{
				object tmp = Node;
				SBUtils.__Global.FreeAndNil(ref tmp);
				Node = (TElDCNode) tmp;
			}
		}
		
		/// <summary>
		/// Loaded states are appended, not used to replace the existing ones, so loading twice
		/// keeps both sets. Only the first "States" child is read.
		/// </summary>
		public void LoadFromNode(TElDCNode Node)
		{
			int i = 0;
			int j = 0;
			
			if (SBUtils.__Global.CompareStr(SBStrUtils.__Global.LowerCase(Node.Name), "secureblackboxasyncstatecollection") != 0)
			{
				throw new EElDCAsyncStateError("Bad asynchronous state format");
			}
			FUserData = SBEncoding.__Global.Base16DecodeString(Node.ReadString("UserData", "", false));
			int stop_10 = Node.NodeCount - 1;
			if (i <= stop_10)
			{
				do
				{
					if (SBUtils.__Global.CompareStr(SBStrUtils.__Global.LowerCase(Node[i].Name), "states") == 0)
					{
						TElDCNode node = Node[i];
						int stop_11 = node.NodeCount - 1;
						if (j <= stop_11)
						{
							do
							{
								if (SBUtils.__Global.CompareStr(SBStrUtils.__Global.LowerCase(node[j].Name), "secureblackboxasyncstate") == 0)
								{
									TElDCAsyncState State = new TElDCAsyncState();
									try
									{
										State.LoadFromNode(node[j]);
										FStates.Add(State);
									}
									catch (Exception E)
									{
										// A failed state is freed and skipped, and loading goes on
										// with the next one, unless DefaultExceptionHandler asks
										// for the exception to be rethrown.
										if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
										{
											throw;
										}
										{
											object tmp = State;
											SBUtils.__Global.FreeAndNil(ref tmp);
											State = (TElDCAsyncState) tmp;
										}
									}
								}
								j++;
							}
							while (j != stop_11 + 1);
						}
						break;
					}
					i++;
				}
				while (i != stop_10 + 1);
			}
		}
		
		public void LoadFromStream(System.IO.Stream Stream, TElDCEncoding Encoding)
		{
			TElDCNode Node = new TElDCNode();
			try
			{
				Node.LoadFromStream(Stream, 0, Encoding);
				this.LoadFromNode(Node);
			}
			finally
			{
				object tmp = Node;
				SBUtils.__Global.FreeAndNil(ref tmp);
				Node = (TElDCNode) tmp;
			}
		}
		
		public byte[] UserData
		{
			get
			{
				return FUserData;
			}
			set
			{
				SetUserData(value);
			}
		}
		
		[System.Runtime.CompilerServices.IndexerName("States")]
		public TElDCAsyncState this[int Index]
		{
			get
			{
				return GetState(Index);
			}
		}
		
		public int Count
		{
			get
			{
				return GetCount();
			}
		}
	}
	
	public class TElDCBaseMessage : SBBaseClasses.TSBDisposableBase
	{
		protected internal string FID;
		protected internal TElRelativeDistinguishedName FPars;
		protected internal string FName;
		protected internal TElDCBaseMessage FOriginalMessage;
		
		/// <summary>
		/// Each new message gets a fresh ID made from 16 random bytes and rendered as text by
		/// BinaryToString.
		/// </summary>
		protected internal void GenerateID()
		{
			byte[] buf = null;
			SBUtils.__Global.SetLength(ref buf, 16);
			SBRandom.__Global.SBRndGenerate(buf, 0, buf == null ? 0 : buf.Length - 0);
			FID = SBUtils.__Global.BinaryToString(buf);
		}
		
		protected internal virtual string GetMessageTypeID()
		{
			string result = "Message.Base";
			
			return result;
		}
		
		protected internal virtual void CustomSaveToNode(TElDCNode Node)
		{
		}
		
		protected internal virtual void CustomLoadFromNode(TElDCNode Node)
		{
		}
		
		public TElDCBaseMessage() : base()
		{
			InitializeMessage();
		}
		
		/// <summary>
		/// Keeps its own clone of OrigMessage, so the caller still owns and frees the object it
		/// passed in.
		/// </summary>
		public TElDCBaseMessage(TElDCBaseMessage OrigMessage) : this()
		{
			// Clone creates a TElDCBaseMessage, so a subclass's runtime type is lost unless the
			// subclass overrides Clone.
			FOriginalMessage = OrigMessage.Clone();
		}
		
		public override void Destroy()
		{
			{
				object tmp = FPars;
				SBUtils.__Global.FreeAndNil(ref tmp);
				FPars = (TElRelativeDistinguishedName) tmp;
			}
			{
				object tmp = FOriginalMessage;
				SBUtils.__Global.FreeAndNil(ref tmp);
				FOriginalMessage = (TElDCBaseMessage) tmp;
			}
			base.Destroy();
		}
		
		public virtual void Assign(TElDCBaseMessage Source)
		{
			FID = Source.FID;
			FPars.Assign(Source.FPars);
			FName = Source.FName;
			if (Source.FOriginalMessage != null)
			{
				// A clone is stored so that each message frees only its own OriginalMessage. Any
				// earlier FOriginalMessage is overwritten here without being freed.
				FOriginalMessage = Source.FOriginalMessage.Clone();
			}
			else
			{
				FOriginalMessage = null;
			}
		}
		
		public virtual void InitializeMessage()
		{
			FName = SBStrUtils.__Global.EmptyString;
			FPars = new TElRelativeDistinguishedName();
			this.GenerateID();
			FOriginalMessage = null;
		}
		
		public virtual TElDCBaseMessage Clone()
		{
			// Subclasses are expected to override Clone. Otherwise the copy is a plain base
			// message holding only the base fields.
			TElDCBaseMessage result = new TElDCBaseMessage();
			result.Assign(this);
			return result;
		}
		
		public TElDCBaseMessage Clone(bool RenegerateID)
		{
			TElDCBaseMessage result = Clone();
			if (RenegerateID)
			{
				// Regenerates the ID after copying, so the clone can be told apart from its
				// source.
				result.GenerateID();
			}
			return result;
		}
		
		public virtual TElDCBaseMessage CreateInstance()
		{
			TElDCBaseMessage result = new TElDCBaseMessage();
			return result;
		}
		
		public void SaveToNode(TElDCNode Node)
		{
			Node.AddNode("MessageType", this.GetMessageTypeID());
			Node.AddNode("MessageID", FID);
			Node.AddNode("Name", FName);
			// The OriginalMessage child is written with an empty value and then filled with the
			// nested message. On load it is rebuilt through TElDCMessageFactory, so its subclass
			// is chosen from its stored MessageType.
			Node.AddNode("Pars", FPars, "Par");
			if (FOriginalMessage != null)
			{
				int index = Node.AddNode("OriginalMessage", "");
				FOriginalMessage.SaveToNode(Node[index]);
			}
			// The subclass fields are written last, after the base fields, and CustomLoadFromNode
			// reads them in the same position.
			CustomSaveToNode(Node);
		}
		
		public void LoadFromNode(TElDCNode Node)
		{
			int i = 0;
			
			string MsgType = Node.ReadString("MessageType", "", true);
			// The MessageType value is compared exactly and with case, so a node saved by a
			// different message subclass is rejected before any field changes.
			if (MsgType != this.GetMessageTypeID())
			{
				throw new EElDCMessageError("Unsupported message type");
			}
			FID = Node.ReadString("MessageID", "", false);
			FName = Node.ReadString("Name", "", false);
			FPars.Clear();
			Node.ReadRDN("Pars", FPars, false);
			{
				// The old original message is freed before the search, so a node with no
				// OriginalMessage child leaves it null.
				object tmp = FOriginalMessage;
				SBUtils.__Global.FreeAndNil(ref tmp);
				FOriginalMessage = (TElDCBaseMessage) tmp;
			}
			int stop_16 = Node.NodeCount - 1;
			if (i <= stop_16)
			{
				do
				{
					if (SBUtils.__Global.CompareStr(SBStrUtils.__Global.LowerCase(Node[i].Name), "originalmessage") == 0)
					{
						TElDCMessageFactory Factory = new TElDCMessageFactory();
						try
						{
							FOriginalMessage = Factory.CreateInstance(Node[i]);
						}
						finally
						{
							object tmp = Factory;
							SBUtils.__Global.FreeAndNil(ref tmp);
							Factory = (TElDCMessageFactory) tmp;
						}
						break;
					}
					i++;
				}
				while (i != stop_16 + 1);
			}
			CustomLoadFromNode(Node);
		}
		
		public void SaveToStream(System.IO.Stream Stream, TElDCEncoding Encoding, string RootNodeName)
		{
			TElDCNode Node = new TElDCNode();
			try
			{
				if (RootNodeName != null && RootNodeName.Length > 0)
				{
					Node.Name = RootNodeName;
				}
				this.SaveToNode(Node);
				// A null Encoding falls back to the default encoding. The method throws only when
				// neither is available. LoadFromStream follows the same rule.
				if (Encoding == null)
				{
					Encoding = SBDCEnc.__Global.GetDefaultDCEncoding();
				}
				if (Encoding == null)
				{
					throw new EElDCMessageError("Encoding object not found");
				}
				Encoding.Encode(Node, Stream);
			}
			finally
			{
				object tmp = Node;
				SBUtils.__Global.FreeAndNil(ref tmp);
				Node = (TElDCNode) tmp;
			}
		}
		
		public void LoadFromStream(System.IO.Stream Stream, TElDCEncoding Encoding, int Count = 0)
		{
			TElDCNode Node = new TElDCNode();
			try
			{
				if (Encoding == null)
				{
					Encoding = SBDCEnc.__Global.GetDefaultDCEncoding();
				}
				if (Encoding == null)
				{
					throw new EElDCMessageError("Encoding object not found");
				}
				// Count is passed through to Decode, and the default of 0 is what LoadFromStream's
				// callers get when they do not supply a value.
				Encoding.Decode(Node, Stream, Count);
				this.LoadFromNode(Node);
			}
			finally
			{
				object tmp = Node;
				SBUtils.__Global.FreeAndNil(ref tmp);
				Node = (TElDCNode) tmp;
			}
		}
		
		public string ID
		{
			get
			{
				return FID;
			}
			set
			{
				FID = value;
			}
		}
		
		public string Name
		{
			get
			{
				return FName;
			}
			set
			{
				FName = value;
			}
		}
		
		public TElRelativeDistinguishedName Pars
		{
			get
			{
				return FPars;
			}
		}
		
		public TElDCBaseMessage OriginalMessage
		{
			get
			{
				return FOriginalMessage;
			}
		}
		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}
		
		public class MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();
			
			protected MetaClass()
			{
			}
			
			public virtual Type ActualType()
			{
				return typeof(TElDCBaseMessage);
			}
			
			public virtual object @new()
			{
				return new TElDCBaseMessage();
			}
			
			public virtual object @new(TElDCBaseMessage OrigMessage)
			{
				return new TElDCBaseMessage(OrigMessage);
			}
			
		}
	}
}
