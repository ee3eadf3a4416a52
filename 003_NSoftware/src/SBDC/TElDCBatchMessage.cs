/*
 * Holds an ordered list of child messages that the batch owns and frees, and turns that list to
 * and from a node tree. Saving gives each child its own node named BatchElement and lets the child
 * write itself there. Loading empties the list, then builds one message per BatchElement child
 * through a message factory and skips children with other names. Clone goes through Assign, which
 * clones each child in turn.
 */
namespace SBDC
{
	using System;
	using System.Collections;

	using SBLists = SBLists;

	using SBUtils = SBUtils;
	using SBDCEnc = SBDCEnc;

	public class TElDCBatchMessage : TElDCBaseMessage
	{
		/// <summary>
		/// The batch owns these elements: Remove, Clear and Destroy free them, so an object stored
		/// here must not be freed elsewhere.
		/// </summary>
		protected internal SBLists.ArrayList FMessages;
		
		protected internal override string GetMessageTypeID()
		{
			string Result;
			Result = "Message.Batch";
			return Result;
		}

		protected internal override void CustomSaveToNode(SBDCEnc.TElDCNode Node)
		{
			int i, j;
			j = FMessages.Count - 1;
			for (i = 0; i <= j; i++)
			{
				int k;
				// AddNode returns the new child's index, which is used to name the child and hand
				// it to the message. The name BatchElement must match the filter in
				// CustomLoadFromNode.
				k = Node.AddNode();
				Node[k].Name = "BatchElement";
				((TElDCBaseMessage) FMessages[i]).SaveToNode(Node[k]);
			}
		}

		protected internal override void CustomLoadFromNode(SBDCEnc.TElDCNode Node)
		{
			TElDCBatchMessage _;
			_ = this;

			// Existing elements are freed first, so loading replaces the batch rather than
			// appending to it.
			_.Clear();
			TElDCMessageFactory MessageFactory = new TElDCMessageFactory();
			try
			{
				TElDCBaseMessage Message;
				int j = Node.NodeCount - 1;
				for (int i = 0; i <= j; i++)
				{
					if (Node[i].Name == "BatchElement")
					{
						Message = MessageFactory.CreateInstance(Node[i]);
						FMessages.Add(Message);
					}
				}
			}
			finally
			{
				object tempObject;
				// The finally block frees the factory even when building a child throws. Messages
				// built before the failure stay in the list.
				tempObject = MessageFactory;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				MessageFactory = (TElDCMessageFactory) tempObject;
			}
		}

		protected internal TElDCBaseMessage GetMessage(int Index)
		{
			TElDCBaseMessage Result;
			Result = FMessages[Index] as TElDCBaseMessage;
			return Result;
		}

		protected internal int GetCount()
		{
			int Result;
			Result = FMessages.Count;
			return Result;
		}
		
		public TElDCBatchMessage() : base()
		{
			FMessages = new SBLists.ArrayList();
		}

		public TElDCBatchMessage(TElDCBaseMessage OrigMessage) : base(OrigMessage)
		{
			FMessages = new SBLists.ArrayList();
		}
		
		public override void Destroy()
		{
			Clear();
			object tempObject;
			tempObject = FMessages;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FMessages = (SBLists.ArrayList) tempObject;
			base.Destroy();
		}
		
		public override void Assign(TElDCBaseMessage Source)
		{
			if (!(Source is TElDCBatchMessage))
			{
				throw new EElDCMessageError("Bad object type");
			}
			base.Assign(Source);
			FMessages.Clear();
			int i, j;
			j = ((TElDCBatchMessage) Source).FMessages.Count - 1;
			for (i = 0; i <= j; i++)
			{
				// Each source element is cloned, so the two batches hold separate objects and
				// freeing one leaves the other intact.
				FMessages.Add((((TElDCBatchMessage) Source).FMessages[i] as TElDCBaseMessage).Clone());
			}
		}
		
		public override TElDCBaseMessage CreateInstance()
		{
			TElDCBaseMessage Result;
			Result = new TElDCBatchMessage();
			return Result;
		}
		
		public override TElDCBaseMessage Clone()
		{
			TElDCBaseMessage Result;
			Result = new TElDCBatchMessage();
			Result.Assign(this);
			return Result;
		}
		
		public int Add(TElDCBaseMessage Message, bool CreateCopy)
		{
			int Result;
			TElDCBaseMessage TempObj;
			
			// With CreateCopy false, the batch takes the caller's object and later frees it in
			// Remove, Clear or Destroy. With true, the caller keeps its object. The return value
			// is the list index of the new element.
			if (CreateCopy)
				TempObj = Message.Clone();
			else
				TempObj = Message;
			
			Result = FMessages.Add(TempObj);
			return Result;
		}

		public void Remove(int Index)
		{
			(FMessages[Index] as TElDCBaseMessage).Free();
			FMessages.RemoveAt(Index);
		}
		
		public void Clear()
		{
			int i, j;
			j = FMessages.Count - 1;
			for (i = 0; i <= j; i++)
			{
				(FMessages[i] as TElDCBaseMessage).Free();
			}
			FMessages.Clear();
		}
		
		[System.Runtime.CompilerServices.IndexerName("Messages")]
		public TElDCBaseMessage this[int Index] { get { return GetMessage(Index); } }

		public int Count { get { return GetCount(); } }
		
		public override TElDCBaseMessage.MetaClass GetMetaClass() {return MetaClass.Instance; }
		
		public class MetaClass : TElDCBaseMessage.MetaClass  {
			public static readonly MetaClass Instance;

			protected MetaClass() : base() 
			{
			}

			static MetaClass() {
				Instance = new MetaClass();
			}
			
			public override System.Type ActualType() {return typeof(TElDCBatchMessage);}
			
			public override object @new() { return new TElDCBatchMessage(); }

			public override object @new(TElDCBaseMessage OrigMessage) { return new TElDCBatchMessage(OrigMessage); }
		}
	}



}
