using System;
using System.IO;
using SBCustomCertStorage;
using SBX509;

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// The core of the Certificatestorage component: a certificate storage opened or created at a location
	/// ("memory", "file" with the format of the file, "java" for a JKS keystore) over the library's memory storage
	/// (TElMemoryCertStorage), its certificates as glue certificate objects (sbx200w in the list sbx200u), a
	/// selection by search criteria or by chain, and a pinned certificate. Passwords are asked of the component
	/// (FirePasswordNeeded). Errors are raised as the core exception (sbx200n), which the component turns into its
	/// own. System, PKCS#11, KMIP, Apple and Key Vault locations are not supported here.
	/// </summary>
	public class CertificatestorageCore : sbx200t
	{
		const int ErrorInvalidParameter = 1048577;
		const int ErrorNoPinnedCert = 1048578;
		const int ErrorInvalidState = 1048579;
		const int ErrorCancelled = 1048582;
		const int ErrorInvalidPassword = 28311558;
		const int ErrorUnsupportedLocation = 28311561;
		const int ErrorUnsupportedFormat = 28311562;
		const int ErrorOneCertificateOnly = 28311571;

		// the certificate file formats (TElX509Certificate.DetectCertFileFormat)
		const int CertFormatDer = 1;
		const int CertFormatPem = 2;
		const int CertFormatPfx = 3;
		const int CertFormatPkcs7 = 4;

		// the component's key usage flags that are key usage bits of the certificate (ckuDigitalSignature .. ckuDecipherOnly)
		const int KeyUsageBits = 0x1FF;

		readonly ICertificatestorageEventSink owner;
		TElCustomCertStorage storage;
		int fileFormat;
		string storageLocation = "";
		string storageID = "";
		sbx200w pinnedCert;
		readonly sbx200u certificates = new sbx200u();
		readonly sbx200u selectedCertificates = new sbx200u();

		public CertificatestorageCore(ICertificatestorageEventSink owner, object syncObj) : base(owner, syncObj)
		{
			this.owner = owner;
		}

		public bool GetOpened()
		{
			return storage != null;
		}

		public sbx200u GetCertificates()
		{
			return certificates;
		}

		public sbx200u GetSelectedCertificates()
		{
			return selectedCertificates;
		}

		public string GetStorageID()
		{
			return storageID;
		}

		public string GetStorageLocation()
		{
			return storageLocation;
		}

		public sbx200w GetPinnedCert()
		{
			return pinnedCert;
		}

		/// <summary>Pins a copy of the certificate (null unpins); the caller keeps its own object.</summary>
		public void SetPinnedCert(sbx200w value)
		{
			if (ReferenceEquals(value, pinnedCert))
				return;
			if (pinnedCert != null)
			{
				pinnedCert.Dispose();
				pinnedCert = null;
			}
			if (value != null)
				pinnedCert = (sbx200w)value.ex();
		}

		/// <summary>Creates a new, empty storage at the location ("memory" or "", "file", "java"); StorageID names its file.</summary>
		public void CreateNew(string storageLocation, string storageID)
		{
			if (GetOpened())
				throw new sbx200n(ErrorInvalidState, "The storage is already open");
			storageLocation = storageLocation ?? "";
			if (IsLocation(storageLocation, "memory") || storageLocation.Length == 0 || IsLocation(storageLocation, "java"))
			{
				storage = new TElMemoryCertStorage(null);
			}
			else if (IsLocation(storageLocation, "file"))
			{
				storage = new TElMemoryCertStorage(null);
				// a new file storage is written as PKCS#12 when it is closed with saving
				fileFormat = CertFormatPfx;
			}
			else
				throw new sbx200n(ErrorUnsupportedLocation, "Unsupported storage location");
			this.storageLocation = storageLocation;
			this.storageID = storageID ?? "";
			UpdateCertificates();
		}

		/// <summary>
		/// Opens a storage given as "location://id": "memory://" (or an empty ID), "file://path" (or a plain path),
		/// "java://path". A file's format (DER, PEM, PKCS#12, PKCS#7) is taken from its content and kept for saving.
		/// </summary>
		public void Open(string storageID)
		{
			if (GetOpened())
				throw new sbx200n(ErrorInvalidState, "The storage is already open");
			selectedCertificates.Clear();
			string location, id;
			if (string.IsNullOrEmpty(storageID))
			{
				location = "memory";
				id = "";
			}
			else
			{
				int sep = storageID.IndexOf("://", StringComparison.Ordinal);
				if (sep >= 0)
				{
					location = storageID.Substring(0, sep);
					id = storageID.Substring(sep + 3);
				}
				else
				{
					location = "file";
					id = storageID;
				}
			}

			if (IsLocation(location, "memory") || location.Length == 0)
				storage = new TElMemoryCertStorage(null);
			else if (IsLocation(location, "file"))
				OpenFile(id);
			else if (IsLocation(location, "java"))
				OpenJKS(id);
			else
				throw new sbx200n(ErrorUnsupportedLocation, "Unsupported storage location");

			storageLocation = location;
			this.storageID = IsLocation(location, "file") || IsLocation(location, "java") ? id : storageID;
			UpdateCertificates();
		}

		void OpenFile(string fileName)
		{
			TElMemoryCertStorage opened = new TElMemoryCertStorage(null);
			try
			{
				int format = File.Exists(fileName) ? TElX509Certificate.DetectCertFileFormat(fileName) : 0;
				int res = 0;
				switch (format)
				{
					case CertFormatDer:
						using (TElX509Certificate cert = new TElX509Certificate(null))
						{
							if (cert.LoadFromFileAuto(fileName, "") != 0)
								throw new sbx200n(ErrorUnsupportedFormat, "Unsupported certificate storage format");
							opened.Add(cert, false);
						}
						break;
					case CertFormatPem:
					{
						string password = GetPassword("Read password for PEM file");
						using (Stream s = File.OpenRead(fileName))
							res = opened.LoadFromStreamPEM(s, password, 0);
						break;
					}
					case CertFormatPfx:
					{
						string password = GetPassword("Read password for PFX file");
						using (Stream s = File.OpenRead(fileName))
							res = opened.LoadFromStreamPFX(s, password, 0);
						break;
					}
					case CertFormatPkcs7:
						using (Stream s = File.OpenRead(fileName))
							res = opened.LoadFromStreamPKCS7(s, 0);
						break;
					default:
						throw new sbx200n(ErrorUnsupportedFormat, "Unsupported certificate storage format");
				}
				if (res != 0)
					throw new sbx200n(res, "Failed to open the certificate storage");
				fileFormat = format;
				storage = opened;
			}
			catch (sbx200n)
			{
				opened.Dispose();
				throw;
			}
			catch (Exception e)
			{
				opened.Dispose();
				throw new sbx200n(e, ErrorCodeOf(e), "Failed to open the certificate storage: " + e.Message);
			}
		}

		void OpenJKS(string fileName)
		{
			TElMemoryCertStorage opened = new TElMemoryCertStorage(null);
			try
			{
				string password = GetPassword("Read password for JKS file");
				bool loaded;
				using (Stream s = File.OpenRead(fileName))
					loaded = opened.LoadFromStreamJKS(s, password, 0, null);
				if (!loaded)
					throw new sbx200n(ErrorUnsupportedFormat, "Failed to open the certificate storage");
				storage = opened;
			}
			catch (sbx200n)
			{
				opened.Dispose();
				throw;
			}
			catch (Exception e)
			{
				opened.Dispose();
				throw new sbx200n(e, ErrorCodeOf(e), "Failed to open the certificate storage: " + e.Message);
			}
		}

		/// <summary>Closes the storage; with save a file or JKS storage is first written to its file, in its format.</summary>
		public void Close(bool save)
		{
			CheckOpened();
			if (save)
			{
				if (IsLocation(storageLocation, "file"))
				{
					switch (fileFormat)
					{
						case CertFormatDer:
							if (storage.Count != 1)
								throw new sbx200n(ErrorOneCertificateOnly, "Storage of this type can only contain one certificate");
							int res = storage[0].SaveToFile(storageID, "", CertFormatDer);
							if (res != 0)
								throw new sbx200n(res, "Failed to save the certificate storage");
							break;
						case CertFormatPem:
						{
							string password = GetPassword("Write password for PEM file");
							using (Stream s = File.Create(storageID))
								if (!storage.SaveToStreamPEM(s, password))
									throw new sbx200n(ErrorUnsupportedFormat, "Failed to save the certificate storage");
							break;
						}
						case CertFormatPfx:
						{
							string password = GetPassword("Write password for PFX file");
							using (Stream s = File.Create(storageID))
							{
								int r = storage.SaveToStreamPFX(s, password);
								if (r != 0)
									throw new sbx200n(r, "Failed to save the certificate storage");
							}
							break;
						}
						case CertFormatPkcs7:
							using (Stream s = File.Create(storageID))
								storage.SaveToStreamPKCS7(s);
							break;
						default:
							throw new sbx200n(ErrorUnsupportedFormat, "Unsupported certificate storage format");
					}
				}
				else if (IsLocation(storageLocation, "java"))
				{
					string password = GetPassword("Write password for JKS file");
					using (Stream s = File.Create(storageID))
						if (!storage.SaveToStreamJKS(s, password))
							throw new sbx200n(ErrorUnsupportedFormat, "Failed to save the certificate storage");
				}
			}
			try
			{
				selectedCertificates.Clear();
				certificates.Clear();
				storage.Dispose();
			}
			finally
			{
				storage = null;
			}
		}

		/// <summary>Reloads the certificate list from the storage.</summary>
		public void Refresh()
		{
			CheckOpened();
			selectedCertificates.Clear();
			UpdateCertificates();
		}

		/// <summary>
		/// Selects the certificates matching the criteria: "*" for all, else clauses "name:value" joined by "|"
		/// (any matches) or "&amp;" (all match). Names: issuer, subject (a DN, or a common name), serialnumber,
		/// subjectkeyid, cakeyid, fingerprint (hex; MD5/SHA-1/SHA-256/SHA-512 by length), email, keyusage (the
		/// component's flags), current (valid now). With privateKeyNeeded only certificates with a private key
		/// count; maxCount limits the matches (0: no limit).
		/// </summary>
		public void Select(string filter, bool privateKeyNeeded, int maxCount)
		{
			CheckOpened();
			selectedCertificates.Clear();
			filter = filter ?? "";
			if (filter == "*")
			{
				for (int i = 0; i < storage.Count; i++)
					if (!privateKeyNeeded || storage[i].PrivateKeyExists)
						if (SelectOne(storage[i], maxCount))
							break;
				return;
			}

			bool allMatch = false;
			string[] clauses;
			if (filter.IndexOf('|') >= 0 && filter.IndexOf('&') >= 0)
				throw new sbx200n(ErrorInvalidParameter, "Either | or & should be used as separator, but not both");
			if (filter.IndexOf('&') >= 0)
			{
				clauses = filter.Split('&', StringSplitOptions.RemoveEmptyEntries);
				allMatch = true;
			}
			else
				clauses = filter.Split('|', StringSplitOptions.RemoveEmptyEntries);
			if (clauses.Length == 0)
				return;

			bool current = false;
			using (TElCertificateLookup lookup = new TElCertificateLookup(null))
			{
				lookup.Criteria = 0;
				foreach (string clause in clauses)
				{
					string[] parts = clause.Split(':');
					if (parts.Length != 2)
						continue;
					string name = parts[0].Trim();
					string value = parts[1].Trim();
					if (IsLocation(name, "ui"))
					{
						if (IsTrue(value))
							throw new sbx200n(ErrorInvalidParameter, "Unsupported filter parameter");
					}
					else if (IsLocation(name, "current"))
						current = IsTrue(value);
					else if (IsLocation(name, "cakeyid"))
					{
						lookup.AuthorityKeyIdentifier = Hex(value);
						lookup.Criteria += 64;
					}
					else if (IsLocation(name, "subjectkeyid"))
					{
						lookup.SubjectKeyIdentifier = Hex(value);
						lookup.Criteria += 128;
					}
					else if (IsLocation(name, "serialnumber"))
					{
						lookup.SerialNumber = Hex(value);
						lookup.Criteria += 1024;
					}
					else if (IsLocation(name, "keyusage"))
					{
						int usage;
						int.TryParse(value, out usage);
						lookup.KeyUsage = usage & KeyUsageBits;
						lookup.Criteria += 256;
					}
					else if (IsLocation(name, "fingerprint"))
					{
						byte[] hash = Hex(value);
						lookup.CertificateHash = hash;
						switch (hash.Length)
						{
							case 16: lookup.CertificateHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_MD5; break;
							case 20: lookup.CertificateHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA1; break;
							case 32: lookup.CertificateHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA256; break;
							case 64: lookup.CertificateHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA512; break;
							default: lookup.CertificateHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_UNKNOWN; break;
						}
						lookup.Criteria += 4096;
					}
					else if (IsLocation(name, "email"))
					{
						lookup.EmailAddresses.Add(value);
						lookup.Criteria += 512;
					}
					else if (IsLocation(name, "subject"))
					{
						AddName(lookup.SubjectRDN, value);
						lookup.Criteria += 2;
					}
					else if (IsLocation(name, "issuer"))
					{
						AddName(lookup.IssuerRDN, value);
						lookup.Criteria += 1;
					}
				}
				// match on the criteria set; with "&" every one of them
				lookup.Options = (short)(allMatch ? 4 + 2 : 4);

				if (lookup.Criteria == 0)
				{
					for (int i = 0; i < storage.Count; i++)
						if (Accept(storage[i], privateKeyNeeded, current) && SelectOne(storage[i], maxCount))
							break;
					return;
				}
				int index = storage.FindFirst(lookup);
				while (index >= 0)
				{
					if (Accept(storage[index], privateKeyNeeded, current) && SelectOne(storage[index], maxCount))
						break;
					index = storage.FindNext(lookup);
				}
			}
		}

		/// <summary>Selects the chain the storage's certificates build for the certificate at the index.</summary>
		public void SelectChain(int index)
		{
			CheckOpened();
			CheckIndex(index);
			selectedCertificates.Clear();
			TElX509CertificateChain chain = storage.BuildChain(storage[index]);
			if (chain == null)
				return;
			try
			{
				for (int i = 0; i < chain.Count; i++)
					SelectOne(chain[i], 0);
			}
			finally
			{
				chain.Dispose();
			}
		}

		/// <summary>Adds the pinned certificate to the storage.</summary>
		public void AddPinned()
		{
			CheckOpened();
			if (pinnedCert == null)
				throw new sbx200n(ErrorNoPinnedCert, "This operation requires a certificate to be pinned");
			selectedCertificates.Clear();
			storage.Add(pinnedCert.NativeCertificate, true);
			UpdateCertificates();
		}

		/// <summary>Adds a certificate (DER, PEM or PKCS#12, a password asked for when needed) from a buffer.</summary>
		public void Add(byte[] data)
		{
			AddLoaded(cert => cert.LoadFromBufferAuto(data, 0, data != null ? data.Length : 0, ""),
				(cert, password) => cert.LoadFromBufferAuto(data, 0, data != null ? data.Length : 0, password));
		}

		public void AddFromFile(string fileName)
		{
			AddLoaded(cert => cert.LoadFromFileAuto(fileName, ""), (cert, password) => cert.LoadFromFileAuto(fileName, password));
		}

		public void AddFromStream(Stream stream)
		{
			long start = stream.CanSeek ? stream.Position : 0;
			AddLoaded(cert => cert.LoadFromStreamAuto(stream, "", 0),
				(cert, password) =>
				{
					if (stream.CanSeek)
						stream.Position = start;
					return cert.LoadFromStreamAuto(stream, password, 0);
				});
		}

		void AddLoaded(Func<TElX509Certificate, int> load, Func<TElX509Certificate, string, int> loadWithPassword)
		{
			CheckOpened();
			selectedCertificates.Clear();
			using (TElX509Certificate cert = new TElX509Certificate(null))
			{
				int res = load(cert);
				// the load results that mean the data is protected by a password
				if (res == SBPEM.__Global.PEM_DECODE_RESULT_INVALID_PASSPHRASE || res == SBPKCS12.__Global.SB_PKCS12_ERROR_INVALID_PASSWORD)
					res = loadWithPassword(cert, GetPassword("Read password for certificate file"));
				if (res != 0)
					throw new sbx200n(ErrorInvalidPassword, "Invalid password");
				storage.Add(cert, true);
			}
			UpdateCertificates();
		}

		/// <summary>Removes the certificate at the index from the storage.</summary>
		public void Remove(int index)
		{
			CheckOpened();
			CheckIndex(index);
			selectedCertificates.Clear();
			storage.Remove(index);
			UpdateCertificates();
		}

		/// <summary>Removes every certificate from the storage.</summary>
		public void Clear()
		{
			CheckOpened();
			selectedCertificates.Clear();
			storage.Clear();
			UpdateCertificates();
		}

		public override void cj()
		{
			try
			{
				if (storage != null)
					storage.Dispose();
				storage = null;
				if (pinnedCert != null)
					pinnedCert.Dispose();
				pinnedCert = null;
				certificates.Dispose();
				selectedCertificates.Dispose();
			}
			finally
			{
				base.cj();
			}
		}

		void CheckOpened()
		{
			if (storage == null)
				throw new sbx200n(ErrorInvalidState, "The storage is not opened");
		}

		void CheckIndex(int index)
		{
			if (index < 0 || index >= storage.Count)
				throw new sbx200n(ErrorInvalidParameter, "Certificate index is out of bounds: " + index.ToString());
		}

		/// <summary>The certificate list mirrors the storage: one glue certificate (a copy) per storage entry, in order.</summary>
		void UpdateCertificates()
		{
			certificates.Clear();
			for (int i = 0; i < storage.Count; i++)
				certificates.d(Wrap(storage[i]));
		}

		/// <summary>Adds a copy of the certificate to the selection; true once maxCount (above 0) is reached.</summary>
		bool SelectOne(TElX509Certificate cert, int maxCount)
		{
			selectedCertificates.d(Wrap(cert));
			return maxCount > 0 && selectedCertificates.Count >= maxCount;
		}

		static sbx200w Wrap(TElX509Certificate cert)
		{
			sbx200w result = new sbx200w();
			result.a(cert);
			return result;
		}

		static bool Accept(TElX509Certificate cert, bool privateKeyNeeded, bool current)
		{
			if (privateKeyNeeded && !cert.PrivateKeyExists)
				return false;
			if (current)
			{
				DateTime now = DateTime.UtcNow;
				if (cert.ValidFrom > now || now > cert.ValidTo)
					return false;
			}
			return true;
		}

		/// <summary>A name clause: a DN as the certificate names it ("/O=Example/CN=Alice") or, without "=", a common name.</summary>
		static void AddName(SBRDN.TElRelativeDistinguishedName rdn, string value)
		{
			if (value.IndexOf('=') < 0)
				rdn.Add((byte[])SBConstants.__Global.SB_CERT_OID_COMMON_NAME, SBStrUtils.__Global.StrToUTF8(value), 0);
			else
				rdn.LoadFromDNString(value, true);
		}

		static byte[] Hex(string value)
		{
			try
			{
				return Convert.FromHexString(value);
			}
			catch (FormatException)
			{
				throw new sbx200n(ErrorInvalidParameter, "Invalid hex value: " + value);
			}
		}

		static bool IsTrue(string value)
		{
			return IsLocation(value, "true") || value == "1";
		}

		static bool IsLocation(string value, string name)
		{
			return string.Equals(value, name, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>Asks the component for a password; a cancel ends the operation with an error.</summary>
		string GetPassword(string neededFor)
		{
			string[] password = { "" };
			bool[] cancel = { false };
			if (owner != null)
				owner.FirePasswordNeeded(neededFor, password, cancel);
			if (cancel[0])
				throw new sbx200n(ErrorCancelled, "Cancelled by the user");
			return password[0] ?? "";
		}

		static int ErrorCodeOf(Exception e)
		{
			return e is SBBaseClasses.ESecureBlackboxError ? ((SBBaseClasses.ESecureBlackboxError)e).ErrorCode : -1;
		}
	}
}
