using System;
using System.IO;
using SBUtils;
using SBConstants;

namespace SecureBlackbox
{
	/// <summary>
	/// The CRLManager type allows for loading and parsing CRLs, verifying them, and saving CRLs
	/// with modifications, if needed.
	/// </summary>
	[sbx200jc("CRLManager", 266, "")]
	public class CRLManager : sbx200kg
	{
		/// <summary>
		/// Manager state. The CA certificate and the CRL are held as the manager's own instances.
		/// entryInfo is the single object filled by SelectEntry, and selectedEntry is either null
		/// or that same object.
		/// </summary>
		protected sbx200w caCertificate;
		protected CRL crl;
		protected CRLEntryInfo entryInfo;
		protected CRLEntryInfo selectedEntry;
		protected sbx200ab externalCrypto;

		public sbx200w GetCACertificate()
		{
			sbx200w result = caCertificate;
			return result;
		}

		public void SetCACertificate(sbx200w value)
		{
			// Compared by reference. Assigning the instance already held does nothing, so the
			// current object is never released and then copied from.
			if ((object)value != (object)caCertificate)
			{
				if (caCertificate != null)
				{
					try
					{
						object o = caCertificate;
						sbx200jo.a(ref o);
						caCertificate = (sbx200w)o;
					}
					finally
					{
						// The finally block clears the field even if releasing the old certificate
						// throws, so no reference to a half-released object remains.
						caCertificate = null;
					}
				}
				if (value != null)
				{
					// A fresh instance is built and filled from value, so the field never holds
					// the caller's reference. A null value leaves the manager with no CA
					// certificate.
					caCertificate = new sbx200w();
					caCertificate.j((sbx200hl)value);
				}
			}
		}

		public CRL GetCRL()
		{
			CRL result = crl;
			return result;
		}

		public void SetCRL(CRL value)
		{
			// Same rule as SetCACertificate: the same instance is ignored, and null clears the
			// CRL.
			if ((object)value != (object)crl)
			{
				if (crl != null)
				{
					try
					{
						object o = crl;
						sbx200jo.a(ref o);
						crl = (CRL)o;
					}
					finally
					{
						crl = null;
					}
				}
				if (value != null)
				{
					// CRL.j copies the native CRL through Assign and also copies Location into
					// this new instance.
					crl = new CRL();
					crl.j((sbx200hl)value);
				}
			}
		}

		public int GetEntryCount()
		{
			int result;
			// With no CRL loaded this reports zero instead of raising the "No CRL is provided"
			// error that the entry operations raise.
			if (crl != null)
			{
				result = crl.NativeCRL.Count;
			}
			else
			{
				result = 0;
			}
			return result;
		}

		public CRLEntryInfo GetEntryInfo()
		{
			// Null until SelectEntry succeeds, and null again after SelectEntry(-1).
			CRLEntryInfo result = selectedEntry;
			return result;
		}


		public sbx200ab GetExternalCrypto()
		{
			sbx200ab result = externalCrypto;
			return result;
		}

		/// <summary>
		///Constructs a new instance of the CRLManager class.
		///</summary>
		public CRLManager(Object owner, Object data)
			: base(owner, data)
		{
			caCertificate = null;
			crl = null;
			// This one instance is overwritten by every SelectEntry. A caller holding the
			// EntryInfo result sees its fields change on the next selection.
			entryInfo = new CRLEntryInfo();
			selectedEntry = null;
			externalCrypto = new sbx200ab();
			sbx200k8.a().j();
		}

		///Disposes the object.
		public override void cj()
		{
			object o = caCertificate;
			sbx200jo.a(ref o);
			caCertificate = (sbx200w)o;
			o = crl;
			sbx200jo.a(ref o);
			crl = (CRL)o;
			o = entryInfo;
			sbx200jo.a(ref o);
			entryInfo = (CRLEntryInfo)o;
			o = externalCrypto;
			sbx200jo.a(ref o);
			externalCrypto = (sbx200ab)o;
			base.cj();
		}

		public static void RegisterClass()
		{
			RegisterClassInfo((sbx200t.lj)CRLManager.ClassInfo.Instance);
		}

		public static void UnregisterClass()
		{
			UnregisterClassInfo((sbx200t.lj)CRLManager.ClassInfo.Instance);
		}

