/*
 * Decrypts a PDF file that is protected with a password or with recipient certificates, and
 * reports what kind of protection it had. TElPDFDecryptor.Decrypt runs the steps in order:
 * OpenDocument, then DoDecrypt in the base class, then CloseDocument. DoDecrypt calls
 * GatherInformation to record the encryption settings and ApplyDecryptionInfo to supply a password
 * or certificates, which it keeps requesting from the owner until they work. LocateCertificate
 * then records the permissions and the matching certificate. All of these methods share
 * FPDFDocument, FLocalCertStorage, the decryption certificate fields and FPermissions.
 */
using System;
using System.IO;
namespace SBDecryptor
{
	#pragma warning disable
	using System.Runtime.CompilerServices;
	using SBConstants;
	using SBCustomCertStorage;
	using SBPDF;
	using SBPDFCore;
	using SBPDFSecurity;
	using SBPKCS7Utils;
	using SBStrUtils;
	using SBUtils;
	using SBX509;
	using Array = System.Array;
	using Convert = System.Convert;
	#pragma warning restore
	
	/// <summary>
	/// Concrete decryptor that opens, decrypts and closes the document, and forwards the base-class
	/// callbacks to the owning TSBPDFDecryptor.
	/// </summary>
	[CodeGenOptions("PDFDecryptor", 2054, "")]
	public class TElPDFDecryptor : TElPDFDocumentDecryptor
	{
		
		/// <summary>
		/// Set only when the owner passed to the constructor is a TSBPDFDecryptor. When it is null,
		/// both callback overrides do nothing.
		/// </summary>
		protected TSBPDFDecryptor FDecryptor;
		
		protected TElSBPDFExternalCrypto FSBPDFExternalCrypto;
		
		/// <summary>
		/// Relays the request to the owner, which can change Password or the certificates and set
		/// Recreate[0] before ApplyDecryptionInfo tries them again.
		/// </summary>
		protected override void DoOnDecryptionInfoNeeded(bool[] Recreate)
		{
			if (FDecryptor != null)
			{
				FDecryptor.FireDecryptionInfoNeeded(Recreate);
			}
		}
		
		/// <summary>
		/// Called once for each recipient info by SendRecipients, so that the owner can see which
		/// certificate each recipient needs.
		/// </summary>
		protected override void DoOnRecipientFound(string RecipientIdentifier, byte[] PublicKeyIdentifier,
			byte[] SubjectKeyIdentifier, bool HasCertificate)
		{
			if (FDecryptor != null)
			{
				FDecryptor.FireRecipientFound(RecipientIdentifier, PublicKeyIdentifier, SubjectKeyIdentifier,
					HasCertificate);
			}
		}
		
		/// <summary>
		/// Builds a fresh TElPDFDocument for FInputFileName. If loading fails, or the file turns
		/// out not to be protected, the document and local certificate storage are disposed of here
		/// before the error is raised, so Decrypt never reaches CloseDocument for them.
		/// </summary>
		protected void OpenDocument()
		{
			TElPDFDecryptor _this = this;
			_this.InitDecryptor();
			FPDFDocument = new TElPDFDocument();
			object n;
			try
			{
				// The document takes ownership of the security handlers it activates.
				FPDFDocument.OwnActivatedSecurityHandlers = true;
				// Wired before Open so that the document can ask for a password or certificate
				// while it is still loading. The request runs GatherInformation and
				// ApplyDecryptionInfo.
				FPDFDocument.OnDecryptionInfoNeeded += new TSBPDFDecryptionInfoNeededEvent(_this.HandleDecryptionInfoNeeded);
				FPDFDocument.OnCreateTemporaryStream += new TSBPDFCreateTemporaryStreamEvent(this.DoOnCreateTemporaryStream);
				// Temporary streams are routed through the same hook for the document and for its
				// underlying file object.
				FPDFDocument.PDFFile.OnCreateTemporaryStream += new TSBPDFCreateTemporaryStreamEvent(this.
					DoOnCreateTemporaryStream);
				// Lets any registered event hook inspect or adjust the document just before and
				// just after it is opened.
				_this.HandleEvent(0, "CPDFDecryptor.BeforeOpenDocument.PDFDocument", FPDFDocument);
				FPDFDocument.Open(FInputFileName);
				_this.HandleEvent(0, "CPDFDecryptor.AfterOpenDocument.PDFDocument", FPDFDocument);
			}
			catch (Exception m)
			{
				// The catch block runs the same sequence as the finally block in CloseDocument,
				// and also calls FreeDecryptor(false), because nothing was produced.
				n = FPDFDocument;
				sbx200jo.a(ref n);
				FPDFDocument = ((TElPDFDocument)n);
				_this.FreeDecryptor(false);
				n = FLocalCertStorage;
				sbx200jo.a(ref n);
				FLocalCertStorage = ((TElCustomCertStorage)n);
				sbx200ki.a(m, "Failed to load the file");
			}

			// A document counts as protected if it is either still encrypted or was already
			// decrypted during Open. If it is neither, it is disposed of and reported as not
			// encrypted.
			if (FPDFDocument.Encrypted ? false : !FPDFDocument.Decrypted)
			{
				n = FPDFDocument;
				sbx200jo.a(ref n);
				FPDFDocument = ((TElPDFDocument)n);
				n = FLocalCertStorage;
				sbx200jo.a(ref n);
				FLocalCertStorage = ((TElCustomCertStorage)n);
				sbx200jo.b(26214403, "The file is not encrypted");
			}
		}
		
