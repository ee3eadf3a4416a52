using System;
using System.Collections.Generic;

using System.Security.Cryptography.X509Certificates;

using SBBaseClasses;
using SBSystem;
using SBUtils;
using SBJSON;

namespace SBBoxDataStorage
{
	/// <summary>
	/// A comment on a file, which may be a reply to another comment.
	/// </summary>
	public class TElBoxComment: TSBDisposableBase
	{
		protected internal DateTime FCreatedAt;
		
		protected internal TElBoxUserInfo FCreatedBy;
		
		protected internal string FID;
		
		protected internal bool FIsReply;
		
		protected internal string FMessage;
		
		protected internal DateTime FModifiedAt;
		
		protected internal TElBoxFile FOwner;
		
		protected internal string FTaggedMessage;
		
		protected internal void Assign(TElBoxComment Source)
		{
			// A null source clears this comment rather than failing.
			if (Source == null)
			{
				Clear();
			}
			else
			{
					FCreatedAt = SBUtils.__Global.DateTimeClone(Source.FCreatedAt);
					// The author is cloned, not shared, so each comment frees its own copy.
					FCreatedBy = Source.FCreatedBy != null ? Source.FCreatedBy.Clone() : null;
					FID = Source.FID;
					FIsReply = Source.FIsReply;
					FMessage = Source.FMessage;
					FModifiedAt = SBUtils.__Global.DateTimeClone(Source.FModifiedAt);
					FTaggedMessage = Source.FTaggedMessage;
			}
		}
		
		protected internal void Clear()
		{
			SBUtils.__Global.ReleaseString(ref FID);
			FID = SBStrUtils.__Global.EmptyString;
			
			SBUtils.__Global.ReleaseString(ref FMessage);
			FMessage = SBStrUtils.__Global.EmptyString;
			
			SBUtils.__Global.ReleaseString(ref FTaggedMessage);
			FTaggedMessage = SBStrUtils.__Global.EmptyString;
			
			Object Temp = FCreatedBy;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FCreatedBy = (TElBoxUserInfo)Temp;
			
			FCreatedAt = SBUtils.__Global.EmptyDateTime();
			FModifiedAt = SBUtils.__Global.EmptyDateTime();
			FIsReply = false;
		}
		
		protected internal TElBoxDataStorage GetStorage()
		{
			if (FOwner == null)
			{
				throw new EElBoxDataStorageError(129043, "Box data storage not found");
			}

			TElBoxDataStorage R = FOwner.GetStorage();
			return R;
		}

