/*
 * Deletes a list of remote files over SFTP while keeping the number of removal requests in flight
 * bounded. The constructor makes one postponed target per filename. Run sends the first batch
 * through OnRemovalRequest, whose handler supplies each request id. ProcessStatus then retires the
 * matching target and records any failure; when nothing is left in flight, it sends the next
 * batch, or raises OnFinish if no targets remain. Failure messages with their status codes, and
 * the matching filenames, build up in two parallel lists.
 */
using System;
using System.Collections.Generic;
using SBSFTPCommon;
using SBUtils;
using SBStringList;
using SBLists;
using SBConstants;
using SBSSHCommon;
using SBBaseClasses;
using static SBUtils.__Global;

namespace SBSftpCommon
{
	using TSBProgressEvent = SBTypes.TSBProgressEvent;
	using TNotifyEvent = SBTypes.TNotifyEvent;

	public class TElSftpRemovalManager : TSBDisposableBase
	{
		
		/// <summary>
		/// Targets still pending or in flight. A target leaves the list as soon as its status
		/// arrives.
		/// </summary>
		private ArrayList FFiles;
		private TNotifyEvent FOnFinish;
		private TSBProgressEvent FOnProgress;
		private TSBSftpRemovalRequestEvent FOnRemovalRequest;
		/// <summary>
		/// A new batch is sent only after FActiveCount drops back to zero.
		/// </summary>
		private int FActiveCount;
		private int FMaxActiveCount;		
		private int FProcessed;
		private int FTotal;
        /// <summary>
        /// This list and FErrorFilenames run in parallel. Entry k here holds the message, with the
        /// status code as its object, and entry k of FErrorFilenames holds the file it belongs to.
        /// </summary>
        private TElStringList FErrorList;
        private TElStringList FErrorFilenames;
		
		/// <summary>
		/// Requests postponed targets in list order up to FMaxActiveCount, and the handler writes
		/// the request id into Target.FId. An empty list raises OnFinish instead.
		/// </summary>
		private void FlushNextRequestSet()
		{
			if (FFiles.Count == 0)
			{
				if( FOnFinish != null )
					FOnFinish(this);
				return;
			}
			int i = 0;
			while ((i < FFiles.Count) && (FActiveCount < FMaxActiveCount))
			{
				TElSftpRemovalTarget Target = (FFiles[i] as TElSftpRemovalTarget);
				if (Target.FState == TSBSftpTransferBlockState.bsPostponed)
				{
					if (FOnRemovalRequest != null)
						FOnRemovalRequest(this, Target.FName, ref Target.FId);
					Target.FState = TSBSftpTransferBlockState.bsRequested;
					FActiveCount ++;
				}
				i ++;
			}
		}
		/// <summary>
		/// Removes only unrequested targets, so replies to requests already in flight still find
		/// their target.
		/// </summary>
		private void CancelAllRequests()
		{
			int i = 0;
			while (i < FFiles.Count)
			{
				if ((FFiles[i] as TElSftpRemovalTarget).FState == TSBSftpTransferBlockState.bsPostponed)
				{
					(FFiles[i] as TElSftpRemovalTarget).Free();
					FFiles.RemoveAt(i);
				}
				else
					i ++;
			}
		}
		private bool DoProgress(long Total, long Current)
		{
			if (FOnProgress != null)
			{
				bool Cancelled = false;
				FOnProgress(this, Total, Current, ref Cancelled);
				return !Cancelled;
			}
			else
				return true;
		}
		/// <summary>
		/// Each filename gets its own target with the unset id UInt32.MaxValue, so duplicate names
		/// become separate requests. FTotal is the filename count and serves as the progress total.
		/// </summary>
		public TElSftpRemovalManager(TElStringList Filenames, int MaxActiveCount) : base()
		{
			FFiles = new ArrayList();
			TElSftpRemovalTarget Target;
			for (int i = 0; i <= Filenames.Count - 1; i++)
			{
				Target = new TElSftpRemovalTarget();
				Target.FId = UInt32.MaxValue;
				Target.FName = Filenames[i];
				Target.FState = TSBSftpTransferBlockState.bsPostponed;
				FFiles.Add(Target);
			}
			FProcessed = 0;
			FMaxActiveCount = MaxActiveCount;
			FTotal = Filenames.Count;
			FErrorList = new TElStringList();
			FErrorFilenames = new TElStringList();
        }
        public override void Destroy()
        {
          object Obj = FFiles;
          FreeAndNil(ref Obj);
          FFiles = (ArrayList)Obj;
          Obj = FErrorList;
          FreeAndNil(ref Obj);
          FErrorList = (TElStringList)Obj;
          Obj = FErrorFilenames;
          FreeAndNil(ref Obj);
          FErrorFilenames = (TElStringList)Obj;
          base.Destroy();
        }
        public void Run()
        {
			this.FlushNextRequestSet();
		}
		/// <summary>
		/// Matches the reply by id and returns whether a target was found. Progress counts files:
		/// for example, the third reply out of 10 reports 3 of 10. Any status other than OK is
		/// logged with its message and the target's filename, and that filename stays null when no
		/// id matched.
		/// </summary>
		public bool ProcessStatus(uint Id, int StatusCode, string ErrorMsg)
		{
			string Filename = null;
			bool Result = false;
			for (int i = 0; i < FFiles.Count; i++)
			{
				if ((FFiles[i] as TElSftpRemovalTarget).FId == Id)
				{
					TElSftpRemovalTarget Target = (FFiles[i] as TElSftpRemovalTarget);
					Filename = Target.FName;
					FProcessed ++;
					Target.Free();
					FFiles.RemoveAt(i);
					FActiveCount --;
					if (!this.DoProgress(this.FTotal, this.FProcessed)) 
						this.CancelAllRequests();
					Result = true;
					break;
				};
			};
			if (StatusCode != (int)TSBSFTPCode.SSH_FX_OK)
			{
				FErrorList.AddObject(ErrorMsg, StatusCode);
				FErrorFilenames.Add(Filename);
			}

			if (FActiveCount == 0) 
				this.FlushNextRequestSet();

			return Result;
		}
		public bool OperationFinished()
		{
			bool Result = (FFiles.Count == 0);
			return Result;
		}
		/// <summary>
		/// Frees every target, whether in flight or not, so later statuses match nothing. The error
		/// lists are kept.
		/// </summary>
		public void Terminate()
		{
			while (FFiles.Count > 0)
			{
				(FFiles[0] as TElSftpRemovalTarget).Free();
				FFiles.RemoveAt(0);
			};
		}
		public TElStringList ErrorList
		{
			get
			{
				return FErrorList;
			}
		}
		public TElStringList ErrorFilenames
		{
			get
			{
				return FErrorFilenames;
			}
		}

		public event TNotifyEvent OnFinish
		{
            add { FOnFinish = (TNotifyEvent) Delegate.Combine(FOnFinish, value); }
            remove { FOnFinish = (TNotifyEvent)Delegate.Remove(FOnFinish, value); }
		}       

		public event TSBProgressEvent OnProgress
		{
            add { FOnProgress = (TSBProgressEvent)Delegate.Combine(FOnProgress, value); }
            remove { FOnProgress = (TSBProgressEvent)Delegate.Remove(FOnProgress, value); }
        }

		public event TSBSftpRemovalRequestEvent OnRemovalRequest
		{
            add { FOnRemovalRequest = (TSBSftpRemovalRequestEvent)Delegate.Combine(FOnRemovalRequest, value); }
            remove { FOnRemovalRequest = (TSBSftpRemovalRequestEvent)Delegate.Remove(FOnRemovalRequest, value); }
		}
	}
}