		/// <summary>
		/// Success selects how the document is closed and is then passed on to FreeDecryptor. A
		/// failure inside Close turns a successful run into an unsuccessful one before that call.
		/// </summary>
		protected void CloseDocument(bool Success)
		{
			TElPDFDecryptor _this = this;
			try
			{
				FPDFDocument.Close(Success);
			}
			catch (Exception m)
			{
				Success = false;
				sbx200ki.a(m, "Failed to save the file");
			}
			finally
			{
				// Runs even if Close throws, so the document and local certificate storage are
				// always processed and FreeDecryptor is always called once per opened document.
				object n = FPDFDocument;
				sbx200jo.a(ref n);
				FPDFDocument = ((TElPDFDocument)n);
				n = FLocalCertStorage;
				sbx200jo.a(ref n);
				FLocalCertStorage = ((TElCustomCertStorage)n);
				_this.FreeDecryptor(Success);
			}
		}
		
		public string GetOutputFile()
		{
			string m = FOutputFile;
			return m;
		}

		public void SetOutputFile(string value)
		{
			FOutputFile = value;
		}
		
		public Stream GetOutputStream()
		{
			Stream m = FOutputStream;
			return m;
		}

		public void SetOutputStream(Stream value)
		{
			FOutputStream = value;
		}
		
		public byte[] GetOutputBytes()
		{
			byte[] m = this.FOutputBytes;
			return m;
		}
		
		public TElSBPDFExternalCrypto GetExternalCrypto()
		{
			TElSBPDFExternalCrypto m = FSBPDFExternalCrypto;
			return m;
		}
		
		public byte[] GetByteValues()
		{
			byte[] m = sbx200jo.h();
			return m;
		}
		
		public void SetByteValues(byte[] values)
		{
		}
		
		/// <summary>
		/// Keeps the owner as FDecryptor only when it has the TSBPDFDecryptor type. A new external
		/// crypto object is created for every instance.
		/// </summary>
		public TElPDFDecryptor(object AOwner, object AParent) : base(AOwner, AParent)
		{
			if (AOwner is TSBPDFDecryptor)
			{
				FDecryptor = (TSBPDFDecryptor)AOwner;
			}
			FSBPDFExternalCrypto = new TElSBPDFExternalCrypto();
			sbx200me.b();
			sbx200k8.a().j();
		}
		
		/// <summary>
		/// The external crypto object is processed first. Base.Destroy then handles the certificate
		/// fields and permissions of the base class.
		/// </summary>
		public override void Destroy()
		{
			object n = FSBPDFExternalCrypto;
			sbx200jo.a(ref n);
			FSBPDFExternalCrypto = ((TElSBPDFExternalCrypto)n);
			base.Destroy();
		}
		
		/// <summary>
		/// Opening happens outside the try block because OpenDocument cleans up after itself on
		/// failure. The success flag becomes true only after DoDecrypt and the "DocumentLoaded"
		/// notification have both finished, so an exception from either one closes the document
		/// with false.
		/// </summary>
		[CodeGenMethod("Decrypt")]
		public void Decrypt()
		{
			TElPDFDecryptor _this = this;
			bool m = false;
			FOutputBytes = sbx200jo.h();
			_this.OpenDocument();
			try
			{
				_this.DoDecrypt();
				if (FDecryptor != null)
				{
					FDecryptor.FireNotification("DocumentLoaded", "");
				}
				m = true;
			}
			finally
			{
				_this.CloseDocument(m);
			}
		}
		