		/// <summary>
		///Adds a new entry to the CRL.
		///</summary>
		///<param name="serialNumber">A serial number of the revoked certificate.</param>
		///<param name="revocationDate">Revocation date, as YYYYMMDDHHNNSSZ string.</param>
		///<param name="revocationReason">The reason of revocation.</param>
		[sbx200jg("Add")]
		public int Add(byte[] serialNumber, string revocationDate, int revocationReason)
		{
			if (crl == null)
			{
				sbx200jo.b(1048578, "No CRL is provided");
			}
			// The index returned by the native Add is used for every later write and is also the
			// return value.
			int result = crl.NativeCRL.Add(serialNumber);
			crl.NativeCRL[result].RevocationDate = sbx200jo.w(revocationDate);
			// A reason of zero adds no reason-code extension. The entry then reads back with
			// RevocationReason 0 in SelectEntry.
			if (revocationReason != 0)
			{
				crl.NativeCRL[result].Extensions.Included = 1;
				crl.NativeCRL[result].Extensions.ReasonCode.Reason = sbx200kj.m(revocationReason);
			}
			// The event receives the entry after its date and reason have been set.
			a(0, "CRLManager.AfterAdd.CRLEntry", (object)crl.NativeCRL[result]);
			return result;
		}

		/// <summary>
		///Removes an entry from the CRL.
		///</summary>
		///<param name="index">The index of the entry in the current CRL. This value can
		/// be between zero and EntryCount-1. This parameter cannot be negative.</param>
		[sbx200jg("Remove")]
		public void Remove(int index)
		{
			if (crl == null)
			{
				sbx200jo.b(1048578, "No CRL is provided");
			}
			// Both bounds are checked here. In SelectEntry, a negative index is allowed and means
			// "deselect".
			if (index < 0 || index >= crl.NativeCRL.Count)
			{
				sbx200jo.a(index, "");
			}
			crl.NativeCRL.Remove(index);
		}

		/// <summary>
		///Clears the list of entries.
		///</summary>
		[sbx200jg("Clear")]
		public void Clear()
		{
			if (crl == null)
			{
				sbx200jo.b(1048578, "No CRL is provided");
			}
			crl.NativeCRL.Clear();
		}

		/// <summary>
		///Downloads the CRL from the given URL.
		///</summary>
		///<param name="url">The URL of the CRL</param>
		[sbx200jg("Download")]
		public void Download(string url)
		{
			// The old CRL is released before the download starts. If the download fails, the field
			// is set to null and the error is rethrown, so the manager ends with no CRL rather
			// than a released one.
			if (crl != null)
			{
				object o = crl;
				sbx200jo.a(ref o);
				crl = (CRL)o;
			}
			try
			{
				crl = new CRL(url);
				a(0, "CRLManager.AfterDownload.CRL", (object)crl.NativeCRL);
			}
			catch (System.Exception)
			{
				crl = null;
				throw;
			}
		}

		/// <summary>
		///Returns the entry index for the given serial number, or -1 if there is none.
		///</summary>
		///<param name="serialNumber">The serial number of the certificate.</param>
		[sbx200jg("GetCertEntryIndex")]
		public int GetCertEntryIndex(byte[] serialNumber)
		{
			if (crl == null)
			{
				sbx200jo.b(1048578, "No CRL is provided");
			}
			int result = -1;
			int count = crl.NativeCRL.Count;
			// Linear scan where the first match wins. Later entries with the same serial number
			// are never reported, and -1 means no match.
			for (int index = 0; index < count; index++)
			{
				if (SBUtils.__Global.CompareContent(serialNumber, crl.NativeCRL.get_SerialNumbers(index)))
				{
					result = index;
					break;
				}
			}
			return result;
		}

		/// <summary>
		///Selects the current CRL entry. All further read and write operations will apply
		/// to the selected entry only.
		///</summary>
		///<param name="index">The index of the CRL entry being selected. This value can be
		/// between zero and EntryCount-1.</param>
		[sbx200jg("SelectEntry")]
		public void SelectEntry(int index)
		{
			if (crl == null)
			{
				sbx200jo.b(1048578, "No CRL is provided");
			}
			// The upper bound is checked first. A negative index below it clears the selection and
			// returns without touching entryInfo.
			if (index >= crl.NativeCRL.Count)
			{
				sbx200jo.a(index, "");
			}
			if (index < 0)
			{
				selectedEntry = null;
				return;
			}
			entryInfo.SerialNumber = sbx200jt.a(crl.NativeCRL.get_SerialNumbers(index));
			entryInfo.RevocationDate = sbx200jo.d(crl.NativeCRL.get_RevocationDates(index));
			// CRL entries carry no update times, so these are blanked. Every listed entry reports
			// status 2, while a newly constructed CRLEntryInfo starts at 1.
			entryInfo.ThisUpdate = "";
			entryInfo.NextUpdate = "";
			entryInfo.CertStatus = 2;
			// Bit 0 of Included marks the entry's extensions as present. Without it, the reason is
			// reported as 0.
			if ((1 & crl.NativeCRL[index].Extensions.Included) == 1)
			{
				entryInfo.RevocationReason = sbx200kj.n(crl.NativeCRL[index].Extensions.ReasonCode.Reason);
			}
			else
			{
				entryInfo.RevocationReason = 0;
			}
			selectedEntry = entryInfo;
		}

