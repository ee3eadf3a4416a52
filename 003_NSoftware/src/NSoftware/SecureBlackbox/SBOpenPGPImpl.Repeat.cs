#region Using

using System;

#endregion

// Moved from SBOpenPGPImpl.cs (text unchanged): glue-side objects and lists declared under the names of the public
// wrappers MailAttachment, OfficeSignedPart, PDFPermissionsList, PGPSignature, SAMLArtifactList, SAMLAssertionIDRequestList,
// SAMLAuthnQueryList and SAMLAuthnRequestList, which the components construct from their own files.
// (OfficeSignedPart and PDFPermissionsList moved on into SBOpenPGPImpl.OfficeSignedPart.Foreign.cs / .PDFPermissionsList.Foreign.cs,
// where they build as the glue's sbx200ig / sbx200ih; PGPSignature into SBOpenPGPImpl.PGPSignature.Foreign.cs, as sbx200ii.)
namespace nsoftware.SecureBlackbox
{
	public class MailAttachment : sbx200hl
	{
		protected internal string contentSubtype;
		protected internal string contentType;
		protected internal System.DateTime creationDate;
		protected internal byte[] data;
		protected internal string description;
		protected internal string filename;
		protected internal string id;
		protected internal bool flag;
		protected internal System.DateTime modificationDate;
		protected internal System.DateTime readDate;
		protected internal long size;
		
		
		protected internal void  Reset()
		{
			contentSubtype = sbx200jo.i();
			contentType = sbx200jo.i();
			creationDate = sbx200jo.g();
			data = sbx200jo.h();
			description = sbx200jo.i();
			filename = sbx200jo.i();
			id = sbx200jo.i();
			flag = false;
			modificationDate = sbx200jo.g();
			readDate = sbx200jo.g();
			// A size of -1 marks an attachment whose size has not been set.
			size = - 1;
		}
		
		
		/// <summary>
		/// The file data array is kept as given, while SetData passes its value through sbx200jo.a
		/// first.
		/// </summary>
		protected internal void  SetFileData(string fileName, byte[] fileData)
		{
			filename = sbx200jo.k(fileName);
			data = fileData;
			// Size follows the new data length and is 0 for null data. Reset uses -1 instead, so
			// -1 means the size was never set.
			size = (data != null) ? data.Length : 0;
		}
		
		public override void  j(sbx200hl source)
		{
			// A null source clears this attachment back to its reset state instead of failing.
			if (source == null)
			{
				Reset();
				return ;
			}
			// A source of another type goes to sbx200jo.c() before the casts below.
			if (!(source is MailAttachment))
			{
				sbx200jo.c();
			}
			contentSubtype = ((MailAttachment) source).contentSubtype;
			contentType = ((MailAttachment) source).contentType;
			creationDate = SBUtils.__Global.DateTimeClone(((MailAttachment) source).creationDate);
			data = sbx200jo.a(((MailAttachment) source).data);
			description = ((MailAttachment) source).description;
			filename = ((MailAttachment) source).filename;
			id = ((MailAttachment) source).id;
			flag = ((MailAttachment) source).flag;
			modificationDate = SBUtils.__Global.DateTimeClone(((MailAttachment) source).modificationDate);
			readDate = SBUtils.__Global.DateTimeClone(((MailAttachment) source).readDate);
			size = ((MailAttachment) source).size;
		}
		
		public override sbx200hl i()
		{
			sbx200hl result = new MailAttachment();
			return result;
		}
		
		public MailAttachment()
		{
			Reset();
		}
		
		/// <summary>
		/// Sets only the flag; every other field keeps its reset value.
		/// </summary>
		public MailAttachment(bool value)
		{
			Reset();
			flag = value;
		}
		
		/// <summary>
		/// The string goes through SetContentType, so "type/subtype" fills both fields.
		/// </summary>
		public MailAttachment(string value)
		{
			Reset();
			SetContentType(value);
		}
		
		/// <summary>
		/// Fields are reset before the base cj() runs.
		/// </summary>
		public override void  cj()
		{
			Reset();
			base.cj();
		}
		
		public bool GetFlag()
		{
			bool result = flag;
			return result;
		}
		