		public string OutputFile
		{
			set	
			{
				TElPDFDecryptor _this = this;
				_this.SetOutputFile(value);
			}
			get	
			{
				TElPDFDecryptor _this = this;
				return _this.GetOutputFile();
			}
		}
		
		public Stream OutputStream
		{
			set	
			{
				TElPDFDecryptor _this = this;
				_this.SetOutputStream(value);
			}
			get	
			{
				TElPDFDecryptor _this = this;
				return _this.GetOutputStream();
			}
		}

		public byte[] OutputBytes
		{
			get	
			{
				TElPDFDecryptor _this = this;
				return _this.GetOutputBytes();
			}
		}
		
		public TElSBPDFExternalCrypto ExternalCrypto
		{
			get	
			{
				TElPDFDecryptor _this = this;
				return _this.GetExternalCrypto();
			}
		}

		/// <summary>
		/// Returns the singleton type descriptor, which can create TElPDFDecryptor instances.
		/// </summary>
		public override IElPDFDecryptorType getElPDFDecryptorType() {
            return ClassInfo.Instance;
        }

        /// <summary>
        /// Type descriptor whose Instantiate builds a TElPDFDecryptor with the given owner and
        /// parent.
        /// </summary>
        public new class ClassInfo : TElPDFDocumentDecryptor.ClassInfo
        {
            public static new readonly ClassInfo Instance;

            protected ClassInfo()
            {
            }

            static ClassInfo()
            {
                Instance = new ClassInfo();
            }

            public override System.Type GetNativeClassType()
            {
                return typeof(TElPDFDecryptor);
            }

            public override object Instantiate(object AOwner, object AParent)
            {
                return new TElPDFDecryptor(AOwner, AParent);
            }
        }
    }
	
	/// <summary>
	/// Base class that keeps the encryption details of the opened document and the password or
	/// certificates used to open it. Subclasses supply the two callbacks.
	/// </summary>
	public abstract class TElPDFDocumentDecryptor : sbx200d8
	{
		
		protected bool FEncrypted;
		
		/// <summary>
		/// Set to 1 for password protection and 2 for certificate protection by GatherInformation.
		/// The constructor sets it to 1 as well.
		/// </summary>
		protected int FEncryptionType;
		
		/// <summary>
		/// Algorithm constant copied from the security handler. It is rendered as text only through
		/// GetEncryptionAlgorithm.
		/// </summary>
		protected int FEncryptionAlgorithm;
		
		protected bool FEncryptMetadata;
		
		protected string FEncryptionHandlerName;
		
		/// <summary>
		/// Filled from the handler only when the algorithm equals the constant 28673, and set to 0
		/// for every other algorithm.
		/// </summary>
		protected int FRC4KeyBits;
		
		protected bool FHardenedKeyGeneration;
		
		/// <summary>
		/// Updated from the password handler or, after decryption, from the recipient group that
		/// matched a certificate.
		/// </summary>
		protected TElSBPDFPermissions FPermissions;
		
		protected string FPassword;
		
		protected TElCertificate FDecryptionCertificate;
		
		/// <summary>
		/// Internal list that is never replaced after construction. SetDecryptionCertificates
		/// copies into it instead of storing the caller's list.
		/// </summary>
		protected TElCertificateList FDecryptionCertificates;
		
		/// <summary>
		/// Either the same object as FDecryptionCertificates or null. The DecryptionCertificates
		/// getter returns this field, so it yields null after the property has been set to null.
		/// </summary>
		protected TElCertificateList FExternalDecryptionCertificates;
		
		/// <summary>
		/// Rebuilt by ApplyDecryptionInfo for certificate-protected files. It stays null for
		/// password-protected files, which changes how LocateCertificate picks permissions.
		/// </summary>
		protected TElCustomCertStorage FLocalCertStorage;
		
		protected TSBPDFDecryptorDecryptionInfoNeededEvent FOnDecryptionInfoNeeded;
		
		protected TSBPDFDecryptorRecipientFoundEvent FOnRecipientFound;

		protected abstract void DoOnDecryptionInfoNeeded(bool[] Recreate);
		
		protected abstract void DoOnRecipientFound(string RecipientName, byte[] PublicKeyIdentifier,
			byte[] SubjectKeyIdentifier, bool HasCertificate);
		
		/// <summary>
		/// Handler for the document's own request for decryption data. It refreshes the recorded
		/// settings before supplying the password or certificates.
		/// </summary>
		protected void HandleDecryptionInfoNeeded(object Sender)
		{
			TElPDFDocumentDecryptor _this = this;
			_this.GatherInformation();
			_this.ApplyDecryptionInfo();
		}
		
