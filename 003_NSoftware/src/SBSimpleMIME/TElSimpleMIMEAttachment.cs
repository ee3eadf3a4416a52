using System.IO;
using SBMIME;
using SBUtils;
using SBBaseClasses;

#pragma warning disable CS1591
namespace SBSimpleMIME
	{
	/// <summary>
	/// MIME attachment representation.
	/// </summary>
	public class TElSimpleMIMEAttachment : TSBDisposableBase
		{
		protected internal string FContentDisposition;
		protected internal string FContentId;
		protected internal string FContentType;
		protected internal Stream FContentStream;
		protected internal bool FDisposeStream;
		protected internal string FName;

		protected internal void SetContentStream(Stream Value)
			{
			// The old stream is always closed, but it is freed only when DisposeStream is set.
			if (FContentStream != null)
				{
				FContentStream.Close();
				if (FDisposeStream)
					{
					object tmpValue = FContentStream;
					SBUtils.Unit.FreeAndNil(ref tmpValue);
					FContentStream = (System.IO.Stream)tmpValue;
					}
				}
			FContentStream = Value;
			}

		public TElSimpleMIMEAttachment() : base()
			{
			FContentDisposition = "attachment";
			FContentId = SBStrUtils.Unit.EmptyString;
			FContentType = "application/octet-stream";
			FContentStream = null;
			FDisposeStream = true;
			FName = SBStrUtils.Unit.EmptyString;
			}

		public override void Destroy()
			{
			SetContentStream(null);
			SBUtils.Unit.ReleaseString(ref FContentDisposition);
			SBUtils.Unit.ReleaseString(ref FContentId);
			SBUtils.Unit.ReleaseString(ref FContentType);
			SBUtils.Unit.ReleaseString(ref FName);
			base.Destroy();
			}

		public void AttachFile(string FileName)
			{
			// The file stays open until the stream is replaced or this attachment is destroyed.
			ContentStream = new FileStream(FileName, FileMode.Open, FileAccess.Read);
			FDisposeStream = true;
			Name = System.IO.Path.GetFileName(FileName);
			}

		/// <summary>
		/// A disposition type of the attachment. Usually "attachment" or "inline".
		/// </summary>
		public string ContentDisposition
			{
			get
				{
				return FContentDisposition;
				}
			set
				{
				FContentDisposition = value;
				}
			}

		/// <summary>
		/// A Content-Id for a multipart MIME attachment.
		/// </summary>
		public string ContentId
			{
			get
				{
				return FContentId;
				}
			set
				{
				FContentId = value;
				}
			}

		/// <summary>
		/// A stream that holds the content of the attachment.
		/// </summary>
		public Stream ContentStream
			{
			get
				{
				return FContentStream;
				}
			set
				{
				SetContentStream(value);
				}
			}

		/// <summary>
		/// A MIME type of the attachment.
		/// </summary>
		public string ContentType
			{
			get
				{
				return FContentType;
				}
			set
				{
				FContentType = value;
				}
			}

		/// <summary>
		/// A filename for the attachment.
		/// </summary>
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

		/// <summary>
		/// Specified if ElSimpleMIME should free the content stream when it is destroyed.
		/// </summary>
		public bool DisposeStream { get => FDisposeStream; set => FDisposeStream = value; }
		}
	}
#pragma warning restore CS1591
