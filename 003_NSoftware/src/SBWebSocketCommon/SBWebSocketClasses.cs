/*
 * Holds the option objects negotiated for a WebSocket connection. A base option carries an active
 * flag, a priority and a parameter string; extensions transform messages, and subprotocols raise a
 * message-received event. The two collections re-sort by ascending priority through
 * TElOptionsSortFunc after every Add, and they free their items when destroyed.
 * TElWebSocketExtensions is itself an extension, so a whole chain can stand where one extension is
 * expected. Its Encode passes a message through the active items in list order, and Decode walks
 * them in reverse.
 */
using SBUtils;

namespace SBWebSocketCommon
{
	using System;

	/*
	* WebSocket option base class
	* Inheritants should override various methods
	*/
	public class TElWebSocketOption : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Inactive options stay in their collection, but the extensions' Name, Encode and Decode
		/// skip them.
		/// </summary>
		private bool FActive;
		private int FPriority;
		private string FParamStr;
		/// <summary>
		/// Empty here; TElWebSocketExtensions overrides it to join its items' names, and each
		/// item's value comes from its own override.
		/// </summary>
		protected virtual string GetName()
		{
			string Result = "";
			return Result;
		}

		protected virtual string GetParamStr()
		{
			string Result = FParamStr;
			return Result;
		}

		protected virtual void  SetParamStr(string S)
		{
			FParamStr = S;
		}

		public TElWebSocketOption() : base()
		{
			FActive = true;
			FPriority = 0;
			FParamStr = "";
		}