		/// <summary>
		/// A document decrypted during Open only needs its details and certificate recorded. An
		/// encrypted one first gets its credentials and is decrypted explicitly. A document that is
		/// neither is left untouched.
		/// </summary>
		protected void DoDecrypt()
		{
			TElPDFDocumentDecryptor _this = this;
			if (FPDFDocument == null)
			{
				return;
			}
			if (FPDFDocument.Decrypted)
			{
				_this.GatherInformation();
				_this.LocateCertificate();
			}
			else if (FPDFDocument.Encrypted)
			{
				_this.GatherInformation();
				_this.ApplyDecryptionInfo();
				FPDFDocument.Decrypt();
				_this.LocateCertificate();
			}
		}
		
		/// <summary>
		/// Reports every recipient info of every group to DoOnRecipientFound. The flag is true when
		/// DecryptionCertificate, or any certificate in the list, matches that recipient and has a
		/// private key. For example, two groups with three and one recipients give four reports.
		/// </summary>
		protected void SendRecipients(TElPDFPublicKeySecurityHandler Handler)
		{
			TElPDFPublicKeyRecipientGroup group;
			TElPKCS7Issuer Issuer;
			SBX509.TElX509Certificate z;
			int i, j;
			bool HasCertificate;
			// The loop bound is count minus one and is raised by one only when the count is
			// positive. This makes the do-while behave like a for loop and skip the body entirely
			// when there are no groups.
			int u = Handler.RecipientGroupCount - 1;
			i = 0;
			if (i <= u)
			{
				u++;
				do
				{
					group = Handler[i];
					int v = group.RecipientInfoCount - 1;
					j = 0;
					if (j <= v)
					{
						v++;
						do
						{
							HasCertificate = false;
							if (FDecryptionCertificate != null)
							{
								z = this.FDecryptionCertificate.NativeCertificate;
								// A matching certificate counts only when its private key is
								// present, because the public part alone cannot decrypt.
								if (group.RecipientInfoMatch(j, z) ? z.PrivateKeyExists : false)
								{
									HasCertificate = true;
								}
							}
							// The list is searched only when the single certificate did not match,
							// and the search stops at the first usable certificate.
							if (!HasCertificate && FDecryptionCertificates != null)
							{
								int m = FDecryptionCertificates.Count - 1;
								int k = 0;
								if (k <= m)
								{
									m++;
									do
									{
										z = FDecryptionCertificates.GetItem(k).NativeCertificate;
										if (group.RecipientInfoMatch(j, z) ? z.PrivateKeyExists : false)
										{
											HasCertificate = true;
											break;
										}
										k++;
									} while (k != m);
								}
							}
							Issuer = group.get_RecipientInfos(j);
							// The issuer's serial number is passed in the PublicKeyIdentifier
							// position, together with the issuer's DN string and subject key
							// identifier.
							DoOnRecipientFound(Issuer.Issuer.SaveToDNString(),
								Issuer.SerialNumber, Issuer.SubjectKeyIdentifier, HasCertificate);
							j++;
						} while (j != v);
					}
					i++;
				} while (i != u);
			}

		}
		
		/// <summary>
		/// Returns true as soon as any recipient info in any group matches a certificate that has a
		/// private key, with DecryptionCertificate checked before the list. It returns false when
		/// there are no groups, no recipients or no usable certificate.
		/// </summary>
		protected bool RestoreCertificates(TElPDFPublicKeySecurityHandler Handler)
		{
			TElPDFPublicKeyRecipientGroup group;
			SBX509.TElX509Certificate m;
			int i, k;
			bool Result;
			Result = false;
			int u = Handler.RecipientGroupCount - 1;
			i = 0;
			if (i <= u)
			{
				u++;
				do
				{
					group = Handler[i];
					int v = group.RecipientInfoCount - 1;
					k = 0;
					if (k <= v)
					{
						v++;
						do
						{
							if (FDecryptionCertificate != null)
							{
								m = FDecryptionCertificate.NativeCertificate;
								if (group.RecipientInfoMatch(k, m) ? m.PrivateKeyExists : false)
								{
									Result = true;
									return Result;
								}
							}
							if (FDecryptionCertificates != null)
							{
								int n = FDecryptionCertificates.Count - 1;
								int j = 0;
								if (j <= n)
								{
									n++;
									do
									{
										m = FDecryptionCertificates.GetItem(j).NativeCertificate;
										if (group.RecipientInfoMatch(k, m) ? m.PrivateKeyExists : false)
										{
											Result = true;
											return Result;
										}
										j++;
									} while (j != n);
								}
							}
							k++;
						} while (k != v);
					}
					i++;
				} while (i != u);
			}
			return Result;
		}
		