		/// <summary>
		///Loads the CRL from a file.
		///</summary>
		[sbx200jg("LoadFromFile")]
		public void LoadFromFile(string fileName)
		{
			// The old CRL is released and the field nulled in finally. If the new CRL constructor
			// then throws, the manager is left with no CRL.
			if (crl != null)
			{
				try
				{
					object o = crl;
					sbx200jo.a(ref o);
					crl = (CRL)o;
				}
				finally
				{
					crl = null;
				}
			}
			crl = new CRL(fileName);
			a(0, "CRLManager.AfterLoad.CRL", (object)crl.NativeCRL);
		}

		/// <summary>
		///Loads the CRL from a stream.
		///</summary>
		[sbx200jg("LoadFromStream")]
		public void LoadFromStream(System.IO.Stream stream)
		{
			if (crl != null)
			{
				try
				{
					object o = crl;
					sbx200jo.a(ref o);
					crl = (CRL)o;
				}
				finally
				{
					crl = null;
				}
			}
			crl = new CRL(stream);
			a(0, "CRLManager.AfterLoad.CRL", (object)crl.NativeCRL);
		}

		/// <summary>
		///Loads the CRL from a byte array.
		///</summary>
		[sbx200jg("Load")]
		public void Load(byte[] buffer)
		{
			if (crl != null)
			{
				try
				{
					object o = crl;
					sbx200jo.a(ref o);
					crl = (CRL)o;
				}
				finally
				{
					crl = null;
				}
			}
			int size;
			// A null buffer is passed on as size zero, so the CRL constructor decides how an empty
			// input is handled.
			if (buffer != null)
			{
				size = buffer.Length;
			}
			else
			{
				size = 0;
			}
			crl = new CRL(buffer, 0, size);
			a(0, "CRLManager.AfterLoad.CRL", (object)crl.NativeCRL);
		}

		/// <summary>
		///Saves the CRL, signed with the CA certificate, to a file.
		///</summary>
		[sbx200jg("SaveToFile")]
		public void SaveToFile(string fileName)
		{
			if (crl == null)
			{
				sbx200jo.b(1048578, "No CRL is provided");
			}
			if (caCertificate == null)
			{
				sbx200jo.b(1048578, "No CA certificate provided");
			}
			// Signing needs the CA private key, so this is checked before any BeforeSave event
			// fires.
			if (!caCertificate.NativeCertificate.PrivateKeyExists)
			{
				sbx200jo.b(1048581, "The CA certificate does not have an associated private key");
			}
			a(0, "CRLManager.BeforeSave.CRL", (object)crl.NativeCRL);
			a(0, "CRLManager.BeforeSave.CACertificate", (object)caCertificate.NativeCertificate);
			System.IO.Stream stream = sbx200jo.n(fileName);
			try
			{
				// A non-zero code from signing is turned into an error carrying that same code.
				int errorCode = crl.NativeCRL.SaveToStream(stream, caCertificate.NativeCertificate);
				if (errorCode != 0)
				{
					sbx200jo.b(errorCode, "CRL generation failed");
				}
			}
			finally
			{
				// The file stream is released in finally, whether signing succeeds or fails.
				object o = stream;
				sbx200jo.a(ref o);
				stream = (System.IO.Stream)o;
			}
		}

		/// <summary>
		///Saves the CRL, signed with the CA certificate, to a stream.
		///</summary>
		[sbx200jg("SaveToStream")]
		public void SaveToStream(System.IO.Stream stream)
		{
			if (crl == null)
			{
				sbx200jo.b(1048578, "No CRL is provided");
			}
			if (caCertificate == null)
			{
				sbx200jo.b(1048578, "No CA certificate provided");
			}
			if (!caCertificate.NativeCertificate.PrivateKeyExists)
			{
				sbx200jo.b(1048581, "The CA certificate does not have an associated private key");
			}
			a(0, "CRLManager.BeforeSave.CRL", (object)crl.NativeCRL);
			a(0, "CRLManager.BeforeSave.CACertificate", (object)caCertificate.NativeCertificate);
			// Exceptions from signing, including the one raised for a non-zero code, are passed to
			// sbx200ki.a. The stream itself belongs to the caller and is not released here.
			try
			{
				int errorCode = crl.NativeCRL.SaveToStream(stream, caCertificate.NativeCertificate);
				if (errorCode != 0)
				{
					sbx200jo.b(errorCode, "CRL generation failed");
				}
			}
			catch (System.Exception ex)
			{
				sbx200ki.a(ex);
			}
		}