		public TElWebSocketOption(int APriority) : base()
		{
			FActive = true;
			FPriority = APriority;
			FParamStr = "";
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FParamStr);
			base.Destroy();
		}

		/// <summary>
		/// Copies only the three stored fields; Name is computed from the runtime type, so it
		/// follows this object rather than Option.
		/// </summary>
		public virtual void  Assign(TElWebSocketOption Option)
		{
			FActive = Option.FActive;
			FPriority = Option.FPriority;
			FParamStr = Option.FParamStr;
		}

		public virtual TElWebSocketOption Clone()
		{
			TElWebSocketOption Result = new TElWebSocketOption();
			Result.Assign(this);
			return Result;
		}

		public string Name
		{
			get
			{
				string Result = GetName();
				return Result;
			}
		}

		public bool Active
		{
			set
			{
				FActive = value;
			}

			get
			{
				return FActive;
			}
		}

		public int Priority
		{
			set
			{
				FPriority = value;
			}

			get
			{
				return FPriority;
			}
		}

		public string ParamStr
		{
			set
			{
				SetParamStr(value);
			}

			get
			{
				string Result = GetParamStr();
				return Result;
			}
		}
	}

	/*
	 *WebSocket Extension base class
	 */
	// We need Abstract class for storing, not an abstract, but "we do nothing" class.
	public class TElWebSocketExtension : TElWebSocketOption
	{
		/// <summary>
		/// Hides the base Clone rather than overriding it; the result is a plain
		/// TElWebSocketExtension whatever the runtime type of this object.
		/// </summary>
		public virtual TElWebSocketExtension Clone()
		{
			TElWebSocketExtension Result = new TElWebSocketExtension();
			Result.Assign(this);
			return Result;
		}

		/// <summary>
		/// Returns a clone even when nothing changes, so the caller gets a separate object it may
		/// free. TElWebSocketExtensions frees each intermediate result and relies on this.
		/// </summary>
		public virtual TElWebSocketMessage Encode(TElWebSocketMessage Msg)
		{
			TElWebSocketMessage Result = Msg.Clone();
			return Result;
		}

		public virtual TElWebSocketMessage Decode(TElWebSocketMessage Msg)
		{
			TElWebSocketMessage Result = Msg.Clone();
			return Result;
		}

		public TElWebSocketExtension() : base()
		{
		}

		public TElWebSocketExtension(int APriority) : base(APriority)
		{
		}
	}

	/*
	 * WebSocket Subprotocol base class
	 */
	public class TElWebSocketSubProtocol : TElWebSocketOption
	{
		protected internal TElWebSocketBase FOwner;
		protected internal TSBWSMsgReceivedEvent FOnMsgReceived;
		/// <summary>
		/// Raises OnMessageReceived with this subprotocol as sender and does nothing when no
		/// handler is attached.
		/// </summary>
		protected internal void  DoMsgReceived(TElWebSocketMessage Msg)
		{
			if (FOnMsgReceived != null)
				FOnMsgReceived(this, Msg);
		}

		/// <summary>
		/// Also copies FOwner, which Assign does not.
		/// </summary>
		public virtual TElWebSocketSubProtocol Clone()
		{
			TElWebSocketSubProtocol Result = new TElWebSocketSubProtocol();
			Result.Assign(this);
			Result.FOwner = FOwner;
			return Result;
		}

		public TElWebSocketBase Owner
		{
			get
			{
				return FOwner;
			}
		}

		public event TSBWSMsgReceivedEvent OnMessageReceived
		{
			add
			{
				FOnMsgReceived = Delegate.Combine(FOnMsgReceived, value) as TSBWSMsgReceivedEvent;
			}

			remove
			{
				FOnMsgReceived = Delegate.Remove(FOnMsgReceived, value) as TSBWSMsgReceivedEvent;
			}
		}

		public TElWebSocketSubProtocol() : base()
		{
		}

		public TElWebSocketSubProtocol(int APriority) : base(APriority)
		{
		}
	}

	public class TElWebSocketSubProtocols : SBBaseClasses.TSBDisposableBase
	{
		protected internal TElWebSocketBase FOwner;
		private SBLists.ArrayList FList;
		private int GetCount()
		{
			int Result = FList.Count;
			return Result;
		}

		private TElWebSocketSubProtocol GetItem(int Index)
		{
			TElWebSocketSubProtocol Result = FList[Index] as TElWebSocketSubProtocol;
			return Result;
		}

		public TElWebSocketSubProtocols() : base()
		{
			FList = new SBLists.ArrayList();
		}

		/// <summary>
		/// The collection owns its items: each is freed before the list. The guard plus the raised
		/// bound make the do-while visit indexes 0 to Count-1 and skip an empty list.
		/// </summary>
		public override void Destroy()
		{
			int i;
			int lastIndex;
			lastIndex = FList.Count - 1;
			i = 0;
			if (i <= lastIndex)
			{
				lastIndex++;
				do
				{
					(FList[i] as TElWebSocketSubProtocol).Free();
					i++;
				} while (i != lastIndex);
			}
			object listObj = FList;
			SBUtils.__Global.FreeAndNil(ref listObj);
			FList = (SBLists.ArrayList) listObj;
			base.Destroy();
		}

		/// <summary>
		/// Appends clones to whatever Protos already holds; Protos.Add sets their owner to Protos'
		/// owner and re-sorts after each item.
		/// </summary>
		public void  CopyTo(TElWebSocketSubProtocols Protos)
		{
			int i;
			int lastIndex;
			lastIndex = FList.Count - 1;
			i = 0;
			if (i <= lastIndex)
			{
				lastIndex++;
				do
				{
					Protos.Add((FList[i] as TElWebSocketSubProtocol).Clone());
					i++;
				} while (i != lastIndex);
			}
		}

		/// <summary>
		/// Returns the position after re-sorting, not Count-1: with priorities 1 and 5 held, adding
		/// priority 3 returns 1.
		/// </summary>
		public int Add(TElWebSocketSubProtocol Proto)
		{
			int Result;
			Proto.FOwner = FOwner;
			FList.Add(Proto);
			Sort();
			Result = FList.IndexOf(Proto);
			return Result;
		}

		/// <summary>
		/// Removes the reference only; the item is not freed here.
		/// </summary>
		public void  Remove(int Index)
		{
			FList.RemoveAt(Index);
		}

		public void  Sort()
		{
			FList.Sort(new TElOptionsSortFunc());
		}

		[System.Runtime.CompilerServices.IndexerName("Items")]
		public TElWebSocketSubProtocol this[int Index]
		{
			get
			{
				TElWebSocketSubProtocol Result = GetItem(Index);
				return Result;
			}
		}

		public int Count
		{
			get
			{
				int Result = GetCount();
				return Result;
			}
		}

		public TElWebSocketBase Owner
		{
			get
			{
				return FOwner;
			}
		}
	}

	public class TElWebSocketExtensions : TElWebSocketExtension
	{
		private SBLists.ArrayList FList;
		private int GetCount()
		{
			int Result = FList.Count;
			return Result;
		}

		private TElWebSocketExtension GetItem(int Index)
		{
			TElWebSocketExtension Result = FList[Index] as TElWebSocketExtension;
			return Result;
		}

		/// <summary>
		/// Joins active items as name, then "; " and ParamStr when that is non-empty, separated by
		/// ", ". For example, A with "x=1" and B with none give "A; x=1, B".
		/// </summary>
		protected override string GetName()
		{
			int i;
			string Result = "";
			int lastIndex;
			lastIndex = FList.Count - 1;
			i = 0;
			if (i <= lastIndex)
			{
				lastIndex++;
				do
				{
					if ((FList[i] as TElWebSocketExtension).Active)
					{
						if (Result.Length > 0)
							Result += ", ";
						Result += (FList[i] as TElWebSocketExtension).Name;
						if ((((FList[i] as TElWebSocketExtension).ParamStr != null) ? (FList[i] as TElWebSocketExtension).ParamStr.Length : 0) > 0)
							Result = Result + "; " + (FList[i] as TElWebSocketExtension).ParamStr;
					}
					i++;
				} while (i != lastIndex);
			}
			return Result;
		}

		public TElWebSocketExtensions() : base()
		{
			FList = new SBLists.ArrayList();
		}

		public override void Destroy()
		{
			int i;
			int lastIndex;
			lastIndex = FList.Count - 1;
			i = 0;
			if (i <= lastIndex)
			{
				lastIndex++;
				do
				{
					(FList[i] as TElWebSocketExtension).Free();
					i++;
				} while (i != lastIndex);
			}
			object listObj = FList;
			SBUtils.__Global.FreeAndNil(ref listObj);
			FList = (SBLists.ArrayList) listObj;
			base.Destroy();
		}

		public void  CopyTo(TElWebSocketExtensions Exts)
		{
			int i;
			int lastIndex;
			lastIndex = FList.Count - 1;
			i = 0;
			if (i <= lastIndex)
			{
				lastIndex++;
				do
				{
					Exts.Add((FList[i] as TElWebSocketExtension).Clone());
					i++;
				} while (i != lastIndex);
			}
		}

		/// <summary>
		/// Starts from a clone so Msg itself is never freed. Each active item encodes the current
		/// result, which is then freed and replaced; with no active items the caller gets a plain
		/// clone.
		/// </summary>
		public override TElWebSocketMessage Encode(TElWebSocketMessage Msg)
		{
			TElWebSocketMessage Result = Msg.Clone();
			TElWebSocketMessage tmp;
			int i;
			object previousMsg;
			int lastIndex;
			lastIndex = FList.Count - 1;
			i = 0;
			if (i <= lastIndex)
			{
				lastIndex++;
				do
				{
					if ((FList[i] as TElWebSocketExtension).Active)
					{
						tmp = (FList[i] as TElWebSocketExtension).Encode(Result);
						previousMsg = Result;
						SBUtils.__Global.FreeAndNil(ref previousMsg);
						Result = (TElWebSocketMessage) previousMsg;
						Result = tmp;
					}
					i++;
				} while (i != lastIndex);
			}
			return Result;
		}

		/// <summary>
		/// Walks from the highest index down to undo Encode in reverse: items at priorities 1 and 2
		/// encode 1 then 2 and decode 2 then 1.
		/// </summary>
		public override TElWebSocketMessage Decode(TElWebSocketMessage Msg)
		{
			TElWebSocketMessage Result = Msg.Clone();
			TElWebSocketMessage tmp;
			int i;
			object previousMsg;
			int lastIndex;
			lastIndex = FList.Count - 1;
			i = lastIndex;
			if (i >= 0)
			{
				do
				{
					if ((FList[i] as TElWebSocketExtension).Active)
					{
						tmp = (FList[i] as TElWebSocketExtension).Decode(Result);
						previousMsg = Result;
						SBUtils.__Global.FreeAndNil(ref previousMsg);
						Result = (TElWebSocketMessage) previousMsg;
						Result = tmp;
					}
					i--;
				} while (i >= 0);
			}
			return Result;
		}

		/// <summary>
		/// Unlike the subprotocol collection, no owner is assigned here.
		/// </summary>
		public int Add(TElWebSocketExtension Ext)
		{
			int Result;
			FList.Add(Ext);
			Sort();
			Result = FList.IndexOf(Ext);
			return Result;
		}

		public void  Remove(int Index)
		{
			FList.RemoveAt(Index);
		}

		public void  Sort()
		{
			FList.Sort(new TElOptionsSortFunc());
		}

		[System.Runtime.CompilerServices.IndexerName("Items")]
		public TElWebSocketExtension this[int Index]
		{
			get
			{
				TElWebSocketExtension Result = GetItem(Index);
				return Result;
			}
		}

		public int Count
		{
			get
			{
				int Result = GetCount();
				return Result;
			}
		}
	}

	internal class TElOptionsSortFunc : System.Collections.IComparer
	{
		/// <summary>
		/// Orders by Priority alone, and equal priorities compare as 0. Both arguments must be
		/// TElWebSocketOption instances, or o1 or o2 is null.
		/// </summary>
		public Int32 Compare(object X, object Y)
		{
			TElWebSocketOption o1 = X as TElWebSocketOption;
			TElWebSocketOption o2 = Y as TElWebSocketOption;
			int Result;
			if (o1.Priority == o2.Priority)
				Result = 0;
			else if (o1.Priority < o2.Priority)
				Result = (int) -1;
			else
				Result = (int) 1;
			return Result;
		}
	}
}
