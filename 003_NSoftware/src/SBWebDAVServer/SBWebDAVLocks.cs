/*
 * Parses a WebDAV If header into resources, each holding the lock-token and entity-tag conditions
 * of one parenthesised list, and declares a lock list base whose members are empty defaults.
 * Process reads the header once, using ExtractToken (built on FindChar) to cut out each bracketed
 * token and adding a TElWebDAVIfResource per list. Callers read the results through Count and the
 * Resources indexer. The header owns its resources and frees them in Destroy.
 */
using SBWebDAVServer;
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Runtime;
using System.Threading;


namespace SBWebDAVServer
{
	/// <summary>
	/// Class: TElWebDAVIfHeader
	/// </summary>	
	public class TElWebDAVIfHeader : SBBaseClasses.TSBDisposableBase
	{
		protected internal string FURL;
		/// <summary>
		/// Holds the parsed resources in header order and owns them; Process refuses to add more
		/// than 256.
		/// </summary>
		protected internal SBLists.ArrayList FList;
		protected internal void Add(TElWebDAVIfResource Resource)
		{
			FList.Add(Resource);
		}

		protected internal TElWebDAVIfResource GetResourceByIndex(int Idx)
		{
			TElWebDAVIfResource resource = FList[Idx] as TElWebDAVIfResource;

			return resource;
		}

		protected internal int GetResourceCount()
		{
			int count = FList.Count;

			return count;
		}

		/// <summary>
		/// Only the path of URL is kept, because tagged resources are also reduced to their path
		/// before they are stored.
		/// </summary>
		public TElWebDAVIfHeader(string URL) : base()
		{
			FURL = SBWebDAVCommon.__Global.URLExtractPath(URL);
			FList = new SBLists.ArrayList();
		}

		/// <summary>
		/// Each resource is freed before the list that holds them, and the base object goes last.
		/// </summary>
		public override void Destroy()
		{
			TElWebDAVIfResource resource;
			int idx;
			object temp;

			for (idx = 0; idx < FList.Count; idx++)
			{
				resource = FList[idx] as TElWebDAVIfResource;
				temp = resource;
				SBUtils.__Global.FreeAndNil(ref temp);
				resource = (TElWebDAVIfResource)temp;
			}
			temp = FList;
			SBUtils.__Global.FreeAndNil(ref temp);
			FList = (SBLists.ArrayList)temp;
			
			base.Destroy();
		}

		public bool Process(string S)
		{
			TElWebDAVIfResource Resource;
			TSBWebDAVIfListType ListType = TSBWebDAVIfListType.ltUnknown;
			string Buff, ETag;
			string WebDAVResource = "";
			int i;
			char ch;
			int j;

			Resource = null;
			// A null header counts as empty, so the loop is skipped and true is returned.
			for (i = 0; i <= ((S != null) ? S.Length : 0) - 1; i++)
			{
				ch = S[i];
				switch (ch)
				{
					case '<' :
						
						// The tag stays in WebDAVResource until the next tag, so several lists
						// after one tag all apply to it.
						WebDAVResource = ExtractToken(S, ref i, '>');
						// An empty tag is rejected only while no tag has been read yet; after that
						// it clears WebDAVResource and the next lists fall back to FURL.
						if ((ListType == TSBWebDAVIfListType.ltUnknown) && (WebDAVResource == ""))
							return false;
						
						ListType = TSBWebDAVIfListType.ltTagged;
						break;
					case '(' :
						if (ListType == TSBWebDAVIfListType.ltTagged)
							ListType = TSBWebDAVIfListType.ltNoTagged;
						
						Buff = ExtractToken(S, ref i, ')');
						
						if (Buff == "")
							return false;
						
						if (FList.Count < 256)
						{
							if (WebDAVResource == "")
								Resource = new TElWebDAVIfResource(FURL);
							else
								Resource = new TElWebDAVIfResource(SBWebDAVCommon.__Global.URLExtractPath(WebDAVResource));
							FList.Add(Resource);
						}
						else
							return false;
						
						// PosFlag is the polarity of the next condition: Not sets it false and
						// each added condition resets it to true.
						bool PosFlag = true;
						
						for (j = 0; j <= Buff.Length - 1; j++)
						{
							ch = Buff[j];
							switch (ch)
							{
								case '<' :
									
									ETag = ExtractToken(Buff, ref j, '>');
									
									if (ETag == "")
										return false;
									
									Resource.Add(new TElWebDAVIfState(TSBWebDAVIfStateType.stLockToken, PosFlag, ETag));
									PosFlag = true;
									break;
								case '[' :
									ETag = ExtractToken(Buff, ref j, ']');
									
									if (ETag == "")
										return false;
									
									Resource.Add(new TElWebDAVIfState(TSBWebDAVIfStateType.stEtag, PosFlag, ETag));
									PosFlag = true;
									break;
								case 'N' :
									
									// Not needs both remaining letters inside Buff, and a second
									// Not in a row is rejected because PosFlag is already false.
									if ((j + 2 > Buff.Length - 1) || (Buff[j + 1] != 'o' ) || (Buff[j + 2] != 't') || !PosFlag)
										return false;
									
									PosFlag = false;
									j = j + 2;
									break;
								case ' ' :
								case '\t' :
									break;
								default:
									return false;
							} // switch
						} // for j
						break;
					case ' ' :
					case '\t' :
						break;
					default:
						return false;
				} // switch
			} // for i
			
			Buff = "";
			ETag = "";
			WebDAVResource = "";
			
			return true;
		}
		public string URL
		{
			get
			{
				return FURL;
			}
		}
		[System.Runtime.CompilerServices.IndexerName("Resources")]
		public TElWebDAVIfResource this[int Index]
		{
			get
			{
				TElWebDAVIfHeader self = this;
				return self.GetResourceByIndex(Index);
			}
		}
		public int Count
		{
			get
			{
				TElWebDAVIfHeader self = this;
				return self.GetResourceCount();
			}
		}
		private static int FindChar(string S, int Offset, char Ch)
		{
			int i;
			int Result = -1;
			for (i = Offset; i <= S.Length - 1; i++)
				if (S[i] == Ch)
				{
					Result = i;
					return Result;
				}
			
			return Result;
		}
		/// <summary>
		/// Skips blanks after Offset, returns the text up to the next Ch and moves Offset onto that
		/// Ch, so the caller's loop increment resumes just past it. When Ch is missing, the result
		/// is empty and Offset is unchanged.
		/// </summary>
		private string ExtractToken(string S, ref int Offset, char Ch)
		{
			string Result = "";
			int i, j;
			for (i = (Offset + 1); (i <= S.Length - 1) && (S[i] ==  ' ' || S[i] == '\t'); i++)
			{ }
			
			j = FindChar(S, i, Ch);
			if (j >= 0)
			{
				Result = SBWebDAVCommon.__Global.Substring(S, i, j - 1);
				Offset = j;
			}
			
			return Result;
		}
	} // class TElWebDAVIfHeader
	
