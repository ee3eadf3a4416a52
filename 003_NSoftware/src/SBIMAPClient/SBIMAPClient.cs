/*
 * Holds the data an IMAP client passes around: mailbox list entries, counters for a selected
 * mailbox, FETCH responses and the results of idle, copy and append operations. A FETCH response
 * is a list of lines, each keyed by a numeric ID, and each line is a list of named items holding
 * raw string values. The collections grow one slot per Add, and their Clear frees every element
 * before shrinking to zero, so a collection owns what is added to it. Merging with Append matches
 * lines by ID and makes new item objects for everything it copies, so the two collections never
 * share items.
 */
using SBBaseClasses;
using SBIMAPCommon;
using SBIMAPUtils;
using SBStrUtils;
using SBUtils;
using System;
namespace SBIMAPClient {
	/// <summary>
	/// Values are set only by the constructor; the properties have no setters, so an entry cannot
	/// change after it is built.
	/// </summary>
	public class TElIMAPMailBoxInfo : TSBDisposableBase {
		protected internal short FAttributes;
		protected internal string FDelimiter;
		protected internal string FName;
		public TElIMAPMailBoxInfo(short AAttributes, string ADelimiter, string AName)
			: base() {
			FAttributes = AAttributes;
			FDelimiter = ADelimiter;
			FName = AName;
		}

		public override void Destroy() {
			SBUtils.__Global.ReleaseString(ref FDelimiter);
			SBUtils.__Global.ReleaseString(ref FName);
		}

		public short Attributes { get { return FAttributes; } }

		public string Delimiter { get { return FDelimiter; } }

		public string Name { get { return FName; } }
	}

	public class TElIMAPMailBoxState : TSBDisposableBase {
		protected internal bool FReadWrite;
		protected internal int FTotalMessages;
		protected internal int FRecentMessages;
		protected internal int FUnseenMessages;
		protected internal short FFlags;
		protected internal short FPermanentFlags;
		protected internal int FNextUID;
		protected internal int FUIDValidity;
		protected internal bool FUIDNotSticky;
		/// <summary>
		/// Calling Clear here keeps the constructor's defaults and those of a later reset in one
		/// place.
		/// </summary>
		public TElIMAPMailBoxState() : base () {
			Clear();
		}

		public void Clear() {
			// ReadWrite defaults to true, while every counter and UID value starts at zero.
			FReadWrite = true;
			FTotalMessages = 0;
			FRecentMessages = 0;
			FUnseenMessages = 0;
			FFlags = 0;
			FPermanentFlags = 0;
			FNextUID = 0;
			FUIDNotSticky = false;
			FUIDValidity = 0;
		}

		/// <summary>
		/// Copies field by field and replaces every value, including UIDNotSticky, which is read
		/// from the field rather than the property; a null Source throws on its first access.
		/// </summary>
		public void CopyFrom(TElIMAPMailBoxState Source) {
			FReadWrite = Source.ReadWrite;
			FTotalMessages = Source.TotalMessages;
			FRecentMessages = Source.RecentMessages;
			FUnseenMessages = Source.UnseenMessages;
			FFlags = Source.Flags;
			FPermanentFlags = Source.PermanentFlags;
			FNextUID = Source.NextUID;
			FUIDNotSticky = Source.FUIDNotSticky;
			FUIDValidity = Source.UIDValidity;
		}

		public bool ReadWrite { get { return FReadWrite; } set { FReadWrite = value; } }

		public int TotalMessages { get { return FTotalMessages; } set { FTotalMessages = value; } }

		public int RecentMessages { get { return FRecentMessages; } set { FRecentMessages = value; } }

		public int UnseenMessages { get { return FUnseenMessages; } set { FUnseenMessages = value; } }

		public short Flags { get { return FFlags; } set { FFlags = value; } }

		public short PermanentFlags { get { return FPermanentFlags; } set { FPermanentFlags = value; } }

		public int NextUID { get { return FNextUID; } set { FNextUID = value; } }

		public bool UIDNotSticky { get { return FUIDNotSticky; } set { FUIDNotSticky = value; } }

		public int UIDValidity { get { return FUIDValidity; } set { FUIDValidity = value; } }
	}

	public class TElIMAPFetchResponseLine : TSBDisposableBase {
		protected internal int FID;
		protected internal TElIMAPFetchResponseItem[] FItems;
		/// <summary>
		/// A null array is counted as zero items, so Count never throws on an unset list.
		/// </summary>
		protected internal int GetCount() {
			TElIMAPFetchResponseItem[] items = FItems;
			int length;
			if (items != null) {
				length = items.Length;
			}
			else {
				length = 0;
			}
			int result = length;
			return result;
		}

