#if !FILE_0
#define FILE_0
using System;
using SBStrUtils;
using SBUtils;
using SBSharedResource;
using SBWebDAVCommon;
using SBLists;
using System.IO;
using SBXMLCore;
using SBXMLUtils;
using SBHTTPSCommon;
using static SBUtils.__Global;

namespace SBWebDAVServer
{
	public class TElWebDAVMemoryLockList : TElWebDAVCustomLockList
	{

		protected internal TElSharedResource FMutex;
		protected internal ArrayList FList;


		protected internal override TElWebDAVLock GetLockByIndex(int Idx)
		{
			TElWebDAVLock Result;
			Result = FList[Idx] as TElWebDAVLock;
			return Result;
		}
		protected internal override int GetLockCount()
		{
			int Result;
			Result = FList.Count;
			return Result;
		}
		public TElWebDAVMemoryLockList()
		{
			FMutex = new TElSharedResource();
			FList = new ArrayList();
		}

		public override void Destroy()
		{
			TElWebDAVLock Lock;
			int i;
			FMutex.Enabled = false;
			for (i = 0; i < FList.Count; i++)
			{
				Lock = FList[i] as TElWebDAVLock;
				object TempObj = Lock;
				FreeAndNil(ref TempObj);
				Lock = TempObj as TElWebDAVLock;
			}

			object TempObj1 = FList;
			FreeAndNil(ref TempObj1);
			FList = TempObj1 as ArrayList;

			object TempObj2 = FMutex;
			FreeAndNil(ref TempObj2);
			FMutex = TempObj2 as TElSharedResource;

			base.Destroy();
		}
		
		public override void Enter(bool ReadOnly)
		{
			if (ReadOnly)
			{
				FMutex.WaitToRead();
			}
			else
			{
				FMutex.WaitToWrite();
			}
		}
		public override void Done()
		{
			FMutex.Done();
		}
		public override void Add(TElWebDAVLock Lock)
		{
			FList.Add(Lock);
		}
		public override void Remove(TElWebDAVLock Lock)
		{
			FList.Remove(Lock);
		}
		public override TElWebDAVLock Find(string Token)
		{
			TElWebDAVLock Result;
			int i;
			Result = null;
			for (i = 0; i < FList.Count; i++)
			{
				if ((FList[i] as TElWebDAVLock).Token == Token)
				{
					Result = FList[i] as TElWebDAVLock;
					break;
				}
			}
			return Result;
		}
		public override ArrayList FindAll(string URL)
		{
			ArrayList Result;
			int i;
			Result = new ArrayList();
			for (i = 0; i < FList.Count; i++)
			{
				if ((FList[i] as TElWebDAVLock).LocksURL(URL))
				{
					Result.Add(FList[i]);
				}
			}
			return Result;
		}
		public override TElWebDAVLock FindFirst(ref object Handle, string URL)
		{
			TElWebDAVLock Result;
			int i;
			TElWebDAVFindMemoryLockHandle H;
			Result = null;
			for (i = 0; i < FList.Count; i++)
			{
				if ((FList[i] as TElWebDAVLock).LocksURL(URL))
				{
					H = new TElWebDAVFindMemoryLockHandle();
					H.URL = URL;
					H.LastIndex = i + 1;
					Handle = H;
					Result = FList[i] as TElWebDAVLock;
					break;
				}
			}
			return Result;
		}
		public override TElWebDAVLock FindNext(object Handle)
		{
			TElWebDAVLock Result;
			int i;
			TElWebDAVFindMemoryLockHandle H;
			Result = null;
			for (i = (Handle as TElWebDAVFindMemoryLockHandle).LastIndex; i < FList.Count; i++)
			{
				if ((FList[i] as TElWebDAVLock).LocksURL((Handle as TElWebDAVFindMemoryLockHandle).URL))
				{
					H = Handle as TElWebDAVFindMemoryLockHandle;
					H.LastIndex = i + 1;
					Result = FList[i] as TElWebDAVLock;
					break;
				}
			}
			return Result;
		}
		public override void FindClose(object Handle)
		{
			TElWebDAVFindMemoryLockHandle H;
			if (Handle == null)
			return;
			H = Handle as TElWebDAVFindMemoryLockHandle;
			object TempObj = H;
			FreeAndNil(ref TempObj);
			H = TempObj as TElWebDAVFindMemoryLockHandle;
		}
		public override void LoadFromStream(Stream Stream, bool Clear = false)
		{
			TElXMLDOMDocument Doc;
			DateTime Timestamp;
			TElXMLDOMNode Node;
			TElXMLDOMNode LockNode;

			if (Clear)
				Cleanup();

			Doc = new TElXMLDOMDocument();
			Enter(false);
			try
			{
				Doc.LoadFromStream(Stream);
				if ((Doc.DocumentElement.LocalName != "WebDAVBlackbox") || (Doc.DocumentElement.NamespaceURI != "http://www.lockstore.example/"))
					throw new EElWebDAVServerError(178178, "Invalid serialized XML structure");

				Node = SBXMLUtils.__Global.FindChildElementByLocalName(Doc.DocumentElement, "Timestamp");
				if (Node == null)
					throw new EElWebDAVServerError(178178, "Invalid serialized XML structure");

				try
				{
					Timestamp = TElHTTPUtils.HTTPTimeToDateTime((Node as TElXMLDOMElement).TextContent);
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						throw;
					throw new EElWebDAVServerError(178178, "Invalid serialized XML structure");
				}

				Node = SBXMLUtils.__Global.FindChildElementByLocalName(Doc.DocumentElement, "Locks");
				if (Node == null)
					throw new EElWebDAVServerError(178178, "Invalid serialized XML structure");

				for (LockNode = Node.FirstChild; LockNode != null; LockNode = LockNode.NextSibling)
				{
					TElWebDAVLock Lock;
					Lock = TElWebDAVLock.LoadFromXML(LockNode as TElXMLDOMElement);
					if (Lock.UnlockTime > Timestamp)
					{
						Add(Lock);
					}
				}
			}
			finally
			{
				object TempObj = Doc;
				FreeAndNil(ref TempObj);
				Doc = TempObj as TElXMLDOMDocument;

				Done();
			}
		}