	/// <summary>
	/// Class: TElWebDAVCustomLockList
	/// </summary>	
	public class TElWebDAVCustomLockList : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// The defaults describe an empty list: no lock at any index and a count of zero, which the
		/// Locks indexer and Count pass through.
		/// </summary>
		protected internal virtual SBWebDAVCommon.TElWebDAVLock GetLockByIndex(int Idx)
		{
			SBWebDAVCommon.TElWebDAVLock result = null;

			return result;
		}

		protected internal virtual int GetLockCount()
		{
			int result = 0;

			return result;
		}

		public TElWebDAVCustomLockList() : base()
		{
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		public virtual void Enter(bool ReadOnly)
		{
		}

		public virtual void Done()
		{
		}

		public virtual void Add(SBWebDAVCommon.TElWebDAVLock Lock)
		{
		}

		public virtual void Remove(SBWebDAVCommon.TElWebDAVLock Lock)
		{
		}

		public virtual SBWebDAVCommon.TElWebDAVLock Find(string Token)
		{
			SBWebDAVCommon.TElWebDAVLock result = null;

			return result;
		}

		/// <summary>
		/// Each call returns a new empty list.
		/// </summary>
		public virtual SBLists.ArrayList FindAll(string URL)
		{
			SBLists.ArrayList result;

			result = new SBLists.ArrayList();

			return result;
		}

		/// <summary>
		/// The handle-based search returns null here, so a FindFirst/FindNext loop ends at once.
		/// </summary>
		public virtual SBWebDAVCommon.TElWebDAVLock FindFirst(ref Object Handle, string URL)
		{
			SBWebDAVCommon.TElWebDAVLock result = null;

			return result;
		}

		public virtual SBWebDAVCommon.TElWebDAVLock FindNext(Object Handle)
		{
			SBWebDAVCommon.TElWebDAVLock result = null;

			return result;
		}

		public virtual void FindClose(Object Handle)
		{

		}

		/// <summary>
		/// This base class has no persistence, and both stream methods throw EElWebDAVServerError.
		/// </summary>
		public virtual void LoadFromStream(Stream Stream, bool Clear = false)
		{
			throw new SBWebDAVCommon.EElWebDAVServerError("Not implemented");
		}

		public virtual void SaveToStream(Stream Stream)
		{
			throw new SBWebDAVCommon.EElWebDAVServerError("Not implemented");
		}

		[System.Runtime.CompilerServices.IndexerName("Locks")]
		public SBWebDAVCommon.TElWebDAVLock this[int Index]
		{
			get
			{
				return GetLockByIndex(Index);
			}
		}

		public int Count
		{
			get
			{
				return GetLockCount();
			}
		}

	}
}
