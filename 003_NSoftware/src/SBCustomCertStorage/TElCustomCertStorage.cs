/*
 * Serves as the shared base for certificate storages. Subclasses supply Add, Remove, GetCount and
 * GetCertificates, and the rest of this class reaches certificates through those, directly or via
 * Count and the indexer. On top of that it validates a certificate against stored issuers and an
 * optional CRL, finds issuers and chains, and keeps a list of chain-end indices that is rebuilt
 * lazily whenever FRebuildChains is set. It also searches by hash or by a lookup object, and
 * imports and exports PKCS#7, PEM, JKS, PKCS#12 and PkiPath data. Each stream saver makes two
 * passes: it first calls the buffer saver with an empty buffer to learn the size, then allocates
 * and calls it again. A TElSharedResource lock guards chain building, validation scans and PKCS#7
 * loading and saving; BeginRead and EndRead expose its read side to callers.
 */
using SBASN1;
using SBASN1Tree;
using SBBaseClasses;
using SBCertValidation;
using SBConstants;
using SBCRL;
using SBCryptoProv;
using SBEncoding;
using SBError;
using SBHMAC;
using SBJKS;
using SBKeyWrapping;
using SBLDAPUtils;
using SBLDAPv3;
using SBLists;
using SBMD;
using SBPEM;
using SBPKCS12;
using SBPKCS7;
using SBPrivateKeyInfo;
using SBRDN;
using SBRDNUtil;
using SBRSA;
using SBSharedResource;
using SBSHA;
using SBSHA2;
using SBStrUtils;
using SBSymmetricCrypto;
using SBTypes;
using SBUtils;
using SBWinCertStorage;
using SBX509;
using SBX520CommonTypes;
using SBX520Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace SBCustomCertStorage
{
	/// <summary>
	/// The abstract ancestor for certificate storage classes.  
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public abstract class TElCustomCertStorage : SBX509.TElBaseCertStorage
	{
		/// <summary>
		/// Option bits, starting at 3 so both bits below are set. Bit 1 is the third argument to
		/// IsIssuerCertificate, and bit 2, when clear, makes LoadFromBufferPEM strict.
		/// </summary>
		private short FOptions;

		/// <summary>
		/// Indicates if the chains need to be re-built
		/// </summary>
		/// <remarks>
		/// The chains need to be rebuilt if certificate storage
		/// has been changed.
		/// </remarks>
		protected internal bool FRebuildChains;
		/// <summary>
		/// Indices of chain-end certificates, those no other stored certificate names as its
		/// issuer. It is null before the first build, and readers treat null as length 0.
		/// </summary>
		protected internal int[] FChains;
		/// <summary>
		/// Optional revocation list consulted by Validate; only the reference is held, and Destroy
		/// drops it without freeing it.
		/// </summary>
		protected internal SBCRL.TElAbstractCRL FCRL;
		/// <summary>
		/// Reader/writer lock used by chain building, validation and PKCS#7 transfer; this object
		/// creates it and frees it in Destroy.
		/// </summary>
		protected internal SBSharedResource.TElSharedResource FSharedResource;
		/// <summary>
		/// When set, it is handed to the PKCS#12 message in LoadFromBufferPFX; it is not freed
		/// here.
		/// </summary>
		protected internal SBCryptoProv.TElCustomCryptoProviderManager FCryptoProviderManager;

		/// <summary>
		/// Adds a certificate to the certificate storage.
		/// </summary>
		/// <param name="Certificate">The certificate to add.</param>
		/// <param name="CopyPrivateKey">If <code>true</code> and the specified certificate has a private key, the private
		/// key will be copied.</param>
		public abstract void Add(SBX509.TElX509Certificate Certificate, bool CopyPrivateKey = true);

		/// <summary>
		/// Removes an object from the certificate storage.
		/// </summary>
		/// <param name="Index">The index of the object to be removed.</param>
		public abstract void Remove(int Index);

		/// <summary>
		/// Compares only country, state or province, locality, organization, organizational unit
		/// and common name with ==, so names that differ only in other parts count as equal.
		/// </summary>
		protected internal bool Equal(SBX509.TName N1, SBX509.TName N2)
		{
			if ((((((N1.Country == N2.Country) && (N1.StateOrProvince == N2.StateOrProvince)) && (N1.Locality == N2.Locality)) && (N1.Organization == N2.Organization)) && (N1.OrganizationUnit == N2.OrganizationUnit)) && (N1.CommonName == N2.CommonName))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Alias callback for the sizing pass of SaveToStreamJKSEx: it makes every alias 64
		/// characters long and returns true, so that pass sizes each entry with a 64-character
		/// alias.
		/// </summary>
		protected internal bool AliasNeededInt(SBX509.TElX509Certificate Cert, ref string Alias)
		{
			SBUtils.__Global.SetLength(ref Alias, 64);
			return true;
		}

		/// <summary>
		/// Rebuilds FChains in two steps: it marks every certificate that some stored certificate
		/// names as its issuer, then records the unmarked ones as chain ends.
		/// </summary>
		protected internal void BuildAllChains()
		{
			TElCustomCertStorage self = this;
			int Index;
			int OuterSubject;
			bool[] Refs = null;
			// The read lock is held while Count and the certificates are read, and released in the
			// finally even if a lookup throws.
			FSharedResource.WaitToRead();
			try
			{
				// Refs[i] becomes true when certificate i is the issuer of another stored
				// certificate.
				SBUtils.__Global.SetLength(ref Refs, self.Count);
				int stop__ = self.Count - 1;
				Index = 0;
				if (Index <= stop__)
				{
					stop__ = stop__ + 1;
					do
					{
						Refs[Index] = false;
						Index++;
					} while (!(Index == stop__));
				}
				stop__ = self.Count - 1;
				Index = 0;
				if (Index <= stop__)
				{
					stop__ = stop__ + 1;
					do
					{
						// Example: for [root, intermediate, leaf], the self-signed root yields -1,
						// the intermediate marks index 0 and the leaf marks index 1, which leaves
						// only index 2 unmarked.
						OuterSubject = GetIssuerCertificate(self[Index]);
						if (OuterSubject >= 0)
						{
							Refs[OuterSubject] = true;
						}
						Index++;
					} while (!(Index == stop__));
				}
				SBUtils.__Global.SetLength(ref FChains, 0);
				stop__ = self.Count - 1;
				Index = 0;
				if (Index <= stop__)
				{
					stop__ = stop__ + 1;
					do
					{
						// Each unmarked certificate ends a chain, and FChains grows by one slot
						// per end, so the example above gives FChains = [2].
						if (!(Refs[Index]))
						{
							int[] tempVar_ = FChains;
							int tempVar__;
							if (tempVar_ != null)
							{
								tempVar__ = tempVar_.Length;
							}
							else
							{
								tempVar__ = 0;
							}
							OuterSubject = tempVar__;
							SBUtils.__Global.SetLength(ref FChains, OuterSubject + 1);
							FChains[OuterSubject] = Index;
						}
						Index++;
					} while (!(Index == stop__));
				}
				// The flag is cleared only after a complete rebuild; if anything above throws it
				// stays set, and the next chain query tries again.
				FRebuildChains = false;
			}
			finally
			{
				FSharedResource.Done();
			}
		}

		/// <summary>
		/// The base storage holds nothing and returns 0, so loops in this class run zero times
		/// unless a subclass overrides this.
		/// </summary>
		protected internal virtual int GetCount()
		{
			int __result = 0;
			return __result;
		}

		/// <summary>
		/// Rebuilds the cache first when it is stale, then returns the number of chain ends, or 0
		/// when FChains is null.
		/// </summary>
		protected internal int GetChainCount()
		{
			TElCustomCertStorage self = this;
			if (FRebuildChains)
			{
				self.BuildAllChains();
			}
			int[] tempVar_ = FChains;
			int tempVar__;
			if (tempVar_ != null)
			{
				tempVar__ = tempVar_.Length;
			}
			else
			{
				tempVar__ = 0;
			}
			int __result = tempVar__;
			return __result;
		}

		/// <summary>
		/// Stores the reference only; the storage never frees the CRL.
		/// </summary>
		protected internal void SetCRL(SBCRL.TElAbstractCRL Value)
		{
			if (FCRL != Value)
			{
				FCRL = Value;
			}
		}

		/// <summary>
		/// Stores the reference only; Destroy drops it without freeing it.
		/// </summary>
		protected internal void SetCryptoProviderManager(SBCryptoProv.TElCustomCryptoProviderManager Value)
		{
			if (FCryptoProviderManager != Value)
			{
				FCryptoProviderManager = Value;
			}
		}

		/// <summary>
		/// Gets a certificate from the certificate storage.
		/// </summary>
		/// <param name="Index">The index of the certificate.</param>
		/// <returns>The certificate instance.</returns>
		public virtual SBX509.TElX509Certificate GetCertificates(int Index)
		{
			// The base version returns null for any index; the indexer and every scan in this
			// class depend on a subclass override.
			SBX509.TElX509Certificate __result = default(SBX509.TElX509Certificate);
			return __result;
		}

		/// <summary>
		/// Enumerates the chains in the storage.
		/// </summary>
		/// <param name="Index">The index of the chain.</param>
		/// <returns>The index of a certificate in the end of the chain.</returns>
		public int GetChain(int Index)
		{
			TElCustomCertStorage self = this;
			// Rebuilds lazily, then maps Index to a certificate index; any index outside
			// 0..ChainCount-1 gives -1.
			if (FRebuildChains)
			{
				self.BuildAllChains();
			}
			int __result = (((Index >= 0) && (Index < ((((FChains != null) ? FChains.Length : 0))))) ? FChains[Index] : -1);
			return __result;
		}

		/// <summary>
		/// FRebuildChains starts true, so the first chain query builds the cache; FOptions starts
		/// at 3 with bits 1 and 2 set.
		/// </summary>
		public TElCustomCertStorage(SBBaseClasses.Component Owner)
		{
			FRebuildChains = true;
			FSharedResource = new SBSharedResource.TElSharedResource();
			FOptions = 3;
		}

		/// <summary>
		/// Same as the Owner constructor with no owner.
		/// </summary>
		public TElCustomCertStorage() : this((SBBaseClasses.Component)(null))
		{
		}

		/// <summary>
		/// Frees the lock this object created, but only drops its references to the CRL and the
		/// crypto provider manager.
		/// </summary>
		public override void Destroy()
		{
			{
				object __release0 = FSharedResource;
				SBUtils.__Global.FreeAndNil(ref __release0);
				FSharedResource = (SBSharedResource.TElSharedResource)__release0;
			}
			FCRL = null;
			FCryptoProviderManager = null;
			base.Destroy();
		}

		/// <summary>
		/// Validates a certificate.
		/// </summary>
		/// <param name="Certificate">The certificate to validate.</param>
		/// <param name="Reason">The returned validation reason.</param>
		/// <param name="ValidityMoment">The time moment about which validity will be checked. If zero, current date and time are used.</param>
		/// <returns>The result of validation.</returns>
		public virtual SBX509.TSBCertificateValidity Validate(SBX509.TElX509Certificate Certificate, ref int Reason, DateTime ValidityMoment)
		{
			// Same as the four-argument overload with CheckCACertDates false.
			SBX509.TSBCertificateValidity __result = Validate(Certificate, ref Reason, false, ValidityMoment);
			return __result;
		}

		/// <summary>
		/// Validates a certificate.
		/// </summary>
		/// <param name="Certificate">The certificate to validate.</param>
		/// <param name="Reason">The validation reason.</param>
		/// <param name="CheckCACertDates">Check CA certificate dates.</param>
		/// <param name="ValidityMoment">The time moment about which validity will be checked. If zero, current date and time are used.</param>
		/// <returns>The result of validation.</returns>
		public virtual SBX509.TSBCertificateValidity Validate(SBX509.TElX509Certificate Certificate, ref int Reason, bool CheckCACertDates, DateTime ValidityMoment)
		{
			TElCustomCertStorage self = this;
			SBX509.TElX509Certificate Cert;
			int I;
			double VM;
			// The result starts at cvOk and can only move to cvSelfSigned, cvInvalid or
			// cvStorageError. Reason collects bits: 4 when ValidFrom is after the moment, 8 when
			// ValidTo is before it, 16 on a failed signature check and 2 when the CRL lists the
			// certificate. Bit 32 is set at the start and cleared only once an issuer, a stored
			// copy or self-signing accounts for the certificate.
			SBX509.TSBCertificateValidity __result = SBX509.TSBCertificateValidity.cvOk;
			Reason = 32;
			try
			{
				VM = SBUtils.__Global.DateTimeToOADate(ValidityMoment);
				// A moment that converts to OLE Automation date 0 means the current time, taken in
				// UTC.
				if (VM == 0)
				{
					VM = SBUtils.__Global.DateTimeToOADate(DateTime.Now.ToUniversalTime());
				}
				// Neither date check returns early, so an out-of-range certificate still goes on
				// to the issuer checks, but its result stays cvInvalid.
				if (SBUtils.__Global.DateTimeToOADate(Certificate.ValidFrom) > VM)
				{
					Reason = Reason | 4;
					__result = SBX509.TSBCertificateValidity.cvInvalid;
				}
				if (SBUtils.__Global.DateTimeToOADate(Certificate.ValidTo) < VM)
				{
					Reason = Reason | 8;
					__result = SBX509.TSBCertificateValidity.cvInvalid;
				}
				// A self-signed certificate clears bit 32. If its own signature verifies, the
				// method returns here with cvSelfSigned, or with cvInvalid when a date check
				// failed. Otherwise it gets bit 16 and goes on to the CRL and storage checks.
				if (Certificate.SelfSigned)
				{
					if (__result != SBX509.TSBCertificateValidity.cvInvalid)
					{
						__result = SBX509.TSBCertificateValidity.cvSelfSigned;
					}
					Reason = Reason & ~32;
					if (Certificate.Validate())
					{
						return __result;
					}
					else
					{
						__result = SBX509.TSBCertificateValidity.cvInvalid;
						Reason = Reason | 16;
					}
				}
				// A listed certificate becomes invalid, but the storage scan still runs, so Reason
				// can gain issuer bits as well.
				if ((FCRL != null) && (FCRL.IsPresent(Certificate)))
				{
					__result = SBX509.TSBCertificateValidity.cvInvalid;
					Reason = Reason | 2;
				}
				// The read lock covers the scan of stored certificates and is released in the
				// finally, including on the early returns inside the loop.
				FSharedResource.WaitToRead();
				try
				{
					int stop__ = self.GetCount() - 1;
					I = 0;
					if (I <= stop__)
					{
						stop__ = stop__ + 1;
						do
						{
							Cert = self.GetCertificates(I);
							// With CheckCACertDates, the dates of every stored certificate scanned
							// up to the match are checked, not only the issuer's; any out-of-range
							// one makes the result cvInvalid.
							if (CheckCACertDates)
							{
								if (SBUtils.__Global.DateTimeToOADate(Cert.ValidFrom) > VM)
								{
									Reason = Reason | 4;
									__result = SBX509.TSBCertificateValidity.cvInvalid;
								}
								if (SBUtils.__Global.DateTimeToOADate(Cert.ValidTo) < VM)
								{
									Reason = Reason | 8;
									__result = SBX509.TSBCertificateValidity.cvInvalid;
								}
							}
							// Bit 1 of Options is passed as IsIssuerCertificate's third argument.
							if (__Global.IsIssuerCertificate(Certificate, Cert, (this.Options & 1) == 1))
							{
								// The first issuer whose signature check passes ends the scan with
								// the result built so far. An issuer that fails sets bit 16, and
								// the scan goes on to later candidates.
								if (Certificate.ValidateWithCA(Cert))
								{
									Reason = Reason & ~16;
									Reason = Reason & ~32;
									return __result;
								}
								else
								{
									Reason = Reason | 16;
									Reason = Reason & ~32;
									__result = SBX509.TSBCertificateValidity.cvInvalid;
								}
							}
							else if ((Certificate.CertificateSize == Cert.CertificateSize) && (SBUtils.__Global.CompareMem(Certificate.CertificateBinary, Cert.CertificateBinary)))
							{
								// When the storage holds the same encoded certificate (sizes
								// compared first, then bytes), the certificate is accepted as
								// present and the method returns the result so far.
								Reason = Reason & ~16;
								Reason = Reason & ~32;
								return __result;
							}
							I++;
						} while (!(I == stop__));
					}
				}
				finally
				{
					FSharedResource.Done();
				}
				// Bit 32 still set means no issuer or stored copy was found for a certificate that
				// is not self-signed, and that alone makes the result cvInvalid.
				if ((Reason & 32) == 32)
				{
					__result = SBX509.TSBCertificateValidity.cvInvalid;
				}
			}
			catch (Exception E)
			{
				// DefaultExceptionHandler decides what happens: true rethrows the exception, false
				// turns it into cvStorageError.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, self.InternalObjectID))
				{
					throw;
				}
				__result = SBX509.TSBCertificateValidity.cvStorageError;
			}
			return __result;
		}

		public virtual void ExportTo(TElCustomCertStorage Storage)
		{
			TElCustomCertStorage self = this;
			int I;
			// Adds every certificate, with CopyPrivateKey true, to the target in index order; this
			// method takes no lock of its own.
			int stop__ = self.GetCount() - 1;
			I = 0;
			if (I <= stop__)
			{
				stop__ = stop__ + 1;
				do
				{
					Storage.Add(self[I], true);
					I++;
				} while (!(I == stop__));
			}
		}

		public virtual void Purify()
		{
			TElCustomCertStorage self = this;
			int I;
			int J;
			// Keeps the first occurrence of each certificate and removes later ones that
			// SameCertificate matches. J stays put after a removal, and Count is read again on
			// each test, because the entries move down. Example: [A, B, A, A] becomes [A, B].
			for (I = 0; I < self.Count - 1; I++)
			{
				J = I + 1;
				while (J < self.Count)
				{
					if (self[J].SameCertificate(self[I]))
					{
						Remove(J);
					}
					else
					{
						J++;
					}
				}
			}
		}

		public int LoadFromBufferPKCS7(byte[] Buffer)
		{
			SBPKCS7.TElPKCS7Message Message;
			int I;
			byte[] Data = null;
			// Data starts as large as Buffer; the decoders get DataSize by reference, and the raw
			// branch copies Buffer unchanged.
			int DataSize = (Buffer != null) ? Buffer.Length : 0;
			SBUtils.__Global.SetLength(ref Data, DataSize);
			// The input form is tried in this order: Unicode base64, plain base64, PEM, and
			// finally raw DER.
			if (SBPEM.__Global.IsBase64UnicodeSequence(Buffer, 0, (Buffer != null) ? Buffer.Length : 0))
			{
				SBEncoding.__Global.Base64UnicodeDecode(Buffer, ref Data, ref DataSize);
			}
			else
			{
				if (SBPEM.__Global.IsBase64Sequence(Buffer, 0, (Buffer != null) ? Buffer.Length : 0))
				{
					SBEncoding.__Global.Base64Decode(Buffer, ref Data, ref DataSize);
				}
				else
				{
					if (SBPEM.__Global.IsPEMSequence(Buffer))
					{
						SBUtils.__Global.SBMove(Buffer, 0, Data, 0, DataSize);
						// The PEM branch drops as many bytes from each end as the certificate
						// BEGIN and END line constants are long, so it lines up only with a block
						// framed by exactly those lines. The middle is base64-decoded into Data.
						SBEncoding.__Global.Base64Decode(SBStrUtils.__Global.SBCopy(Data, SBUtils.__Global.ConstLength(SBPEM.__Global.PEM_BEGIN_CERTIFICATE_LINE) + 0, DataSize - SBUtils.__Global.ConstLength(SBPEM.__Global.PEM_BEGIN_CERTIFICATE_LINE) - SBUtils.__Global.ConstLength(SBPEM.__Global.PEM_END_CERTIFICATE_LINE) + 0), ref Data, ref DataSize);
					}
					else
					{
						SBUtils.__Global.SBMove(Buffer, 0, Data, 0, DataSize);
					}
				}
			}
			int Result;
			try
			{
				Message = new SBPKCS7.TElPKCS7Message();
				try
				{
					// A nonzero parse result is returned as is, before any certificate is added.
					Result = Message.LoadFromBuffer(Data);
					if (Result != 0)
					{
						return Result;
					}
					// A message that parses but is not SignedData raises EElCertStorageError
					// instead of returning a code.
					if (Message.ContentType != SBPKCS7.TSBPKCS7ContentType.ctSignedData)
					{
						throw new EElCertStorageError("No signed data found");
					}
					// The adds run under the write lock, and each certificate in the SignedData is
					// added with CopyPrivateKey true.
					FSharedResource.WaitToWrite();
					try
					{
						int stop__ = Message.SignedData.Certificates.Count - 1;
						I = 0;
						if (I <= stop__)
						{
							stop__ = stop__ + 1;
							do
							{
								Add(Message.SignedData.Certificates[I], true);
								I++;
							} while (!(I == stop__));
						}
					}
					finally
					{
						FSharedResource.Done();
					}
				}
				finally
				{
					{
						object __release0 = Message;
						SBUtils.__Global.FreeAndNil(ref __release0);
						Message = (SBPKCS7.TElPKCS7Message)__release0;
					}
				}
			}
			finally
			{
				// Data is released on every path, including the early return and exceptions.
				SBUtils.__Global.ReleaseArray(ref Data);
			}
			return Result;
		}

		public bool SaveToBufferPKCS7(ref byte[] Buffer, ref int Size)
		{
			// Holds the read lock while ExportTo copies every certificate into a version-1
			// SignedData message; Buffer and Size are passed straight to Message.SaveToBuffer,
			// whose result is returned.
			FSharedResource.WaitToRead();
			SBPKCS7.TElPKCS7Message Message = new SBPKCS7.TElPKCS7Message();
			Message.ContentType = SBPKCS7.TSBPKCS7ContentType.ctSignedData;
			try
			{
				Message.SignedData.Version = 1;
				ExportTo(Message.SignedData.Certificates);
				return Message.SaveToBuffer(ref Buffer, ref Size);
			}
			finally
			{
				FSharedResource.Done();
				{
					object __release0 = Message;
					SBUtils.__Global.FreeAndNil(ref __release0);
					Message = (SBPKCS7.TElPKCS7Message)__release0;
				}
			}
		}

		public int LoadFromStreamPKCS7(Stream Stream, int Count = 0)
		{
			TElCustomCertStorage self = this;
			byte[] Data = null;
			// A Count of 0 reads the rest of the stream from its current position; a nonzero Count
			// is capped to the bytes left. Example: with 100 bytes left, a Count of 500 reads 100.
			if (Count == 0)
			{
				Count = (int)(Stream.Length - Stream.Position);
			}
			else
			{
				Count = (int)(SBUtils.__Global.Min((long)(Count), Stream.Length - Stream.Position));
			}
			SBUtils.__Global.SetLength(ref Data, Count);
			Stream.Read(Data, 0, Count);
			int Result = self.LoadFromBufferPKCS7(Data);
			SBUtils.__Global.ReleaseArray(ref Data);
			return Result;
		}

		public bool SaveToStreamPKCS7(Stream Stream)
		{
			TElCustomCertStorage self = this;
			byte[] Data = null;
			int Size = 0;
			// Two passes: the first call, with an empty buffer, only reports the needed Size; Data
			// is then sized to it and the second call fills it. The stream is written only when
			// the second call succeeds.
			SBUtils.__Global.SetLength(ref Data, 0);
			self.SaveToBufferPKCS7(ref Data, ref Size);
			SBUtils.__Global.SetLength(ref Data, Size);
			bool Result = self.SaveToBufferPKCS7(ref Data, ref Size);
			if (Result)
			{
				Stream.Write(Data, 0, Size);
			}
			SBUtils.__Global.ReleaseArray(ref Data);
			return Result;
		}

		public int LoadFromBufferPEM(byte[] Buffer, string Password)
		{
			TElCustomCertStorage self = this;
			TElCustomCertStorage.PEMReader Reader;
			int I, Len, Result, J;
			string Header = null;
			string Alg = null;
			byte[] Data = null;
			byte[] PrivKey = null;
			SBLists.ArrayList Certs, PrivKeys;
			SBX509.TElX509Certificate Cert;
			bool AllowDiffOrder;
			TElCustomCertStorage.PEMReader tempVar_ = new TElCustomCertStorage.PEMReader();
			Reader = tempVar_;
			Reader.Buf = Buffer;
			Reader.Size = (Buffer != null) ? Buffer.Length : 0;
			Len = 0;
			I = 0;
			// AllowDiffOrder is true when bit 2 of Options is clear; the load is then strict, and
			// bad or unknown blocks end it with an error code. With the default Options of 3, such
			// blocks are skipped.
			AllowDiffOrder = (2 & self.Options) == 0;
			Certs = new SBLists.ArrayList();
			PrivKeys = new SBLists.ArrayList();
			try
			{
				// The first pass collects certificate blocks and decoded keys in file order, so
				// keys are matched to certificates afterwards no matter which came first.
				for (;;)
				{
					if (Len == 0)
					{
						if ((!ReadPEMBlock(ref Reader, ref I, ref Len, ref Header)) && AllowDiffOrder && (Certs.Count == 0) && (PrivKeys.Count == 0))
						{
							Result = 7425;
							return Result;
						}
						if (Len == 0)
						{
							break;
						}
					}
					// Certificate blocks are kept whole, BEGIN and END lines included, because the
					// second pass parses them with the certificate's own PEM loader.
					if ((SBUtils.__Global.CompareStr(Header, "CERTIFICATE") == 0) || (SBUtils.__Global.CompareStr(Header, "X509 CERTIFICATE") == 0))
					{
						SBUtils.__Global.SetLength(ref Data, Len);
						SBUtils.__Global.SBMove(Reader.Buf, I, Data, 0, Len);
						Certs.Add(Data);
						I += Len;
						Len = 0;
						SBUtils.__Global.ReleaseArray(ref Data);
					}
					else
					{
						// Any header whose last 11 characters are PRIVATE KEY counts as a key
						// block. It is decoded with Password and trimmed to the decoded length J.
						if (SBUtils.__Global.CompareStr(SBStrUtils.__Global.StringSubstring(Header, ((Header != null) ? Header.Length : 0) - 10 - 1, 11), "PRIVATE KEY") == 0)
						{
							SBUtils.__Global.SetLength(ref Data, Len);
							SBUtils.__Global.SBMove(Reader.Buf, I, Data, 0, Len);
							J = (Data != null) ? Data.Length : 0;
							SBUtils.__Global.SetLength(ref PrivKey, J);
							Result = SBPEM.__Global.Decode(Data, ref PrivKey, Password, ref J, ref Alg);
							if (Result == 0)
							{
								SBUtils.__Global.SetLength(ref PrivKey, J);
								PrivKeys.Add(PrivKey);
							}
							else
							{
								// In strict mode, a key that fails to decode returns the decoder's
								// code; otherwise it is skipped.
								if (AllowDiffOrder)
								{
									return Result;
								}
							}
							I += Len;
							Len = 0;
							SBUtils.__Global.ReleaseArray(ref Data);
							SBUtils.__Global.ReleaseArray(ref PrivKey);
						}
						else
						{
							// An unknown block returns 7425 in strict mode; in lenient mode the
							// reader steps over it.
							if (AllowDiffOrder)
							{
								Result = 7425;
								return Result;
							}
							I += Len;
							Len = 0;
						}
					}
				}
				{
					// The second pass parses each certificate, gives it the first collected key
					// for which KeyCorresponds is true, and adds it with that key.
					int stop__ = Certs.Count - 1;
					I = 0;
					if (I <= stop__)
					{
						stop__ = stop__ + 1;
						do
						{
							Cert = new SBX509.TElX509Certificate((SBBaseClasses.TSBComponentBase)null);
							try
							{
								Result = Cert.LoadFromBufferPEM(Certs[I] as byte[], 0, (Certs[I] as byte[] != null) ? (Certs[I] as byte[]).Length : 0, Password);
								if (Result == 0)
								{
									{
										int stop__1 = PrivKeys.Count - 1;
										J = 0;
										if (J <= stop__1)
										{
											stop__1 = stop__1 + 1;
											do
											{
												if (Cert.KeyCorresponds(PrivKeys[J] as byte[]))
												{
													Cert.LoadKeyFromBuffer(PrivKeys[J] as byte[]);
													break;
												}
												J++;
											} while (!(J == stop__1));
										}
									}
									Add(Cert, true);
								}
								else
								{
									// In strict mode, the first certificate that fails to parse
									// returns its code, and certificates added before it stay in
									// the storage.
									if (AllowDiffOrder)
									{
										return Result;
									}
								}
							}
							finally
							{
								{
									// The local certificate is freed after every iteration,
									// whether or not it was added.
									object __release0 = Cert;
									SBUtils.__Global.FreeAndNil(ref __release0);
									Cert = (SBX509.TElX509Certificate)__release0;
								}
							}
							I++;
						} while (!(I == stop__));
					}
				}
				// Reaching this point returns 0, which also happens in lenient mode for input with
				// no usable blocks.
				Result = 0;
				return Result;
			}
			finally
			{
				{
					object __release0 = Certs;
					SBUtils.__Global.FreeAndNil(ref __release0);
					Certs = (SBLists.ArrayList)__release0;
				}
				{
					object __release0 = PrivKeys;
					SBUtils.__Global.FreeAndNil(ref __release0);
					PrivKeys = (SBLists.ArrayList)__release0;
				}
			}
		}

		public bool SaveToBufferPEM(ref byte[] Buffer, ref int Size, string Password)
		{
			TElCustomCertStorage self = this;
			// Uses key encryption algorithm 28675 in CBC mode.
			bool __result = self.SaveToBufferPEM(ref Buffer, ref Size, Password, 28675, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
			return __result;
		}

		public bool SaveToBufferPEM(ref byte[] Buffer, ref int Size, string Password, int EncryptionAlgorithm, SBSymmetricCrypto.TSBSymmetricCryptoMode EncryptionMode)
		{
			TElCustomCertStorage self = this;
			int I, J, K;
			byte[] Data;
			byte[] Temp = null;
			Data = SBUtils.__Global.EmptyArray();
			try
			{
				// Size query: with Size 0 or no buffer, it sums what each certificate and each
				// exported key would need (every call with J = 0 reports its size in J). It
				// returns false with that total in Size.
				if ((Size == 0) || (Buffer == null))
				{
					I = 0;
					{
						int stop__ = self.Count - 1;
						K = 0;
						if (K <= stop__)
						{
							stop__ = stop__ + 1;
							do
							{
								J = 0;
								self[K].SaveToBufferPEM(ref Data, ref J, Password);
								I += J;
								// A key is written only when it exists and is extractable; other
								// certificates are saved without their keys.
								if ((self[K].PrivateKeyExists) && (self[K].PrivateKeyExtractable))
								{
									J = 0;
									self[K].SaveKeyToBufferPEM(ref Data, ref J, EncryptionAlgorithm, EncryptionMode, Password);
									I += J;
								}
								K++;
							} while (!(K == stop__));
						}
					}
					Size = I;
					return false;
				}
				I = 0;
				{
					int stop__ = self.Count - 1;
					K = 0;
					if (K <= stop__)
					{
						stop__ = stop__ + 1;
						do
						{
							J = 0;
							self[K].SaveToBufferPEM(ref Data, ref J, Password);
							SBUtils.__Global.SetLength(ref Data, I + J);
							SBUtils.__Global.SetLength(ref Temp, J);
							if (self[K].SaveToBufferPEM(ref Temp, ref J, Password))
							{
								SBUtils.__Global.SBMove(Temp, 0, Data, I, J);
								I += J;
							}
							if ((self[K].PrivateKeyExists) && (self[K].PrivateKeyExtractable))
							{
								J = 0;
								// Each exported key is sized, rendered and appended the same way,
								// right after its certificate.
								self[K].SaveKeyToBufferPEM(ref Data, ref J, EncryptionAlgorithm, EncryptionMode, Password);
								SBUtils.__Global.SetLength(ref Data, I + J);
								SBUtils.__Global.SetLength(ref Temp, J);
								if (self[K].SaveKeyToBufferPEM(ref Temp, ref J, EncryptionAlgorithm, EncryptionMode, Password))
								{
									SBUtils.__Global.SBMove(Temp, 0, Data, I, J);
									I += J;
								}
							}
							K++;
						} while (!(K == stop__));
					}
				}
				if (Size < I)
				{
					Size = I;
					return false;
				}
				else
				{
					SBUtils.__Global.SBMove(Data, 0, Buffer, 0, I);
					Size = I;
					return true;
				}
			}
			finally
			{
				// The working buffer is released on every path.
				SBUtils.__Global.ReleaseArray(ref Data);
			}
		}

		public int LoadFromStreamPEM(Stream Stream, string Password, int Count = 0)
		{
			TElCustomCertStorage self = this;
			byte[] Data = null;
			// A Count of 0 reads the rest of the stream; a nonzero Count is used as given.
			if (Count == 0)
			{
				Count = (int)(Stream.Length - Stream.Position);
			}
			SBUtils.__Global.SetLength(ref Data, Count);
			Stream.Read(Data, 0, Count);
			int Result = self.LoadFromBufferPEM(Data, Password);
			SBUtils.__Global.ReleaseArray(ref Data);
			return Result;
		}

		public bool SaveToStreamPEM(Stream Stream, string Password)
		{
			TElCustomCertStorage self = this;
			// Uses the same default algorithm and mode as the three-argument SaveToBufferPEM.
			bool __result = self.SaveToStreamPEM(Stream, Password, 28675, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
			return __result;
		}

		public bool SaveToStreamPEM(Stream Stream, string Password, int EncryptionAlgorithm, SBSymmetricCrypto.TSBSymmetricCryptoMode EncryptionMode)
		{
			TElCustomCertStorage self = this;
			byte[] Data = null;
			int Size = 0;
			SBUtils.__Global.SetLength(ref Data, 0);
			// Uses the same two-pass sizing as SaveToStreamPKCS7 and passes the chosen algorithm
			// and mode to both calls.
			self.SaveToBufferPEM(ref Data, ref Size, Password, EncryptionAlgorithm, EncryptionMode);
			SBUtils.__Global.SetLength(ref Data, Size);
			bool Result = self.SaveToBufferPEM(ref Data, ref Size, Password, EncryptionAlgorithm, EncryptionMode);
			if (Result)
			{
				Stream.Write(Data, 0, Size);
			}
			SBUtils.__Global.ReleaseArray(ref Data);
			return Result;
		}

		public bool LoadFromBufferJKS(byte[] Buffer, string Pass, SBJKS.TElJKSPasswordEvent OnPasswordNeeded = null)
		{
			TElCustomCertStorage self = this;
			SBJKS.TElJKS Storage;
			int I, J, Total;
			SBX509.TElX509Certificate Cert;
			byte[] PrivBuf = null;
			string CurrPass, Alias;
			int BufLen;
			bool DecryptCert;
			bool __result = true;
			Storage = new SBJKS.TElJKS();
			try
			{
				Total = 0;
				BufLen = (Buffer != null) ? Buffer.Length : 0;
				// If the keystore fails to parse (nonzero code), the method returns false and adds
				// nothing.
				if (Storage.LoadFromBuffer(Buffer, BufLen, ref Total, Pass) == 0)
				{
					int stop__ = Storage.Entries_Count - 1;
					I = 0;
					if (I <= stop__)
					{
						stop__ = stop__ + 1;
						do
						{
							// Entries without a private key are added as trusted certificates.
							if (!(Storage.get_IsPrivateKey(I)))
							{
								Add(Storage.GetTrustedCertificate(I), true);
							}
							else
							{
								// A key entry is used only when Storage[I] is positive. Its
								// certificate 0 receives the key, and the entry's other
								// certificates are added after it.
								if (Storage[I] > 0)
								{
									Cert = Storage.GetKeyCertificate(I, 0);
									Alias = Storage.GetAlias(I);
									DecryptCert = true;
									CurrPass = Pass;
									// Tries the keystore password first, then asks
									// OnPasswordNeeded with the entry's alias, and repeats until
									// the key decrypts or the callback is missing or returns
									// false.
									while (!Storage.GetPrivateKey(I, CurrPass, ref PrivBuf))
									{
										CurrPass = "";
										if ((OnPasswordNeeded == null) || (!(OnPasswordNeeded(Alias, ref CurrPass))))
										{
											DecryptCert = false;
											break;
										}
									}
									// If the key cannot be obtained or loaded, the result becomes
									// false, but the certificate is still added without the key
									// and later entries are still processed.
									if (DecryptCert)
									{
										try
										{
											Cert.LoadKeyFromBuffer(PrivBuf);
										}
										catch (Exception E)
										{
											if (SBBaseClasses.__Global.DefaultExceptionHandler(E, self.InternalObjectID))
											{
												throw;
											}
											__result = false;
										}
									}
									else
									{
										__result = false;
									}
									Add(Cert, true);
									// The entry's remaining certificates, indices 1 to Storage[I]
									// - 1, follow the first.
									J = Storage[I] - 1;
									{
										int stop__1 = J;
										J = 1;
										if (J <= stop__1)
										{
											stop__1 = stop__1 + 1;
											do
											{
												Add(Storage.GetKeyCertificate(I, J), true);
												J++;
											} while (!(J == stop__1));
										}
									}
								}
							}
							I++;
						} while (!(I == stop__));
					}
				}
				else
				{
					__result = false;
				}
			}
			finally
			{
				{
					object __release0 = Storage;
					SBUtils.__Global.FreeAndNil(ref __release0);
					Storage = (SBJKS.TElJKS)__release0;
				}
			}
			return __result;
		}

		public bool SaveToBufferJKS(ref byte[] Buffer, string Pass, ref int Size)
		{
			TElCustomCertStorage self = this;
			// Same as SaveToBufferJKSEx with no alias callback, so the aliases are alias1, alias2
			// and so on.
			bool __result = self.SaveToBufferJKSEx(ref Buffer, Pass, ref Size, null);
			return __result;
		}

		public bool SaveToBufferJKSEx(ref byte[] Buffer, string Pass, ref int Size, SBJKS.TElJKSAliasNeededEvent OnAliasNeeded)
		{
			TElCustomCertStorage self = this;
			TElCustomCertStorage.AliasContext Context;
			int I, Counter;
			SBJKS.TElJKS Storage;
			byte[] Key = null;
			TElCustomCertStorage.AliasContext tempVar_ = new TElCustomCertStorage.AliasContext();
			Context = tempVar_;
			Context.OnAliasNeeded = OnAliasNeeded;
			// Alias numbering starts at 1 and advances once per certificate.
			Context.CurrAliasIndex = 1;
			Storage = new SBJKS.TElJKS();
			try
			{
				int stop__ = self.Count - 1;
				I = 0;
				if (I <= stop__)
				{
					stop__ = stop__ + 1;
					do
					{
						// Certificates without a private key become trusted entries; those with
						// one become key entries, with the key protected by Pass and the
						// certificate attached. The returned count minus one addresses the entry
						// just added.
						if (!(self[I].PrivateKeyExists))
						{
							Counter = Storage.AddTrustedCertificate(self[I]);
							Storage.SetAlias(Counter - 1, NextAlias(ref Context, self[I]));
						}
						else
						{
							SBUtils.__Global.SetLength(ref Key, 0);
							self[I].SaveKeyToBuffer(out Key);
							Counter = Storage.AddPrivateKey(Pass, Key);
							Storage.AddKeyCertificate(Counter - 1, self[I]);
							Storage.SetAlias(Counter - 1, NextAlias(ref Context, self[I]));
						}
						I++;
					} while (!(I == stop__));
				}
				// The keystore is rebuilt on every call. An empty Buffer, or a Size below
				// GetSaveBufferSize, only reports the needed size and returns false.
				if ((((Buffer != null) ? Buffer.Length : 0) == 0) || (Size < Storage.GetSaveBufferSize()))
				{
					Size = Storage.GetSaveBufferSize();
					return false;
				}
				I = 0;
				// Writes from offset 0 and reports success only when SaveToBuffer returns 0.
				return Storage.SaveToBuffer(ref Buffer, Size, ref I, Pass) == 0;
			}
			finally
			{
				{
					object __release0 = Storage;
					SBUtils.__Global.FreeAndNil(ref __release0);
					Storage = (SBJKS.TElJKS)__release0;
				}
			}
		}

		public bool LoadFromStreamJKS(Stream Stream, string Pass, int Count = 0, SBJKS.TElJKSPasswordEvent OnPasswordNeeded = null)
		{
			TElCustomCertStorage self = this;
			byte[] Data = null;
			// A Count of 0 reads the rest of the stream; a nonzero Count is capped to the bytes
			// left.
			if (Count == 0)
			{
				Count = (int)(Stream.Length - Stream.Position);
			}
			else
			{
				Count = (int)(SBUtils.__Global.Min((long)(Count), Stream.Length - Stream.Position));
			}
			SBUtils.__Global.SetLength(ref Data, Count);
			Stream.Read(Data, 0, Count);
			bool Result = self.LoadFromBufferJKS(Data, Pass, OnPasswordNeeded);
			SBUtils.__Global.ReleaseArray(ref Data);
			return Result;
		}

		public bool SaveToStreamJKS(Stream Stream, string Pass)
		{
			TElCustomCertStorage self = this;
			// Same as SaveToStreamJKSEx with no alias callback.
			bool __result = self.SaveToStreamJKSEx(Stream, Pass, null);
			return __result;
		}

		public bool SaveToStreamJKSEx(Stream Stream, string Pass, SBJKS.TElJKSAliasNeededEvent OnAliasNeeded)
		{
			TElCustomCertStorage self = this;
			byte[] Data = null;
			int Size = 0;
			SBUtils.__Global.SetLength(ref Data, 0);
			// The sizing pass uses AliasNeededInt, so every alias is counted at 64 characters. The
			// second pass uses the caller's callback, or the default aliases when it is null.
			self.SaveToBufferJKSEx(ref Data, Pass, ref Size, AliasNeededInt);
			SBUtils.__Global.SetLength(ref Data, Size);
			bool Result = self.SaveToBufferJKSEx(ref Data, Pass, ref Size, OnAliasNeeded);
			if (Result)
			{
				Stream.Write(Data, 0, Size);
			}
			SBUtils.__Global.ReleaseArray(ref Data);
			return Result;
		}

		public int LoadFromBufferPFX(byte[] Buffer, string Password)
		{
			SBPKCS12.TElPKCS12Message Message = new SBPKCS12.TElPKCS12Message();
			// The crypto provider manager is passed on only when one is set.
			if (FCryptoProviderManager != null)
			{
				Message.CryptoProviderManager = FCryptoProviderManager;
			}
			Message.Password = Password;
			int I;
			int Result = Message.LoadFromBuffer(Buffer);
			// Certificates are added only when the whole message parses with result 0; the
			// message's code is returned either way.
			if (Result == 0)
			{
				int stop__ = Message.Certificates.Count - 1;
				I = 0;
				if (I <= stop__)
				{
					stop__ = stop__ + 1;
					do
					{
						Add(Message.Certificates[I], true);
						I++;
					} while (!(I == stop__));
				}
			}
			{
				object __release0 = Message;
				SBUtils.__Global.FreeAndNil(ref __release0);
				Message = (SBPKCS12.TElPKCS12Message)__release0;
			}
			return Result;
		}

		public int SaveToBufferPFX(ref byte[] Buffer, ref int Size, string Password, int KeyEncryptionAlgorithm, int CertEncryptionAlgorithm)
		{
			TElCustomCertStorage self = this;
			SBPKCS12.TElPKCS12Message Message = new SBPKCS12.TElPKCS12Message();
			Message.Password = Password;
			Message.KeyEncryptionAlgorithm = KeyEncryptionAlgorithm;
			Message.CertEncryptionAlgorithm = CertEncryptionAlgorithm;
			// The iteration count is fixed at 2048.
			Message.Iterations = 2048;
			int I;
			int stop__ = self.Count - 1;
			I = 0;
			if (I <= stop__)
			{
				stop__ = stop__ + 1;
				do
				{
					// Each stored certificate goes into the message with CopyPrivateKey true.
					Message.Certificates.Add(self[I], true);
					I++;
				} while (!(I == stop__));
			}
			int Result = Message.SaveToBuffer(ref Buffer, ref Size);
			{
				object __release0 = Message;
				SBUtils.__Global.FreeAndNil(ref __release0);
				Message = (SBPKCS12.TElPKCS12Message)__release0;
			}
			return Result;
		}

		public int SaveToBufferPFX(ref byte[] Buffer, int StartIndex, ref int Size, string Password)
		{
			TElCustomCertStorage self = this;
			byte[] TempBuf = null;
			// Renders into a temporary buffer of the caller's Size, using 29187 for keys and 29189
			// for certificates. Only on success does it copy Size bytes to Buffer at StartIndex,
			// so Buffer needs room for StartIndex + Size bytes.
			SBUtils.__Global.SetLength(ref TempBuf, Size);
			int Result = self.SaveToBufferPFX(ref TempBuf, ref Size, Password, 29187, 29189);
			if (Result == 0)
			{
				SBUtils.__Global.SBMove(TempBuf, 0, Buffer, StartIndex, Size);
			}
			SBUtils.__Global.ReleaseArray(ref TempBuf);
			return Result;
		}

		public int LoadFromStreamPFX(Stream Stream, string Password, int Count = 0)
		{
			TElCustomCertStorage self = this;
			byte[] Data = null;
			if (Count == 0)
			{
				Count = (int)(Stream.Length - Stream.Position);
			}
			else
			{
				Count = (int)(SBUtils.__Global.Min((long)(Count), Stream.Length - Stream.Position));
			}
			SBUtils.__Global.SetLength(ref Data, Count);
			Stream.Read(Data, 0, Count);
			int Result = self.LoadFromBufferPFX(Data, Password);
			SBUtils.__Global.ReleaseArray(ref Data);
			return Result;
		}

		public int SaveToStreamPFX(Stream Stream, string Password, int KeyEncryptionAlgorithm, int CertEncryptionAlgorithm)
		{
			TElCustomCertStorage self = this;
			byte[] Data = null;
			int Size = 0;
			SBUtils.__Global.SetLength(ref Data, 0);
			// Sizing pass followed by the real save; the stream is written only when the code is
			// 0.
			self.SaveToBufferPFX(ref Data, ref Size, Password, KeyEncryptionAlgorithm, CertEncryptionAlgorithm);
			SBUtils.__Global.SetLength(ref Data, Size);
			int Result = self.SaveToBufferPFX(ref Data, ref Size, Password, KeyEncryptionAlgorithm, CertEncryptionAlgorithm);
			if (Result == 0)
			{
				Stream.Write(Data, 0, Size);
			}
			SBUtils.__Global.ReleaseArray(ref Data);
			return Result;
		}

		public int SaveToStreamPFX(Stream Stream, string Password)
		{
			TElCustomCertStorage self = this;
			// Uses the same algorithm pair as the StartIndex overload of SaveToBufferPFX.
			int __result = self.SaveToStreamPFX(Stream, Password, 29187, 29189);
			return __result;
		}

		public bool LoadFromBufferPkiPath(byte[] Buffer)
		{
			SBASN1Tree.TElASN1ConstrainedTag MainTag, Tag;
			SBX509.TElX509Certificate Cert;
			byte[] Data = null;
			MainTag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				int I;
				int Size;
				// The buffer must parse and hold exactly one top-level element, a constructed
				// SEQUENCE (tag 48); each of its children is read as one DER certificate.
				if (!MainTag.LoadFromBuffer(Buffer))
				{
					return false;
				}
				if (MainTag.Count != 1)
				{
					return false;
				}
				MainTag = MainTag.GetField(0) as SBASN1Tree.TElASN1ConstrainedTag;
				if (!MainTag.CheckType(48, true))
				{
					return false;
				}
				int stop__ = MainTag.Count - 1;
				I = 0;
				if (I <= stop__)
				{
					stop__ = stop__ + 1;
					do
					{
						Tag = MainTag.GetField(I) as SBASN1Tree.TElASN1ConstrainedTag;
						Size = 0;
						SBUtils.__Global.SetLength(ref Data, 0);
						// Each child is re-encoded with two calls, the first for the size and the
						// second into a buffer of that size.
						Tag.SaveToBuffer(ref Data, ref Size);
						SBUtils.__Global.SetLength(ref Data, Size);
						if (!Tag.SaveToBuffer(ref Data, ref Size))
						{
							return false;
						}
						SBUtils.__Global.SetLength(ref Data, Size);
						// Certificates are added one at a time, so a later failure returns false
						// with the earlier ones already stored.
						Cert = new SBX509.TElX509Certificate((SBBaseClasses.TSBComponentBase)null);
						try
						{
							Cert.LoadFromBuffer(Data);
							Add(Cert, true);
						}
						finally
						{
							{
								object __release0 = Cert;
								SBUtils.__Global.FreeAndNil(ref __release0);
								Cert = (SBX509.TElX509Certificate)__release0;
							}
						}
						I++;
					} while (!(I == stop__));
				}
			}
			finally
			{
				{
					object __release0 = MainTag;
					SBUtils.__Global.FreeAndNil(ref __release0);
					MainTag = (SBASN1Tree.TElASN1ConstrainedTag)__release0;
				}
				SBUtils.__Global.ReleaseArray(ref Data);
			}
			return true;
		}

		public bool SaveToBufferPkiPath(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			TElCustomCertStorage self = this;
			SBASN1Tree.TElASN1ConstrainedTag MainTag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			// Builds one SEQUENCE (tag 48) that holds every stored certificate in index order.
			MainTag.TagId = 48;
			SBASN1Tree.TElASN1SimpleTag Tag;
			SBX509.TElX509Certificate Cert;
			int I, tempint_;
			bool __result = false;
			try
			{
				tempint_ = self.Count - 1;
				I = 0;
				if (I <= tempint_)
				{
					tempint_ = tempint_ + 1;
					do
					{
						Cert = self[I];
						Tag = MainTag.GetField(MainTag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
						// With WriteHeader off, the certificate's full DER encoding is emitted as
						// is, without a new header around it.
						Tag.WriteHeader = false;
						Tag.Content = Cert.CertificateBinary;
						I++;
					} while (!(I == tempint_));
				}
				// Writes at StartIndex; Buffer and Size go straight to MainTag.SaveToBuffer, which
				// SaveToStreamPkiPath relies on for its sizing pass.
				__result = MainTag.SaveToBuffer(ref Buffer, StartIndex, ref Size);
			}
			finally
			{
				{
					object __release0 = MainTag;
					SBUtils.__Global.FreeAndNil(ref __release0);
					MainTag = (SBASN1Tree.TElASN1ConstrainedTag)__release0;
				}
			}
			return __result;
		}

		public bool LoadFromStreamPkiPath(Stream Stream, int Count = 0)
		{
			TElCustomCertStorage self = this;
			byte[] Data = null;
			bool Result = false;
			if (Count == 0)
			{
				Count = (int)(Stream.Length - Stream.Position);
			}
			else
			{
				Count = (int)(SBUtils.__Global.Min((long)(Count), Stream.Length - Stream.Position));
			}
			SBUtils.__Global.SetLength(ref Data, Count);
			Stream.Read(Data, 0, Count);
			Result = self.LoadFromBufferPkiPath(Data);
			SBUtils.__Global.ReleaseArray(ref Data);
			return Result;
		}

		public bool SaveToStreamPkiPath(Stream Stream)
		{
			TElCustomCertStorage self = this;
			byte[] Data = null;
			int Size = 0;
			SBUtils.__Global.SetLength(ref Data, 0);
			// Two-pass sizing at offset 0, as in the other stream savers.
			self.SaveToBufferPkiPath(ref Data, 0, ref Size);
			SBUtils.__Global.SetLength(ref Data, Size);
			bool Result = self.SaveToBufferPkiPath(ref Data, 0, ref Size);
			if (Result)
			{
				Stream.Write(Data, 0, Size);
			}
			SBUtils.__Global.ReleaseArray(ref Data);
			return Result;
		}

		public SBX509.TElX509CertificateChain BuildChain(SBX509.TElX509Certificate Certificate)
		{
			TElCustomCertStorage self = this;
			SBX509.TElX509Certificate CurCert, PrevCert;
			int Idx;
			TElCertificateLookup CertLookup;
			SBLists.ArrayList Processed;
			// Returns a new chain, empty when Certificate is null. The chain starts with
			// Certificate and then follows issuer names through the storage.
			SBX509.TElX509CertificateChain __result = new SBX509.TElX509CertificateChain((SBBaseClasses.TSBComponentBase)null);
			CurCert = Certificate;
			if (CurCert != null)
			{
				Processed = new SBLists.ArrayList();
				try
				{
					PrevCert = CurCert;
					self.AddToChain(__result, CurCert);
					Processed.Add(CurCert);
					CertLookup = new TElCertificateLookup((SBBaseClasses.Component)null);
					try
					{
						// Looks for a stored certificate whose subject RDN equals the current
						// issuer RDN. Only names are matched, no signature is checked, and only
						// the first match is followed.
						CertLookup.SubjectRDN.Assign(CurCert.IssuerRDN);
						CertLookup.Criteria = 2;
						CertLookup.Options = 3;
						Idx = self.FindFirst(CertLookup);
						while (Idx != -1)
						{
							CurCert = self[Idx];
							// Stops when the lookup returns a certificate already in the chain.
							// This ends the walk at a self-signed root whose first match is
							// itself, and it stops any loop of names.
							if (Processed.IndexOf(CurCert) >= 0)
							{
								break;
							}
							if (!ReferenceEquals(CurCert, PrevCert))
							{
								self.AddToChain(__result, CurCert);
								Processed.Add(CurCert);
							}
							PrevCert = CurCert;
							CertLookup.SubjectRDN.Assign(CurCert.IssuerRDN);
							// FindFirst restarts the search from the first certificate for each
							// new issuer name.
							Idx = self.FindFirst(CertLookup);
						}
					}
					finally
					{
						{
							object __release0 = CertLookup;
							SBUtils.__Global.FreeAndNil(ref __release0);
							CertLookup = (TElCertificateLookup)__release0;
						}
					}
				}
				finally
				{
					{
						object __release0 = Processed;
						SBUtils.__Global.FreeAndNil(ref __release0);
						Processed = (SBLists.ArrayList)__release0;
					}
				}
			}
			return __result;
		}

		public SBX509.TElX509CertificateChain BuildChain(int ChainIndex)
		{
			TElCustomCertStorage self = this;
			SBX509.TElX509CertificateChain __result;
			// Returns null for an index past the last chain; otherwise it builds from the
			// chain-end certificate recorded in FChains.
			if (ChainIndex > self.ChainCount - 1)
			{
				__result = null;
			}
			else
			{
				__result = self.BuildChain(self[self.get_Chains(ChainIndex)]);
			}
			return __result;
		}

		public virtual int IndexOf(SBX509.TElX509Certificate Certificate)
		{
			TElCustomCertStorage self = this;
			int I;
			int stop__ = self.Count - 1;
			I = 0;
			if (I <= stop__)
			{
				stop__ = stop__ + 1;
				do
				{
					SBX509.TElX509Certificate Candidate = self[I];
					// Matches on the encoded bytes, so another instance of the same certificate is
					// found; returns the first match or -1.
					if (SBUtils.__Global.CompareMem(Candidate.CertificateBinary, Certificate.CertificateBinary))
					{
						return I;
					}
					I++;
				} while (!(I == stop__));
			}
			return -1;
		}

		public bool IsPresent(SBX509.TElX509Certificate Certificate)
		{
			return IndexOf(Certificate) >= 0;
		}

		public virtual void Clear()
		{
			TElCustomCertStorage self = this;
			// Removes from the last index down, so the remaining entries never change index, then
			// marks the chain cache stale.
			while (self.Count > 0)
			{
				Remove(self.Count - 1);
			}
			FRebuildChains = true;
		}

		public int FindByHashSHA1(SBTypes.TMessageDigest160 Digest)
		{
			SBTypes.TMessageDigest160 CertHash;
			int I;
			SBX509.TElX509Certificate Cert;
			int __result = -1;
			int stop__ = GetCount() - 1;
			I = 0;
			if (I <= stop__)
			{
				stop__ = stop__ + 1;
				do
				{
					Cert = GetCertificates(I);
					// Hashes the DER encoding of each stored certificate and returns the first
					// index whose SHA-1 equals Digest, or -1. No hashes are cached, so each call
					// scans and hashes everything.
					CertHash = SBSHA.__Global.HashSHA1(Cert.CertificateBinary, (uint)((Cert.CertificateBinary != null) ? Cert.CertificateBinary.Length : 0));
					if (SBUtils.__Global.CompareMD160(CertHash, Digest))
					{
						__result = I;
						break;
					}
					I++;
				} while (!(I == stop__));
			}
			return __result;
		}

		public int FindByHashMD5(SBTypes.TMessageDigest128 Digest)
		{
			SBTypes.TMessageDigest128 CertHash;
			int I;
			SBX509.TElX509Certificate Cert;
			int __result = -1;
			int stop__ = GetCount() - 1;
			I = 0;
			if (I <= stop__)
			{
				stop__ = stop__ + 1;
				do
				{
					Cert = GetCertificates(I);
					// Same scan as FindByHashSHA1, using MD5.
					CertHash = SBMD.__Global.HashMD5(Cert.CertificateBinary, (uint)((Cert.CertificateBinary != null) ? Cert.CertificateBinary.Length : 0));
					if (SBUtils.__Global.CompareMD128(CertHash, Digest))
					{
						__result = I;
						break;
					}
					I++;
				} while (!(I == stop__));
			}
			return __result;
		}

		public int FindByHashSHA256(SBTypes.TMessageDigest256 Digest)
		{
			SBTypes.TMessageDigest256 CertHash;
			int I;
			SBX509.TElX509Certificate Cert;
			int __result = -1;
			int stop__ = GetCount() - 1;
			I = 0;
			if (I <= stop__)
			{
				stop__ = stop__ + 1;
				do
				{
					Cert = GetCertificates(I);
					// Same scan as FindByHashSHA1, using SHA-256.
					CertHash = SBSHA2.__Global.HashSHA256(Cert.CertificateBinary, 0, (uint)((Cert.CertificateBinary != null) ? Cert.CertificateBinary.Length : 0));
					if (SBUtils.__Global.CompareMD256(CertHash, Digest))
					{
						__result = I;
						break;
					}
					I++;
				} while (!(I == stop__));
			}
			return __result;
		}

		public virtual int GetIssuerCertificate(SBX509.TElX509Certificate Certificate)
		{
			TElCustomCertStorage self = this;
			// Same as the two-argument overload without signature checks.
			int __result = self.GetIssuerCertificate(Certificate, false);
			return __result;
		}

		public int GetIssuerCertificate(SBX509.TElX509Certificate Certificate, bool Validate)
		{
			TElCustomCertStorage self = this;
			SBX509.TElX509Certificate Cert;
			int I;
			int __result = -1;
			if (Certificate == null)
			{
				return __result;
			}
			// A self-signed certificate is treated as a root and gets -1. With Validate it must
			// also verify its own signature; otherwise the storage is searched.
			if (Certificate.SelfSigned && ((Validate) ? Certificate.Validate() : true))
			{
				return __result;
			}
			int stop__ = self.GetCount() - 1;
			I = 0;
			if (I <= stop__)
			{
				stop__ = stop__ + 1;
				do
				{
					Cert = self[I];
					if (__Global.IsIssuerCertificate(Certificate, Cert, (this.Options & 1) == 1))
					{
						// Skips the certificate itself and, with Validate, any candidate whose
						// signature check fails; the first remaining match wins.
						if ((!Certificate.SameCertificate(Cert)) && ((Validate) ? Certificate.ValidateWithCA(Cert) : true))
						{
							__result = I;
							break;
						}
					}
					I++;
				} while (!(I == stop__));
			}
			return __result;
		}

		public virtual void GetIssuerCertificates(SBX509.TElX509Certificate Certificate, SBLists.ArrayList List, bool ExcludeDuplicates)
		{
			TElCustomCertStorage self = this;
			// Same as the four-argument overload without signature checks.
			self.GetIssuerCertificates(Certificate, List, ExcludeDuplicates, false);
		}

		public void GetIssuerCertificates(SBX509.TElX509Certificate Certificate, SBLists.ArrayList List, bool ExcludeDuplicates, bool Validate)
		{
			TElCustomCertStorage self = this;
			// A null List raises EElCertStorageError. A null Certificate, or a self-signed one
			// that passes the same test as in GetIssuerCertificate, leaves List unchanged.
			if (List == null)
			{
				throw new EElCertStorageError("Invalid internal parameters");
			}
			if (Certificate == null)
			{
				return;
			}
			if (Certificate.SelfSigned && ((Validate) ? Certificate.Validate() : true))
			{
				return;
			}
			int I, J;
			SBX509.TElX509Certificate Cert;
			bool Duplicate;
			int stop__ = self.GetCount() - 1;
			I = 0;
			if (I <= stop__)
			{
				stop__ = stop__ + 1;
				do
				{
					Cert = self[I];
					if (__Global.IsIssuerCertificate(Certificate, Cert, (this.Options & 1) == 1) && (!Certificate.SameCertificate(Cert)))
					{
						Duplicate = false;
						// Duplicates are checked against everything in List, including entries the
						// caller added before the call. Each accepted issuer is appended as the
						// instance the indexer returned.
						if (ExcludeDuplicates)
						{
							int stop1__ = List.Count - 1;
							J = 0;
							if (J <= stop1__)
							{
								stop1__ = stop1__ + 1;
								do
								{
									if ((List[J] as SBX509.TElX509Certificate).SameCertificate(Cert))
									{
										Duplicate = true;
										break;
									}
									J++;
								} while (!(J == stop1__));
							}
						}
						if ((!Duplicate) && ((Validate) ? Certificate.ValidateWithCA(Cert) : true))
						{
							List.Add(Cert);
						}
					}
					I++;
				} while (!(I == stop__));
			}
		}

		public static bool IsReadOnly()
		{
			// Always asks the base metaclass instance, which answers false through
			// IsReadOnlyInternal.
			return TElCustomCertStorage.MetaClass.Instance.IsReadOnly();
		}

		public int FindFirst(TElCertificateLookup Lookup)
		{
			TElCustomCertStorage self = this;
			// Resets the lookup's position to -1 so FindNext starts from the first certificate;
			// the lookup object keeps its position between calls.
			Lookup.FLastIndex = -1;
			int __result = self.FindNext(Lookup);
			return __result;
		}

		public int FindNext(TElCertificateLookup Lookup)
		{
			// The lookup does the matching and returns the next matching index, or -1 when none
			// remains, which is what ends the loop in BuildChain.
			int Index = Lookup.FindNext(this);
			return Index;
		}

		public virtual void ImportFrom(SBX509.TElX509CertificateChain Chain)
		{
			// Imports the whole chain, end entity included.
			ImportFrom(Chain, true);
		}

		public virtual void ImportFrom(SBX509.TElX509CertificateChain Chain, bool ImportEndEntity)
		{
			TElCustomCertStorage self = this;
			int I;
			// Starting at 1 skips the chain's first element, the one ImportEndEntity refers to.
			// Certificates that Contains reports as present are not added again.
			int tempint_ = (ImportEndEntity) ? 0 : 1;
			int stop__ = Chain.Count - 1;
			I = tempint_;
			if (I <= stop__)
			{
				stop__ = stop__ + 1;
				do
				{
					if (!self.Contains(Chain[I]))
					{
						Add(Chain[I], true);
					}
					I++;
				} while (!(I == stop__));
			}
		}

		public void BeginRead()
		{
			// Takes the shared read lock; each call must be paired with EndRead.
			FSharedResource.WaitToRead();
		}

		public bool Contains(SBX509.TElX509Certificate Certificate)
		{
			TElCustomCertStorage self = this;
			int Index;
			bool __result = false;
			// Finds a candidate by the SHA-1 of its encoding and then confirms it with Equals;
			// only the first SHA-1 match is compared.
			Index = self.FindByHashSHA1(Certificate.GetHashSHA1());
			if (Index != -1)
			{
				__result = Certificate.Equals(self[Index]);
			}
			return __result;
		}

		public void EndRead()
		{
			// Releases the lock taken by BeginRead.
			FSharedResource.Done();
		}

		public int Count
		{
			get
			{
				// Forwards to GetCount, so the subclass defines the size.
				return GetCount();
			}
		}

		public int ChainCount
		{
			get
			{
				TElCustomCertStorage self = this;
				// Rebuilds the chain cache first if it is stale.
				return self.GetChainCount();
			}
		}

		[System.Runtime.CompilerServices.IndexerName("Certificates")]
		public SBX509.TElX509Certificate this[int Index]
		{
			get
			{
				// Forwards to GetCertificates, so the base class yields null for every index.
				return GetCertificates(Index);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int get_Chains(int Index)
		{
			TElCustomCertStorage self = this;
			// Indexed access to chain ends, with the same lazy rebuild and -1 rule as GetChain.
			return self.GetChain(Index);
		}

		public SBCRL.TElAbstractCRL CRL
		{
			get
			{
				return FCRL;
			}
			set
			{
				TElCustomCertStorage self = this;
				self.SetCRL(value);
			}
		}

		public SBCryptoProv.TElCustomCryptoProviderManager CryptoProviderManager
		{
			get
			{
				return FCryptoProviderManager;
			}
			set
			{
				TElCustomCertStorage self = this;
				self.SetCryptoProviderManager(value);
			}
		}

		/// <summary>
		/// Plain get and set with no validation; a new value takes effect at the next issuer search
		/// or PEM load.
		/// </summary>
		public short Options
		{
			get
			{
				return FOptions;
			}
			set
			{
				FOptions = value;
			}
		}

		/// <summary>
		/// Metaclass for TElCustomCertStorage class.
		/// </summary>
		public class MetaClass
		{
			/// <summary>
			/// Single shared instance, created once by the static constructor.
			/// </summary>
			public static readonly TElCustomCertStorage.MetaClass Instance;
			static MetaClass()
			{
				Instance = new TElCustomCertStorage.MetaClass();
			}

			protected MetaClass()
			{
			}

			public virtual System.Type ActualType()
			{
				return typeof(TElCustomCertStorage);
			}

			public object @new(SBBaseClasses.Component Owner)
			{
				// The base metaclass cannot create storages; both factory calls throw.
				throw new Exception("abstract method");
			}

			public object @new()
			{
				throw new Exception("abstract method");
			}

			public virtual bool IsReadOnly()
			{
				// Virtual, so a derived metaclass can give its own answer; the base answer comes
				// from IsReadOnlyInternal and is false.
				return TElCustomCertStorage.IsReadOnlyInternal(this);
			}
		}

		public virtual TElCustomCertStorage.MetaClass GetMetaClass()
		{
			// Base storages return the shared base metaclass instance.
			return TElCustomCertStorage.MetaClass.Instance;
		}

		public static bool IsReadOnlyInternal(TElCustomCertStorage.MetaClass _Self)
		{
			bool __result = false;
			return __result;
		}

		private static string NextAlias(ref TElCustomCertStorage.AliasContext Context, SBX509.TElX509Certificate Cert)
		{
			bool Result;
			string S = "";
			Result = false;
			// The callback's alias is used only when it returns true; otherwise the alias is
			// "alias" followed by the counter. The counter advances on every call, so if the
			// callback accepts only the first certificate, the second gets alias2.
			if (Context.OnAliasNeeded != null)
			{
				Result = Context.OnAliasNeeded(Cert, ref S);
			}
			if (!(Result))
			{
				S = "alias" + SBStrUtils.__Global.IntToStr(Context.CurrAliasIndex);
			}
			Context.CurrAliasIndex = Context.CurrAliasIndex + 1;
			return S;
		}

		private static int FindDashes(ref TElCustomCertStorage.PEMReader Reader, int Start)
		{
			int I;
			int __result = -1;
			// Returns the first position at or after Start where five '-' bytes (45) begin, or -1.
			// The bound Size - 5 keeps I + 4 inside the buffer.
			for (I = Start; I <= Reader.Size - 5; I++)
			{
				if ((Reader.Buf[I] == 45) && (Reader.Buf[I + 1] == 45) && (Reader.Buf[I + 2] == 45) && (Reader.Buf[I + 3] == 45) && (Reader.Buf[I + 4] == 45))
				{
					__result = I;
					return __result;
				}
			}
			return __result;
		}

		private static bool ReadPEMBlock(ref TElCustomCertStorage.PEMReader Reader, ref int Start, ref int MessageLen, ref string Header)
		{
			int S, E, S1, E1;
			byte[] Temp = null;
			string T, T1;
			bool __result = false;
			MessageLen = 0;
			// Four dash runs frame a block: S and E surround the BEGIN text, and S1 and E1
			// surround the END text. A missing run makes the method return false with MessageLen
			// 0.
			S = FindDashes(ref Reader, Start);
			if (S < 0)
			{
				return false;
			}
			E = FindDashes(ref Reader, S + 1);
			if (E < 0)
			{
				return false;
			}
			S1 = FindDashes(ref Reader, E + 1);
			if (S1 < 0)
			{
				return false;
			}
			E1 = FindDashes(ref Reader, S1 + 1);
			if (E1 < 0)
			{
				return false;
			}
			SBUtils.__Global.SetLength(ref Temp, E - S - 5);
			SBUtils.__Global.SBMove(Reader.Buf, S + 5, Temp, 0, (Temp != null) ? Temp.Length : 0);
			T = SBUtils.__Global.StringOfBytes(Temp);
			SBUtils.__Global.SetLength(ref Temp, E1 - S1 - 5);
			SBUtils.__Global.SBMove(Reader.Buf, S1 + 5, Temp, 0, (Temp != null) ? Temp.Length : 0);
			T1 = SBUtils.__Global.StringOfBytes(Temp);
			int TLen = (T != null) ? T.Length : 0;
			int T1Len = (T1 != null) ? T1.Length : 0;
			// Rejects blocks whose lines do not start with BEGIN and END or whose labels differ;
			// the minimum lengths keep the substring calls within the text.
			if ((TLen < 7) || (T1Len < 5) || (SBUtils.__Global.CompareStr(SBStrUtils.__Global.StringSubstring(T, 0, 6), "BEGIN ") != 0) || (SBUtils.__Global.CompareStr(SBStrUtils.__Global.StringSubstring(T1, 0, 4), "END ") != 0) || (SBUtils.__Global.CompareStr(SBStrUtils.__Global.StringSubstring(T, 6, TLen - 6), SBStrUtils.__Global.StringSubstring(T1, 4, TLen - 4)) != 0))
			{
				return false;
			}
			Header = SBStrUtils.__Global.StringSubstring(T, 6, TLen - 6);
			// Start moves to the opening dashes, and MessageLen runs through the fifth dash of the
			// closing run. Example: opening dashes at 10 and the last run at 90 give MessageLen
			// 85, so the caller's I += Len lands on offset 95.
			Start = S;
			MessageLen = E1 - S + 5;
			__result = true;
			return __result;
		}

		/// <summary>
		/// Holds the input bytes and their length so the scanners can share them by reference.
		/// </summary>
		private struct PEMReader
		{
			public int Size;
			public byte[] Buf;
		}

		/// <summary>
		/// Carries the caller's alias callback and the running alias number across the NextAlias
		/// calls of one save.
		/// </summary>
		private struct AliasContext
		{
			public SBJKS.TElJKSAliasNeededEvent OnAliasNeeded;
			public int CurrAliasIndex;
		}

	}

}