		public TElIMAPFetchResponseLine(int ID) 
			: base() {
			FID = ID;
			// Starts with an empty array, not null, so Add, Clear and the search loops all begin
			// from length zero.
			FItems = new TElIMAPFetchResponseItem [0];
		}

		public override void Destroy() {
			Clear();
			base.Destroy();
		}

		/// <summary>
		/// Grows the array by exactly one slot per call. For example, with 2 items Count is 2, the
		/// length becomes 3 and Item goes into index 2. The line owns Item from now on, and Clear
		/// or Destroy will free it.
		/// </summary>
		public void Add(TElIMAPFetchResponseItem Item) {
			TElIMAPFetchResponseItem[] items = FItems;
			int length;
			if (items != null) {
				length = items.Length;
			}
			else {
				length = 0;
			}
			int Count = length;
			object resized = FItems;
			SBUtils.__Global.SetLength(ref resized, Count + 1);
			FItems = (TElIMAPFetchResponseItem[])resized;
			FItems[Count] = Item;
		}

		/// <summary>
		/// Does no range check of its own, so an index outside 0..Count-1 throws from the array
		/// access.
		/// </summary>
		public TElIMAPFetchResponseItem Get(int Index) {
			TElIMAPFetchResponseItem result = FItems[Index];
			return result;
		}

		/// <summary>
		/// Linear search that returns the first item whose name matches; with duplicate names the
		/// earlier one wins. Returns null when nothing matches or the line is empty.
		/// </summary>
		public TElIMAPFetchResponseItem GetByName(string Name) {
			TElIMAPFetchResponseItem result;
			int I = 0;
			TElIMAPFetchResponseItem found = null;
			TElIMAPFetchResponseItem[] items = FItems;
			int length;
			if (items != null) {
				length = items.Length;
			}
			else {
				length = 0;
			}
			int Count = length - 1;
			I = 0;
			if (I <= Count) {
				Count++;
				do {
					if (SBStrUtils.__Global.StringEquals(Name, FItems[I].Name, true)) {
						found = FItems[I];
						break;
					}
					I++;
				} while (I != Count);
			}
			result = found;
			return result;
		}

		/// <summary>
		/// Clear runs first, so earlier items are freed and replaced, not merged. Each source item
		/// is rebuilt from its name and raw value only, so the copy shares no objects with Source.
		/// ItemType, Streamed and the position fields keep their defaults in the copy.
		/// </summary>
		public void CopyFrom(TElIMAPFetchResponseLine Source) {
			Clear();
			FID = Source.ID;
			int I = 0;
			TElIMAPFetchResponseItem Item;
			int last = Source.Count - 1;
			I = 0;
			if (I <= last) {
				last++;
				do {
					Item = Source.Get(I);
					Add(new TElIMAPFetchResponseItem(Item.Name, Item.RawValue));
					I++;
				} while (I != last);
			}
		}

		/// <summary>
		/// Frees each item and writes the nulled reference back into its slot before resizing to
		/// zero.
		/// </summary>
		public void Clear() {
			TElIMAPFetchResponseItem[] items = FItems;
			int length;
			if (items != null) {
				length = items.Length;
			}
			else {
				length = 0;
			}
			object item;
			for (int I = 0; I < length; I++) {
				item = FItems[I];
				SBUtils.__Global.FreeAndNil(ref item);
				FItems[I] = (TElIMAPFetchResponseItem)item;
			}
			object resized = FItems;
			SBUtils.__Global.SetLength(ref resized, 0);
			FItems = (TElIMAPFetchResponseItem[])resized;
		}

		public int Count { get { return GetCount(); } }

		public int ID { get { return FID; } }

		/// <summary>
		/// The string indexer is published under the name Items and returns null for an unknown
		/// name.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Items")]
		public TElIMAPFetchResponseItem this[string Name] {
			get {
				return GetByName(Name);
			}
		}
	}

	public class TElIMAPFetchResponseItem : TSBDisposableBase {
		protected internal TElIMAPFetchResponseItemType FItemType;
		protected internal string FName;
		protected internal string FValue;
		protected internal bool FStreamed;
		protected internal int FStartPosition;
		protected internal int FLength;
		/// <summary>
		/// The result starts as the current time and is passed by ref to the RFC 822 parser. The
		/// raw value goes through ChangeTimeString first, with '-' and ' ' as its arguments.
		/// </summary>
		protected internal System.DateTime GetAsDateTime() {
			string S;
			System.DateTime result = SBUtils.__Global.DateTimeNow();
			S = __Global.ChangeTimeString(FValue, '-', ' ');
			SBUtils.__Global.ParseRFC822TimeString(S, ref result);
			SBUtils.__Global.ReleaseString(ref S);
			return result;
		}