		/// <summary>
		///Saves the CRL, signed with the CA certificate, to a byte array.
		///</summary>
		[sbx200jg("Save")]
		public byte[] Save()
		{
			if (crl == null)
			{
				sbx200jo.b(1048578, "No CRL is provided");
			}
			if (caCertificate == null)
			{
				sbx200jo.b(1048578, "No CA certificate provided");
			}
			if (!caCertificate.NativeCertificate.PrivateKeyExists)
			{
				sbx200jo.b(1048581, "The CA certificate does not have an associated private key");
			}
			a(0, "CRLManager.BeforeSave.CRL", (object)crl.NativeCRL);
			a(0, "CRLManager.BeforeSave.CACertificate", (object)caCertificate.NativeCertificate);
			byte[] buffer;
			int errorCode;
			// Stays null if the catch path returns instead of throwing.
			byte[] result = default(byte[]);
			try
			{
				errorCode = crl.NativeCRL.SaveToBuffer(out buffer, (SBX509.TElX509Certificate)caCertificate.NativeCertificate);
				if (errorCode != 0)
				{
					sbx200jo.b(errorCode, "CRL generation failed");
				}
				result = buffer;
			}
			catch (System.Exception ex)
			{
				sbx200ki.a(ex);
			}
			return result;
		}

		/// <summary>
		///This method is used to validate CRL using the CA certificate. It verifies whether
		/// the provided certificate has indeed issued the CRL.
		///</summary>
		[sbx200jg("Validate")]
		public int Validate()
		{
			if (crl == null)
			{
				sbx200jo.b(1048578, "No CRL is provided");
			}
			if (caCertificate == null)
			{
				sbx200jo.b(1048578, "No CA certificate provided");
			}
			a(0, "CRLManager.BeforeValidate.CRL", (object)crl.NativeCRL);
			a(0, "CRLManager.BeforeValidate.CACertificate", (object)caCertificate.NativeCertificate);
			int validity = crl.NativeCRL.Validate(caCertificate.NativeCertificate);
			int result;
			// The native result is mapped as follows: 0 gives 0, 8707 gives 3, 8708 gives 2, and
			// any other value gives 4.
			switch (validity)
			{
				case 0:
					result = 0;
					break;
				case 8707:
					result = 3;
					break;
				case 8708:
					result = 2;
					break;
				default:
					result = 4;
					break;
			}
			return result;
		}

		/// <summary>
		/// The CRL being managed.
		///</summary>
		public CRL CRL
		{
			get
			{
				return GetCRL();
			}
			set
			{
				SetCRL(value);
			}
		}

		/// <summary>
		///The CA Certificate used for CRL signing.
		///</summary>
		public sbx200w CACertificate
		{
			get
			{
				return GetCACertificate();
			}
			set
			{
				SetCACertificate(value);
			}
		}

		/// <summary>
		///This property contains the number of CRL entries.
		///</summary>
		public int EntryCount
		{
			get
			{
				return GetEntryCount();
			}
		}

		/// <summary>
		///The information about the selected entry of the CRL.
		///</summary>
		public CRLEntryInfo EntryInfo
		{

			get
			{
				return GetEntryInfo();
			}
		}

		/// <summary>
		///This property is used to provide an external crypto object to the component.
		///</summary>
		public sbx200ab ExternalCrypto
		{

			get
			{
				return GetExternalCrypto();
			}
		}


		public override sbx200t.lj cd()
		{
			return CRLManager.ClassInfo.Instance;
		}

		public static void RegisterClassInfo(sbx200t.lj classInfo)
		{
			sbx200t.b(classInfo);
		}

		public static void UnregisterClassInfo(sbx200t.lj classInfo)
		{
			sbx200t.a(classInfo);
		}

		/// <summary>
		/// Registration metadata. The single static Instance is what RegisterClass and cd hand out,
		/// and cf builds a new CRLManager for the given owner and data.
		/// </summary>
		public class ClassInfo : sbx200kg.li
		{
			public static readonly CRLManager.ClassInfo Instance;

			protected ClassInfo()
			{
			}

			static ClassInfo()
			{
				Instance = new CRLManager.ClassInfo();
			}

			public override System.Type ce()
			{
				return typeof(CRLManager);
			}

			public override object cf(object owner, object data)
			{
				return new CRLManager(owner, data);
			}

			public override void cg()
			{
				CRLManager.RegisterClassInfo((sbx200t.lj)this);
			}

			public override void ch()
			{
				CRLManager.UnregisterClassInfo((sbx200t.lj)this);
			}
		}

	}




}