		/// <summary>
		/// Supplies credentials to the document's handler, asking the owner for new data after each
		/// failed attempt. It does nothing for an unencrypted document.
		/// </summary>
		protected void ApplyDecryptionInfo()
		{
			TElPDFDocumentDecryptor _this = this;
			if (!FPDFDocument.Encrypted)
			{
				return;
			}
			TElPDFPasswordSecurityHandler PasswordHandler;
			TElPDFPublicKeySecurityHandler PublicKeyHandler;
			bool Valid, Cancel, Found;
			bool[] Recreate;
			if (FPDFDocument.EncryptionHandler is TElPDFPasswordSecurityHandler)
			{
				PasswordHandler = FPDFDocument.EncryptionHandler as TElPDFPasswordSecurityHandler;
				// The password is tried first as the owner password and only then as the user
				// password, so a single Password value serves either role.
				PasswordHandler.OwnerPassword = FPassword;
				if (PasswordHandler.IsOwnerPasswordValid())
				{
					Valid = true;
				}
				else
				{
					PasswordHandler.UserPassword = FPassword;
					Valid = PasswordHandler.IsUserPasswordValid();
				}
				// Each round asks the owner, which may change Password, and then checks both roles
				// again. The "Invalid password" error is raised only when the check still fails
				// and Cancel is set.
				while (!Valid)
				{
					Recreate = sbx200jo.b(true);
					DoOnDecryptionInfoNeeded(Recreate);
					Cancel = sbx200jo.a(Recreate);
					PasswordHandler.OwnerPassword = FPassword;
					if (PasswordHandler.IsOwnerPasswordValid())
					{
						Valid = true;
					}
					else
					{
						PasswordHandler.UserPassword = FPassword;
						Valid = PasswordHandler.IsUserPasswordValid();
					}
					if (!Valid && Cancel)
					{
						sbx200jo.b(26214405, "Invalid password");
					}
				}
			}
			else if (FPDFDocument.EncryptionHandler is TElPDFPublicKeySecurityHandler)
			{
				PublicKeyHandler = FPDFDocument.EncryptionHandler as TElPDFPublicKeySecurityHandler;
				// Recipients are reported once, before the first check, so the owner knows which
				// certificates to supply when it is asked.
				_this.SendRecipients(PublicKeyHandler);
				Found = _this.RestoreCertificates(PublicKeyHandler);
				// Repeats the request to the owner until a certificate with a private key matches.
				// The "Failed to decrypt the file" error is reached only when Cancel is set and
				// nothing has matched.
				while (!Found)
				{
					Recreate = sbx200jo.b(true);
					DoOnDecryptionInfoNeeded(Recreate);
					Cancel = sbx200jo.a(Recreate);
					Found = _this.RestoreCertificates(PublicKeyHandler);
					if (!Found && Cancel)
					{
						sbx200jo.b(26214406, "Failed to decrypt the file");
					}
				}
				object n = FLocalCertStorage;
				sbx200jo.a(ref n);
				FLocalCertStorage = ((TElCustomCertStorage)n);
				// A new in-memory storage is built on every call from the certificates that were
				// finally set. It becomes the handler's CertStorage, and LocateCertificate
				// searches it later.
				FLocalCertStorage = new TElMemoryCertStorage((SBBaseClasses.Component)null);
				if (FDecryptionCertificate != null)
				{
					FLocalCertStorage.Add(FDecryptionCertificate.NativeCertificate, true);
				}
				sbx200kk.a(FDecryptionCertificates, FLocalCertStorage, false, true);
				PublicKeyHandler.CertStorage = FLocalCertStorage;
			}
		}
		
		/// <summary>
		/// Records whether the document was protected, and how. A handler that is neither
		/// password-based nor certificate-based is reported as an unsupported encryption type. The
		/// algorithm, key bits, metadata flag and handler name are read at the end.
		/// </summary>
		protected void GatherInformation()
		{
			if (!FPDFDocument.Encrypted ? !FPDFDocument.Decrypted : false)
			{
				FEncrypted = false;
				return;
			}
			FEncrypted = true;
			// For password protection, the permission flags come straight from the handler.
			if (FPDFDocument.EncryptionHandler is TElPDFPasswordSecurityHandler)
			{
				TElPDFPasswordSecurityHandler handler = FPDFDocument.EncryptionHandler as
					TElPDFPasswordSecurityHandler;
				FEncryptionType = 1;
				if (FEncryptionAlgorithm == 28679)
				{
					FHardenedKeyGeneration = handler.RevisionNumber == 6;
				}
				FPermissions.SetValue(handler.Permissions);
			}
			else if (FPDFDocument.EncryptionHandler is TElPDFPublicKeySecurityHandler)
			{
				FEncryptionType = 2;
			}
			else
			{
				sbx200jo.b(26214404, "Unsupported encryption type");
			}
			ExtractEncryptionParameters(FPDFDocument.EncryptionHandler);
		}
		