		/// <summary>
		/// The raw text is turned into a flag set by TElIMAPClient.StringToMessageFlags on every
		/// read.
		/// </summary>
		protected internal short GetAsFlags() {
			short result = TElIMAPClient.StringToMessageFlags(FValue);
			return result;
		}

		protected internal long GetAsNumber() {
			// Empty or non-numeric text gives 0.
			long result = SBStrUtils.__Global.StrToInt64Def(FValue, 0);
			return result;
		}

		protected internal string GetAsString() {
			// Value strips quoting through UnQuoteString, while RawValue returns the stored text
			// unchanged.
			string result = SBIMAPUtils.__Global.UnQuoteString(FValue, false);
			return result;
		}

		public TElIMAPFetchResponseItem(string AName, string AValue) 
			: base() {
			SetData(AName, AValue);
		}

		public override void Destroy() {
			SBUtils.__Global.ReleaseString(ref FName);
			SBUtils.__Global.ReleaseString(ref FValue);
		}

		/// <summary>
		/// Replaces only the name and value; ItemType and Streamed keep what they held.
		/// </summary>
		public void SetData(string AName, string AValue) {
			FName = AName;
			FValue = AValue;
		}

		public SBIMAPClient.TElIMAPFetchResponseItemType ItemType { get { return FItemType; } }

		public string Name { get { return FName; } }

		public string RawValue { get { return FValue; } }

		/// <summary>
		/// Value, DateTime, Flags and Number parse RawValue again on every read and keep no cached
		/// result.
		/// </summary>
		public string Value { get { return GetAsString(); } }

		public System.DateTime DateTime { get { return GetAsDateTime(); } }

		public short Flags { get { return GetAsFlags(); } }

		public long Number { get { return GetAsNumber(); } }

		public bool Streamed { get { return FStreamed; } }
	}

	public class TElIMAPIdleUpdate : TSBDisposableBase {
		protected internal TSBIMAPToken FToken;
		protected internal TElIMAPMailBoxState FMailBoxState;
		protected internal TElIMAPFetchResponse FChangedMessages;
		protected internal TElIMAPFetchResponse FExpungedMessages;
		public TElIMAPIdleUpdate() : base () {
			FMailBoxState = new TElIMAPMailBoxState();
			// Changed messages are created with the UID flag set and expunged ones without it.
			// Append clears a target whose flag differs from the source's, so the flags here
			// decide when a merge starts over.
			FChangedMessages = new TElIMAPFetchResponse(true);
			FExpungedMessages = new TElIMAPFetchResponse(false);
		}

		public override void Destroy() {
			object disposed = FMailBoxState;
			SBUtils.__Global.FreeAndNil(ref disposed);
			FMailBoxState = (TElIMAPMailBoxState)disposed;
			disposed = FChangedMessages;
			SBUtils.__Global.FreeAndNil(ref disposed);
			FChangedMessages = (TElIMAPFetchResponse)disposed;
			disposed = FExpungedMessages;
			SBUtils.__Global.FreeAndNil(ref disposed);
			FExpungedMessages = (TElIMAPFetchResponse)disposed;
			base.Destroy();
		}

		/// <summary>
		/// The token and the whole mailbox state are replaced by those of Update, but the changed
		/// and expunged lists are merged by message ID. Older entries stay unless Update holds the
		/// same ID.
		/// </summary>
		public void Add(TElIMAPIdleUpdate Update) {
			FToken = Update.Token;
			FMailBoxState.CopyFrom(Update.MailBoxState);
			FChangedMessages.Append(Update.ChangedMessages);
			FExpungedMessages.Append(Update.ExpungedMessages);
		}

		/// <summary>
		/// Token is not reset here; only the state and the two message lists are emptied.
		/// </summary>
		public void Clear() {
			FMailBoxState.Clear();
			FChangedMessages.Clear();
			FExpungedMessages.Clear();
		}

		public TSBIMAPToken Token { get { return FToken; } set { FToken = value; } }

		public TElIMAPMailBoxState MailBoxState { get { return FMailBoxState; } }

		public TElIMAPFetchResponse ChangedMessages { get { return FChangedMessages; } }

