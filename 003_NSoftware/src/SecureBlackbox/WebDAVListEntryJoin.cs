// The WebDAV list entry wrapper and its list name the glue's listing entry ("WebDAVListEntry", SimpleWebDAVEntry,
// sbx200g0) and its typed list ("WebDAVListEntryList", sbx200ja) by these names.
global using WebDAVListEntryCore = global::SecureBlackbox.SimpleWebDAVEntry;
global using InternalWebDAVListEntry = global::SecureBlackbox.SimpleWebDAVEntry;
global using WebDAVListEntryInternalList = global::SecureBlackbox.sbx200ja;

namespace SecureBlackbox
{
	/// <summary>
	/// The listing entry as the WebDAV client fills it (one resource of a PROPFIND answer) and as the WebDAVListEntry wrapper
	/// reads it: the entry's own fields under the client's names (CTime = creation date, MTime = last modified,
	/// Directory = collection, Size = content length, FullURL = href, URL = name), plus what a client listing also
	/// tells (access time, parent URL, the lock scopes the resource supports); and the copy the glue's lists and the
	/// wrapper's Clone make (i/j).
	/// </summary>
	public partial class SimpleWebDAVEntry
	{
		private string aTime = "";
		private string parentURL = "";
		private bool supportsExclusiveLock;
		private bool supportsSharedLock;

		public override sbx200hl i()
		{
			return new SimpleWebDAVEntry();
		}

		public override void j(sbx200hl source)
		{
			SimpleWebDAVEntry other = source as SimpleWebDAVEntry;
			if (other == null)
			{
				sbx200jo.c();
			}
			name = other.name;
			href = other.href;
			displayName = other.displayName;
			contentType = other.contentType;
			eTag = other.eTag;
			hasETag = other.hasETag;
			createdBy = other.createdBy;
			creationDate = other.creationDate;
			lastModified = other.lastModified;
			contentLength = other.contentLength;
			isCollection = other.isCollection;
			isHidden = other.isHidden;
			comment = other.comment;
			aTime = other.aTime;
			parentURL = other.parentURL;
			supportsExclusiveLock = other.supportsExclusiveLock;
			supportsSharedLock = other.supportsSharedLock;
		}

		public sbx200hl CreateCopy() { return ex(); }

		public string GetATime() { return aTime; }
		public void SetATime(string value) { aTime = value; }
		public string GetCTime() { return GetCreationDate(); }
		public void SetCTime(string value) { SetCreationDate(value); }
		public string GetMTime() { return GetLastModified(); }
		public void SetMTime(string value) { SetLastModified(value); }
		public bool GetDirectory() { return GetIsCollection(); }
		public void SetDirectory(bool value) { SetIsCollection(value); }
		public long GetSize() { return GetContentLength(); }
		public void SetSize(long value) { SetContentLength(value); }
		public string GetFullURL() { return GetHref(); }
		public void SetFullURL(string value) { SetHref(value); }
		public string GetURL() { return GetName(); }
		public void SetURL(string value) { SetName(value); }
		public string GetParentURL() { return parentURL; }
		public void SetParentURL(string value) { parentURL = value; }
		public bool GetSupportsExclusiveLock() { return supportsExclusiveLock; }
		public void SetSupportsExclusiveLock(bool value) { supportsExclusiveLock = value; }
		public bool GetSupportsSharedLock() { return supportsSharedLock; }
		public void SetSupportsSharedLock(bool value) { supportsSharedLock = value; }
	}
}