		/// <summary>
		/// After decryption, picks the first certificate in the local storage that matches any
		/// recipient. It copies that certificate into DecryptionCertificate and takes the
		/// permissions of its group.
		/// </summary>
		protected void LocateCertificate()
		{
			if (!FPDFDocument.Encrypted ? !FPDFDocument.Decrypted : false)
			{
				return;
			}
			TElPDFPublicKeySecurityHandler Handler;
			TElPDFPublicKeyRecipientGroup group;
			int i, j;
			object n = FDecryptionCertificate;
			sbx200jo.a(ref n);
			FDecryptionCertificate = ((TElCertificate)n);
			// Only certificate-protected documents go further. For password protection, the method
			// ends after the certificate field has been processed.
			if (FPDFDocument.EncryptionHandler is TElPDFPublicKeySecurityHandler)
			{
				Handler = FPDFDocument.EncryptionHandler as TElPDFPublicKeySecurityHandler;
				if (FLocalCertStorage != null)
				{
					int u = Handler.RecipientGroupCount - 1;
					i = 0;
					if (i <= u)
					{
						u++;
						do
						{
							group = Handler[i];
							int v = group.RecipientInfoCount - 1;
							j = 0;
							if (j <= v)
							{
								v++;
								do
								{
									int m = FLocalCertStorage.Count - 1;
									int k = 0;
									if (k <= m)
									{
										m++;
										do
										{
											// The search order is group, then recipient, then
											// storage entry, and the first hit ends the whole
											// method.
											if (group.RecipientInfoMatch(j, FLocalCertStorage[k]))
											{
												FPermissions.SetValue(group.Permissions);
												FDecryptionCertificate = new TElCertificate();
												FLocalCertStorage[k].Clone(FDecryptionCertificate.NativeCertificate, true);
												return;
											}
											k++;
										} while (k != m);
									}
									j++;
								} while (j != v);
							}
							i++;
						} while (i != u);
					}

				}
				else if (Handler.RecipientGroupCount > 0)
				{
					FPermissions.SetValue(Handler[0].Permissions);
				}
			}
		}
		
		public bool GetEncrypted()
		{
			bool Result = FEncrypted;
			return Result;
		}
		
		public int GetEncryptionType()
		{
			int Result = FEncryptionType;
			return Result;
		}
		
		public string GetEncryptionAlgorithm()
		{
			// The stored numeric algorithm is turned into its string form when read.
			string Result = sbx200kj.e(FEncryptionAlgorithm);
			return Result;
		}
		
		public bool GetMetadataEncrypted()
		{
			bool Result = FEncryptMetadata;
			return Result;
		}
		
		public string GetEncryptionHandlerName()
		{
			string Result = FEncryptionHandlerName;
			return Result;
		}
		
		public int GetRC4KeyBits()
		{
			int Result = FRC4KeyBits;
			return Result;
		}
		
		public bool GetHardenedKeyGeneration()
		{
			bool Result = FHardenedKeyGeneration;
			return Result;
		}
		
		public TElSBPDFPermissions GetPermissions()
		{
			TElSBPDFPermissions Result = FPermissions;
			return Result;
		}
		
		public string GetPassword()
		{
			string Result = FPassword;
			return Result;
		}
		
		public void SetPassword(string Value)
		{
			FPassword = Value;
		}
		
		public TElCertificate GetDecryptionCertificate()
		{
			TElCertificate Result = FDecryptionCertificate;
			return Result;
		}
		
		/// <summary>
		/// Processes the existing certificate and, for a non-null value, stores a clone of it.
		/// Later changes to the caller's object therefore do not affect the decryptor, and null
		/// leaves no certificate.
		/// </summary>
		public void SetDecryptionCertificate(TElCertificate Value)
		{
			object n = FDecryptionCertificate;
			sbx200jo.a(ref n);
			FDecryptionCertificate = ((TElCertificate)n);
			if (Value != null)
			{
				FDecryptionCertificate = new TElCertificate();
				Value.NativeCertificate.Clone(FDecryptionCertificate.NativeCertificate, true);
			}
		}
		