		public TElIMAPFetchResponse ExpungedMessages { get { return FExpungedMessages; } }
	}

	/// <summary>
	/// An append-only list of mailbox entries; the only way to remove entries is Clear, which frees
	/// every entry.
	/// </summary>
	public class TElIMAPMailBoxesList : TSBDisposableBase {
		protected internal TElIMAPMailBoxInfo[] FItems;
		protected internal int GetCount() {
			TElIMAPMailBoxInfo[] items = FItems;
			int length;
			if (items != null) {
				length = items.Length;
			}
			else {
				length = 0;
			}
			int result = length;
			return result;
		}

		public TElIMAPMailBoxesList() 
			: base() {
			FItems = new TElIMAPMailBoxInfo [0];
		}

		public override void Destroy() {
			Clear();
			base.Destroy();
		}

		/// <summary>
		/// Same one-slot growth as the FETCH line list; the list takes ownership of Item.
		/// </summary>
		public void Add(TElIMAPMailBoxInfo Item) {
			TElIMAPMailBoxInfo[] items = FItems;
			int length;
			if (items != null) {
				length = items.Length;
			}
			else {
				length = 0;
			}
			int L = length;
			object resized = FItems;
			SBUtils.__Global.SetLength(ref resized, L + 1);
			FItems = (TElIMAPMailBoxInfo[])resized;
			FItems[L] = Item;
		}

		public TElIMAPMailBoxInfo Get(int Index) {
			TElIMAPMailBoxInfo result = FItems[Index];
			return result;
		}

		public void Clear() {
			TElIMAPMailBoxInfo[] items = FItems;
			int length;
			if (items != null) {
				length = items.Length;
			}
			else {
				length = 0;
			}
			object item;
			for (int I = 0; I < length; I++) {
				item = FItems[I];
				SBUtils.__Global.FreeAndNil(ref item);
				FItems[I] = (TElIMAPMailBoxInfo)item;
			}
			object resized = FItems;
			SBUtils.__Global.SetLength(ref resized, 0);
			FItems = (TElIMAPMailBoxInfo[])resized;
		}

		public int Count { get { return GetCount(); } }
	}

	public class TElIMAPFetchResponse : TSBDisposableBase {
		/// <summary>
		/// Given at construction and changed only by Append, which adopts the source's value when
		/// the two differ.
		/// </summary>
		protected internal bool FUID;
		protected internal TElIMAPFetchResponseLine[] FLines;
		protected internal int GetCount() {
			TElIMAPFetchResponseLine[] lines = FLines;
			int length;
			if (lines != null) {
				length = lines.Length;
			}
			else {
				length = 0;
			}
			int result = length;
			return result;
		}

		public TElIMAPFetchResponse(bool UID) 
			: base() {
			FUID = UID;
			FLines = new TElIMAPFetchResponseLine [0];
		}

		public override void Destroy() {
			Clear();
			base.Destroy();
		}

		public void Add(TElIMAPFetchResponseLine Line) {
			TElIMAPFetchResponseLine[] lines = FLines;
			int length;
			if (lines != null) {
				length = lines.Length;
			}
			else {
				length = 0;
			}
			int L = length;
			object resized = FLines;
			SBUtils.__Global.SetLength(ref resized, L + 1);
			FLines = (TElIMAPFetchResponseLine[])resized;
			FLines[L] = Line;
		}

		/// <summary>
		/// Adds an empty line for ID; items can be added to it afterward through GetByID or the
		/// indexer.
		/// </summary>
		public void AddID(int ID) {
			Add(new TElIMAPFetchResponseLine(ID));
		}

		public TElIMAPFetchResponseLine Get(int Index) {
			TElIMAPFetchResponseLine result = FLines[Index];
			return result;
		}

		/// <summary>
		/// Linear scan that returns the first line with a matching ID, or null. It reads FID
		/// directly, the same value the ID property returns.
		/// </summary>
		public TElIMAPFetchResponseLine GetByID(int ID) {
			int I = 0;
			TElIMAPFetchResponseLine result = null;
			int last = Count - 1;
			I = 0;
			if (I <= last) {
				last++;
				do {
					if (FLines[I].FID == ID) {
						result = FLines[I];
						break;
					}
					I++;
				} while (I != last);
			}
			return result;
		}