		public override void SaveToStream(Stream Stream)
		{
			TElXMLDOMDocument Doc;
			TElXMLDOMNode Node;
			TElXMLDOMNode LocksNode;
			int i;


			Doc = new TElXMLDOMDocument();
			Enter(true);
			try
			{
				Node = Doc.CreateElementNS("http://www.lockstore.example/", "WebDAVBlackbox");
				Doc.AppendChild(Node);

				Node = Doc.CreateElement("Timestamp");
				(Node as TElXMLDOMElement).TextContent = TElHTTPUtils.DateTimeToHTTPTime(UTCNow());
				Doc.DocumentElement.AppendChild(Node);

				Node = Doc.CreateElement("Locks");
				LocksNode = Doc.DocumentElement.AppendChild(Node);

				for (i = 0; i < this.Count; i++)
				{
					Node = Doc.CreateElement("Lock");
					(Node as TElXMLDOMElement).InnerXML = this[i].ToXML(true, "", true, false);
					LocksNode.AppendChild(Node);
				}

				Doc.SaveToStream(Stream);
			}
			finally
			{
				object TempObj = Doc;
				FreeAndNil(ref TempObj);
				Doc = TempObj as TElXMLDOMDocument;

				Done();
			}
		}

		public int Cleanup()
		{
			int Result;
			ArrayList UnlockedLocks;
			int i;
			TElWebDAVLock LockObj;

			Result = 0;
			UnlockedLocks = new ArrayList();
			try
			{
				for (i = 0; i < FList.Count; i++)
				{
					LockObj = FList[i] as TElWebDAVLock;
					if (LockObj.Unlocked)
						UnlockedLocks.Add(FList[i]);
				}

				Result = UnlockedLocks.Count;
				for (i = 0; i < UnlockedLocks.Count; i++)
				{
					FList.Remove(UnlockedLocks[i]);
				}
			}
			finally
			{
				object TempObj = UnlockedLocks;
				FreeAndNil(ref TempObj);
				UnlockedLocks = TempObj as ArrayList;
			}

			return Result;
		}

		[System.Runtime.CompilerServices.IndexerName("Locks")]
		public TElWebDAVLock this[int Index]
		{
			get { return GetLockByIndex(Index); }
		}
		
		public int Count
		{
			get { return GetLockCount(); }
		}
	}
}
#endif // FILE_0