		public string GetContentSubtype()
		{
			string result = contentSubtype;
			return result;
		}
		
		public string GetContentType()
		{
			string result = contentType;
			return result;
		}
		
		public string GetCreationDate()
		{
			string result = sbx200jo.d(creationDate);
			return result;
		}
		
		public byte[] GetData()
		{
			byte[] result = data;
			return result;
		}
		
		public string GetDescription()
		{
			string result = description;
			return result;
		}
		
		public string GetFilename()
		{
			string result = filename;
			return result;
		}
		
		public string GetID()
		{
			string result = id;
			return result;
		}
		
		public string GetModificationDate()
		{
			string result = sbx200jo.d(modificationDate);
			return result;
		}
		
		public string GetReadDate()
		{
			string result = sbx200jo.d(readDate);
			return result;
		}
		
		public long GetSize()
		{
			long result = size;
			return result;
		}
		
		
		public void  SetContentSubtype(string value)
		{
			contentSubtype = value;
		}
		
		public void  SetContentType(string value)
		{
			// A value like "text/plain" splits into type "text" and subtype "plain". Anything that
			// does not split into exactly two parts, such as "a/b/c" or a bare "text", is stored
			// whole as the type and leaves the subtype as it was.
			string[] parts = SBStrUtils.__Global.StringSplit(value, '/');
			if ((parts != null ? parts.Length : 0) == 2)
			{
				contentType = parts[0];
				contentSubtype = parts[1];
			}
			else
			{
				contentType = value;
			}
		}
		
		public void  SetCreationDate(string value)
		{
			creationDate = sbx200jo.w(value);
		}
		
		public void  SetData(byte[] value)
		{
			data = sbx200jo.a(value);
		}
		
		public void  SetDescription(string value)
		{
			description = value;
		}
		
		public void  SetFilename(string value)
		{
			filename = value;
		}
		
		public void  SetID(string value)
		{
			id = value;
		}
		
		public void  SetModificationDate(string value)
		{
			modificationDate = sbx200jo.w(value);
		}
		
		public void  SetReadDate(string value)
		{
			readDate = sbx200jo.w(value);
		}
		
		public void  SetSize(long value)
		{
			size = value;
		}
		
		public string ContentSubtype
		{
			get
			{
				return GetContentSubtype();
			}
			
			set
			{
				SetContentSubtype(value);
			}
			
		}
		public string ContentType
		{
			get
			{
				return GetContentType();
			}
			
			set
			{
				SetContentType(value);
			}
			
		}
		public string CreationDate
		{
			get
			{
				return GetCreationDate();
			}
			
			set
			{
				SetCreationDate(value);
			}
			
		}
		/// <summary>
		/// Returns the stored date as is, while CreationDate returns it formatted as a string by
		/// sbx200jo.d.
		/// </summary>
		public System.DateTime CreationDateTime
		{
			get
			{
				System.DateTime dt = creationDate;
				return dt;
			}
			
		}
		public byte[] Data
		{
			get
			{
				return GetData();
			}
			
			set
			{
				SetData(value);
			}
			
		}
		public string Description
		{
			get
			{
				return GetDescription();
			}
			
			set
			{
				SetDescription(value);
			}
			
		}
		public string Filename
		{
			get
			{
				return GetFilename();
			}
			
			set
			{
				SetFilename(value);
			}
			
		}
		public string ID
		{
			get
			{
				return GetID();
			}
			
			set
			{
				SetID(value);
			}
			
		}
		public string ModificationDate
		{
			get
			{
				return GetModificationDate();
			}
			
			set
			{
				SetModificationDate(value);
			}
			
		}
		public System.DateTime ModificationDateTime
		{
			get
			{
				System.DateTime dt = modificationDate;
				return dt;
			}
			
		}
		public string ReadDate
		{
			get
			{
				return GetReadDate();
			}
			
			set
			{
				SetReadDate(value);
			}
			
		}
		public System.DateTime ReadDateTime
		{
			get
			{
				System.DateTime dt = readDate;
				return dt;
			}
			
		}
		public long Size
		{
			get
			{
				return GetSize();
			}
			
			set
			{
				SetSize(value);
			}
			
		}
	}
	
	
	public class SAMLArtifactList : sbx200jp, System.Collections.IList
	{
		public override sbx200jp a()
		{
			sbx200jp list = new SAMLArtifactList();
			return list;
		}
		