		public TElCertificateList GetDecryptionCertificates()
		{
			TElCertificateList Result = FExternalDecryptionCertificates;
			return Result;
		}
		
		public void SetDecryptionCertificates(TElCertificateList Value)
		{
			// Assigning one of the two stored lists back to itself is ignored, which keeps Assign
			// from copying a list onto itself or Clear from emptying the source.
			if ((object)Value != (object)FExternalDecryptionCertificates && (object)Value != (object)FDecryptionCertificates)
			{
				if (Value != null)
				{
					// Copies the entries into the internal list and points the external reference
					// at it, so the getter returns the internal list and not the caller's object.
					FDecryptionCertificates.Assign((TElPersistent)Value);
					FExternalDecryptionCertificates = FDecryptionCertificates;
				}
				else
				{
					FDecryptionCertificates.Clear();
					FExternalDecryptionCertificates = null;
				}
			}
		}

		/// <summary>
		/// Answers three names that have no public property of their own and passes every other
		/// name to the base class.
		/// </summary>
		protected override string GetProperty(string PropertyName)
		{
			TElPDFDocumentDecryptor _this = this;
			string Result;
			if (SBStrUtils.__Global.StringEquals(PropertyName, "HardenedKeyGeneration", true))
			{
				Result = ClassInfo.Instance.GetBoolean(_this.HardenedKeyGeneration);
			}
			else if (SBStrUtils.__Global.StringEquals(PropertyName, "RC4KeyBits", true))
			{
				Result = ClassInfo.Instance.GetInt32((long)_this.RC4KeyBits);
			}
			else if (SBStrUtils.__Global.StringEquals(PropertyName, "EncryptionHandlerName", true))
			{
				Result = ClassInfo.Instance.GetString(_this.EncryptionHandlerName);
			}
			else
			{
				Result = base.GetProperty(PropertyName);
			}
			return Result;
		}
		
		/// <summary>
		/// Hidden from code generation and reachable by name only through GetProperty.
		/// </summary>
		[CodeGenHidden]
		protected string EncryptionHandlerName
		{
			get	
			{
				TElPDFDocumentDecryptor _this = this;
				return _this.GetEncryptionHandlerName();
			}
		}
		
		[CodeGenHidden]
		protected bool HardenedKeyGeneration
		{
			get	
			{
				TElPDFDocumentDecryptor _this = this;
				return _this.GetHardenedKeyGeneration();
			}
		}
		
		[CodeGenHidden]
		protected int RC4KeyBits
		{
			get	
			{
				TElPDFDocumentDecryptor _this = this;
				return _this.GetRC4KeyBits();
			}
		}

		/// <summary>
		/// Defaults before any document is read: not encrypted, type 1, algorithm constant 28679,
		/// 128 key bits, hardened key generation and encrypted metadata. The external certificate
		/// list starts out as the internal one.
		/// </summary>
		public TElPDFDocumentDecryptor(object AOwner, object AParent) : base(AOwner, AParent)
		{
			FEncrypted = false;
			FEncryptionType = 1;
			FEncryptionAlgorithm = 28679;
			FRC4KeyBits = 128;
			FHardenedKeyGeneration = true;
			FEncryptMetadata = true;
			FEncryptionHandlerName = "";
			FPassword = "";
			FLocalCertStorage = null;
			FDecryptionCertificate = null;
			FDecryptionCertificates = new TElCertificateList();
			FExternalDecryptionCertificates = FDecryptionCertificates;
			FPermissions = new TElSBPDFPermissions();
		}
		
		/// <summary>
		/// Processes every owned object. The external reference only pointed at the internal list,
		/// so it is simply set to null.
		/// </summary>
		public override void Destroy()
		{
			object n = FDecryptionCertificate;
			sbx200jo.a(ref n);
			FDecryptionCertificate = ((TElCertificate)n);
			n = FDecryptionCertificates;
			sbx200jo.a(ref n);
			FDecryptionCertificates = ((TElCertificateList)n);
			FExternalDecryptionCertificates = null;
			n = FLocalCertStorage;
			sbx200jo.a(ref n);
			FLocalCertStorage = ((TElCustomCertStorage)n);
			n = FPermissions;
			sbx200jo.a(ref n);
			FPermissions = ((TElSBPDFPermissions)n);
			base.Destroy();
		}

		public bool Encrypted
		{
			get	
			{
				TElPDFDocumentDecryptor _this = this;
				return _this.GetEncrypted();
			}
		}
		