		public void Append(TElIMAPFetchResponse Source) {
			if (FUID != Source.UID) {
				Clear();
				FUID = Source.UID;
			}
			int I = 0;
			TElIMAPFetchResponseLine SourceLine, DestinationLine;
			int last = Source.Count - 1;
			I = 0;
			if (I <= last) {
				last++;
				do {
					SourceLine = Source[I];
					DestinationLine = GetByID(SourceLine.ID);
					if (DestinationLine == null) {
						DestinationLine = new TElIMAPFetchResponseLine(SourceLine.ID);
						Add(DestinationLine);
					}
					// CopyFrom clears the destination line first, so a matched ID ends up with
					// exactly the source's items rather than the two sets combined.
					DestinationLine.CopyFrom(SourceLine);
					I++;
				} while (I != last);
			}
		}

		public void Clear() {
			TElIMAPFetchResponseLine[] lines = FLines;
			int length;
			if (lines != null) {
				length = lines.Length;
			}
			else {
				length = 0;
			}
			object line;
			for (int I = 0; I < length; I++) {
				line = FLines[I];
				SBUtils.__Global.FreeAndNil(ref line);
				FLines[I] = (TElIMAPFetchResponseLine)line;
			}
			object resized = FLines;
			SBUtils.__Global.SetLength(ref resized, 0);
			FLines = (TElIMAPFetchResponseLine[])resized;
		}

		public int Count { get { return GetCount(); } }

		public bool UID { get { return FUID; } }

		[System.Runtime.CompilerServices.IndexerName("Lines")]
		public TElIMAPFetchResponseLine this[int Index] {
			get {
				return Get(Index);
			}
		}
	}

	public class TElIMAPCopyResult : TSBDisposableBase {
		protected internal TElIMAPFetchResponse FDstUIDs;
		protected internal TElIMAPFetchResponse FSrcUIDs;
		protected internal int FUIDValidity;
		/// <summary>
		/// Both UID lists are created with the UID flag set, and UIDValidity starts at zero until a
		/// result is stored.
		/// </summary>
		public TElIMAPCopyResult() : base () {
			FSrcUIDs = new TElIMAPFetchResponse(true);
			FDstUIDs = new TElIMAPFetchResponse(true);
			FUIDValidity = 0;
		}

		public override void Destroy() {
			object disposed = FSrcUIDs;
			SBUtils.__Global.FreeAndNil(ref disposed);
			FSrcUIDs = (TElIMAPFetchResponse)disposed;
			disposed = FDstUIDs;
			SBUtils.__Global.FreeAndNil(ref disposed);
			FDstUIDs = (TElIMAPFetchResponse)disposed;
			base.Destroy();
		}

		public void Clear() {
			FUIDValidity = 0;
			FSrcUIDs.Clear();
			FDstUIDs.Clear();
		}

		/// <summary>
		/// After Clear both lists are empty, so Append here adds a fresh copy of every source line
		/// with no shared objects.
		/// </summary>
		public void CopyFrom(TElIMAPCopyResult Source) {
			Clear();
			FUIDValidity = Source.UIDValidity;
			FSrcUIDs.Append(Source.SourceUIDs);
			FDstUIDs.Append(Source.DestinationUIDs);
		}

		public int UIDValidity { get { return FUIDValidity; } set { FUIDValidity = value; } }

		public TElIMAPFetchResponse SourceUIDs { get { return FSrcUIDs; } }

		public TElIMAPFetchResponse DestinationUIDs { get { return FDstUIDs; } }
	}

	public class TElIMAPAppendResult : TSBDisposableBase {
		protected internal TElIMAPFetchResponse FUIDs;
		protected internal int FUIDValidity;
		/// <summary>
		/// The UID list is created with the UID flag set, so an Append from another UID-flagged
		/// response keeps its existing lines.
		/// </summary>
		public TElIMAPAppendResult() : base () {
			FUIDs = new TElIMAPFetchResponse(true);
			FUIDValidity = 0;
		}

		public override void Destroy() {
			object disposed = FUIDs;
			SBUtils.__Global.FreeAndNil(ref disposed);
			FUIDs = (TElIMAPFetchResponse)disposed;
			base.Destroy();
		}

		public void Clear() {
			FUIDValidity = 0;
			FUIDs.Clear();
		}

		/// <summary>
		/// Clear empties the list before Append, so the result copies Source rather than adding to
		/// the earlier UIDs.
		/// </summary>
		public void CopyFrom(TElIMAPAppendResult Source) {
			Clear();
			FUIDValidity = Source.UIDValidity;
			FUIDs.Append(Source.UIDs);
		}

		public int UIDValidity { get { return FUIDValidity; } set { FUIDValidity = value; } }

		public TElIMAPFetchResponse UIDs { get { return FUIDs; } }
	}
}