		public override sbx200hl b()
		{
			sbx200hl item = new sbx200fb();
			return item;
		}
		
		/// <summary>
		/// The item is cast to sbx200fb, so the list is expected to hold only items made by b().
		/// </summary>
		public sbx200fb GetItem(int index)
		{
			sbx200fb item = (sbx200fb) j(index);
			return item;
		}

        public SAMLArtifactList()
		{
		}
		
		public override void  cj()
		{
			base.cj();
		}
		
		public override void  c(sbx200jp source)
		{
			if (!(source is SAMLArtifactList))
			{
				sbx200jo.c();
			}
			base.c(source);
		}
		[System.Runtime.CompilerServices.IndexerName("SAMLArtifacts")]
		public sbx200fb this[int index]
		{
			get
			{
				return GetItem(index);
			}
			
		}
	}
	
	public class SAMLAssertionIDRequestList : sbx200jp, System.Collections.IList
	{
		public override sbx200jp a()
		{
			sbx200jp list = new SAMLAssertionIDRequestList();
			return list;
		}
		
		public override sbx200hl b()
		{
			sbx200hl item = new sbx200fc();
			return item;
		}
		
		/// <summary>
		/// The item is cast to sbx200fc, the type b() creates.
		/// </summary>
		public sbx200fc GetItem(int index)
		{
			sbx200fc item = (sbx200fc) j(index);
			return item;
		}

        public SAMLAssertionIDRequestList()
		{
		}
		
		public override void  cj()
		{
			base.cj();
		}
		
		public override void  c(sbx200jp source)
		{
			if (!(source is SAMLAssertionIDRequestList))
			{
				sbx200jo.c();
			}
			base.c(source);
		}
		[System.Runtime.CompilerServices.IndexerName("SAMLAssertionIDRequests")]
		public sbx200fc this[int index]
		{
			get
			{
				return GetItem(index);
			}
			
		}
	}
	
	public class SAMLAuthnQueryList : sbx200jp, System.Collections.IList
	{
		public override sbx200jp a()
		{
			sbx200jp list = new SAMLAuthnQueryList();
			return list;
		}
		
		public override sbx200hl b()
		{
			sbx200hl item = new sbx200fe();
			return item;
		}
		
		/// <summary>
		/// The item is cast to sbx200fe, the type b() creates.
		/// </summary>
		public sbx200fe GetItem(int index)
		{
			sbx200fe item = (sbx200fe) j(index);
			return item;
		}

        public SAMLAuthnQueryList()
		{
		}
		
		public override void  cj()
		{
			base.cj();
		}
		
		public override void  c(sbx200jp source)
		{
			if (!(source is SAMLAuthnQueryList))
			{
				sbx200jo.c();
			}
			base.c(source);
		}
		[System.Runtime.CompilerServices.IndexerName("SAMLAuthnQueries")]
		public sbx200fe this[int index]
		{
			get
			{
				return GetItem(index);
			}
			
		}
	}
	
	public class SAMLAuthnRequestList : sbx200jp, System.Collections.IList
	{
		public override sbx200jp a()
		{
			sbx200jp list = new SAMLAuthnRequestList();
			return list;
		}
		
		public override sbx200hl b()
		{
			sbx200hl item = new sbx200ff();
			return item;
		}
		
		/// <summary>
		/// The item is cast to sbx200ff, the type b() creates.
		/// </summary>
		public sbx200ff GetItem(int index)
		{
			sbx200ff item = (sbx200ff) j(index);
			return item;
		}

        public SAMLAuthnRequestList()
		{
		}
		
		public override void  cj()
		{
			base.cj();
		}
		
		public override void  c(sbx200jp source)
		{
			if (!(source is SAMLAuthnRequestList))
			{
				sbx200jo.c();
			}
			base.c(source);
		}
		[System.Runtime.CompilerServices.IndexerName("SAMLAuthnRequests")]
		public sbx200ff this[int index]
		{
			get
			{
				return GetItem(index);
			}
			
		}
	}
}