		public int EncryptionType
		{
			get	
			{
				TElPDFDocumentDecryptor _this = this;
				return _this.GetEncryptionType();
			}
		}
		
		public string EncryptionAlgorithm
		{
			get	
			{
				TElPDFDocumentDecryptor _this = this;
				return _this.GetEncryptionAlgorithm();
			}
		}
		
		public bool MetadataEncrypted
		{
			get	
			{
				TElPDFDocumentDecryptor _this = this;
				return _this.GetMetadataEncrypted();
			}
		}
		
		public TElSBPDFPermissions Permissions
		{
			get	
			{
				TElPDFDocumentDecryptor _this = this;
				return _this.GetPermissions();
			}
		}
		
		public string Password
		{
			set	
			{
				TElPDFDocumentDecryptor _this = this;
				_this.SetPassword(value);
			}
			get	
			{
				TElPDFDocumentDecryptor _this = this;
				return _this.GetPassword();
			}
		}
		
		public TElCertificate DecryptionCertificate
		{
			set	
			{
				TElPDFDocumentDecryptor _this = this;
				_this.SetDecryptionCertificate(value);
			}
			get	
			{
				TElPDFDocumentDecryptor _this = this;
				return _this.GetDecryptionCertificate();
			}
		}
		
		public TElCertificateList DecryptionCertificates
		{
			set	
			{
				TElPDFDocumentDecryptor _this = this;
				_this.SetDecryptionCertificates(value);
			}
			get	
			{
				TElPDFDocumentDecryptor _this = this;
				return _this.GetDecryptionCertificates();
			}
		}
		
		/// <summary>
		/// Stores delegates in FOnDecryptionInfoNeeded. This class does not invoke that field
		/// itself; subclasses supply the callbacks.
		/// </summary>
		[CodeGenEvent("OnDecryptionInfoNeeded")]
		public event TSBPDFDecryptorDecryptionInfoNeededEvent OnDecryptionInfoNeeded
        {
			add	
			{
				FOnDecryptionInfoNeeded = Delegate.Combine(FOnDecryptionInfoNeeded, value) as
					TSBPDFDecryptorDecryptionInfoNeededEvent;
			}
			remove	
			{
				FOnDecryptionInfoNeeded = Delegate.Remove(FOnDecryptionInfoNeeded, value) as
					TSBPDFDecryptorDecryptionInfoNeededEvent;
			}
		}

		[CodeGenEvent("SignatureFound")]
		public event TSBPDFDecryptorRecipientFoundEvent OnRecipientFound
        {
			add	
			{
				FOnRecipientFound = Delegate.Combine(FOnRecipientFound, value) as
					TSBPDFDecryptorRecipientFoundEvent;
			}
			remove	
			{
				FOnRecipientFound = Delegate.Remove(FOnRecipientFound, value) as
					TSBPDFDecryptorRecipientFoundEvent;
			}
		}
		
		/// <summary>
		/// Returns this class's descriptor, which reports the type but cannot create instances.
		/// </summary>
		public override IElPDFDecryptorType getElPDFDecryptorType() {
            return ClassInfo.Instance;
        }
		
		/// <summary>
		/// Copies the handler's stream algorithm, metadata flag and custom name. Key bits are kept
		/// only for algorithm 28673; for example, any other algorithm sets RC4KeyBits to 0.
		/// </summary>
		public void ExtractEncryptionParameters(TElPDFSecurityHandler AHandler)
		{
			FEncryptionAlgorithm = AHandler.StreamEncryptionAlgorithm;
			if (FEncryptionAlgorithm == 28673)
			{
				FRC4KeyBits = AHandler.StreamEncryptionKeyBits;
			}
			else
			{
				FRC4KeyBits = 0;
			}
			FEncryptMetadata = AHandler.EncryptMetadata;
			FEncryptionHandlerName = AHandler.CustomName;
			FHardenedKeyGeneration = true;
		}

        /// <summary>
        /// Singleton descriptor for the abstract base. Instantiate throws, because only subclasses
        /// such as TElPDFDecryptor can be created.
        /// </summary>
        public class ClassInfo : sbx200d8.nz
        {
            public static readonly ClassInfo Instance;

            protected ClassInfo()
            {
            }

            static ClassInfo()
            {
                Instance = new ClassInfo();
            }

            public override System.Type GetNativeClassType()
            {
                return typeof(TElPDFDocumentDecryptor);
            }

            public override object Instantiate(object AOwner, object AParent)
            {
                throw new Exception("abstract method");
            }
        }
    }
}