		protected internal void Load(TElJsonObject Data, bool Update)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff)
			{
				if (Data != null)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxComment", "Load", "Data: " + Data.Text);
				}
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxComment", "Load", "Update: " + SBUtils.__Global.SBBoolToStr(Update));
			}
			

			if (!Update)
			{
				Clear();
			}

			// Comments of any other type are rejected with an error naming the received type.
			string PropType = Data.GetStringValue("type");
			if (!SBStrUtils.__Global.StringEquals(PropType, "comment"))
			{
				throw new EElBoxDataStorageError(129067, "Unexpected object type: \"{0}\"; expected: \"{1}\"", PropType, "comment");
			}
			
			FID = Data.GetStringValue("id");
			FIsReply = Data.GetBooleanValue("is_reply_comment", false);
			FMessage = Data.GetStringValue("message", SBStrUtils.__Global.EmptyString);
			FTaggedMessage = Data.GetStringValue("tagged_message", SBStrUtils.__Global.EmptyString);
			FCreatedAt = __Global.ParseBoxDateTime(Data.GetStringValue("created_at", SBStrUtils.__Global.EmptyString), FCreatedAt);
			FModifiedAt = __Global.ParseBoxDateTime(Data.GetStringValue("modified_at", SBStrUtils.__Global.EmptyString), FModifiedAt);
			
			TElJsonObject Src = Data.GetObjectIfExists("created_by");
			if (Src != null)
			{
				if (FCreatedBy == null)
				{
					FCreatedBy = new TElBoxUserInfo();
				}
				FCreatedBy.Load(Src, Update);
			}
		}
		
		protected internal void SetMessage(string Value)
		{
			// An unchanged message makes no server call.
			if (!SBStrUtils.__Global.StringEquals(FMessage, Value))
			{
				// The field list asks the server to return every property this class loads.
				GetStorage().CommentUpdate(FID, SBStrUtils.__Global.EmptyString, "type,id,is_reply_comment,message,created_by,created_at,modified_at,tagged_message", Value, this);
			}
		}
		
		public TElBoxComment(TElBoxFile AOwner) : base()
		{
			FOwner = AOwner;
			FCreatedAt = SBUtils.__Global.EmptyDateTime();
			FCreatedBy = null;
			FID = SBStrUtils.__Global.EmptyString;
			FIsReply = false;
			FMessage = SBStrUtils.__Global.EmptyString;
			FModifiedAt = SBUtils.__Global.EmptyDateTime();
			FTaggedMessage = SBStrUtils.__Global.EmptyString;
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FID);
			SBUtils.__Global.ReleaseString(ref FMessage);
			SBUtils.__Global.ReleaseString(ref FTaggedMessage);
			
			Object Temp = FCreatedBy;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FCreatedBy = (TElBoxUserInfo)Temp;
			base.Destroy();
		}

		public TElBoxComment Clone()
		{
			TElBoxComment R = new TElBoxComment(FOwner);
			R.Assign(this);
			return R;
		}
		
		/// <summary>
		/// <para>
		/// Removes the comment.
		/// </para>
		/// </summary>
		public void Delete()
		{
			GetStorage().CommentDelete(FID, SBStrUtils.__Global.EmptyString);
			
			FOwner.FComments.Remove(this);
			FOwner = null;
		}
		
		/// <summary>
		/// <para>
		/// Refreshes the comment information.
		/// </para>
		/// </summary>
		public void Refresh()
		{
			GetStorage().CommentGet(FID, SBStrUtils.__Global.EmptyString, "type,id,is_reply_comment,message,created_by,created_at,modified_at,tagged_message", this);
		}
		
		/// <summary>
		/// <para>
		/// Replies to the comment.
		/// </para>
		/// </summary>
		public TElBoxComment Reply(string Message)
		{
			string Target;
			// A reply to a reply is posted against the original comment, looked up in the owner's
			// list.
			if (!FIsReply)
			{
				Target = FID;
			}
			else
			{
				Target = FOwner.Comments.FindOriginal(this);
			}

			// An empty target means the original could not be found, so no request is sent.
			if (SBStrUtils.__Global.StringIsEmpty(Target))
			{
				throw new EElBoxDataStorageError(129051, "Cannot find original file or comment");
			}

			var Item = GetStorage().CommentAdd(Target, Message, true);
			try
			{
				Object Temp;
				TElBoxComment Result = new TElBoxComment(FOwner);
				try
				{
					// A reply that fails to load or insert is freed before the error is rethrown;
					// the JSON reply is always freed.
					Result.Load(Item, false);
					FOwner.Comments.InsertReply(this, Result);
				}
				catch (Exception)
				{
					Temp = Result;
					SBUtils.__Global.FreeAndNil(ref Temp);
					Result = (TElBoxComment)Temp;
					throw;
				}
				return Result;
			}
			finally
			{
				Object Temp = Item;
				SBUtils.__Global.FreeAndNil(ref Temp);
				Item = (TElJsonObject)Temp;
			}
		}
		
		/// <summary>
		/// <para>
		/// Specifies the time when the comment was created.
		/// </para>
		/// </summary>
		public DateTime CreatedAt
		{
			get
			{
				return FCreatedAt;
			}
		}
		
		/// <summary>
		/// <para>
		/// Specifies the user who created the comment.
		/// </para>
		/// </summary>
		public TElBoxUserInfo CreatedBy
		{
			get
			{
				return FCreatedBy;
			}
		}
		
		/// <summary>
		/// <para>
		/// Specifies the comment's ID.
		/// </para>
		/// </summary>
		public string ID
		{
			get
			{
				return FID;
			}
		}
		
		/// <summary>
		/// <para>
		/// Indicates whether the comment is a reply to another comment.
		/// </para>
		/// </summary>
		public bool IsReply
		{
			get
			{
				return FIsReply;
			}
		}
		
		/// <summary>
		/// <para>
		/// Specifies the contents of the comment.
		/// </para>
		/// </summary>
		public string Message
		{
			get
			{
				return FMessage;
			}
			set
			{
				SetMessage(value);
			}
		}
		
		/// <summary>
		/// <para>
		/// Specifies the time when the comment was updated most recently.
		/// </para>
		/// </summary>
		public DateTime ModifiedAt
		{
			get
			{
				return FModifiedAt;
			}
		}
		
		/// <summary>
		/// <para>
		/// Contains the comment text with single-letter tokens for user mentions.
		/// </para>
		/// 
		/// <para>
		/// This message may contain special tokens for user mentions. For example:
		/// </para>
		/// 
		/// <para>
		/// &lt;@U%3ltoken%3E&gt; - mentions a user in the shared folder.
		/// </para>
		/// 
		/// <para>
		/// &lt;@F%3ltoken%3E&gt; - mentions a user in the shared file.
		/// </para>
		/// 
		/// <para>
		/// Substitute the %3ltoken%3E with the token (single character) value.
		/// </para>
		/// </summary>
		public string TaggedMessage
		{
			get
			{
				return FTaggedMessage;
			}
		}
	}
}
