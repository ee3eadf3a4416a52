/*
 * Keeps a list of certificate contexts that mirrors the X.509 certificate objects in the container
 * it inherits from the key storage, and adds search and chain building over that list.
 * RefreshContent matches the list against the container's current listing. Contexts whose objects
 * are gone move to an orphan list, and a new context is created for each new object ID. Add first
 * stores the certificate's key through the inherited AddKey, then writes the encoded certificate
 * with its attributes and appends a context. The certificate lookup class filters stored
 * certificates by a criteria bitmask, resuming after its last examined index.
 */
using System;

using SBCustomCertStorage;
using SBCryptoProv;
using SBUniversalKeyStorage;
using SBX509;
using SBTypes;
using SBRDN;
using SBStringList;
using SBLists;
using SBUtils;
using SBBaseClasses;
using SBHashFunction;
using static SBUtils.__Global;
using static SBStrUtils.__Global;
using static SBCryptoProv.__Global;
using static SBRDN.__Global;
using static SBX509.__Global;
using static SBConstants.__Global;
using static SBBaseClasses.__Global;
using static SBUniversalCertStorage.__Global;

namespace SBUniversalCertStorage
{
	public class TElUniversalCertStorage : TElUniversalKeyStorage
	{
		/// <summary>
		/// One context per certificate object currently listed by the container; positions here are
		/// the public indices used by Certificates, Remove, the Find methods and the lookup class.
		/// </summary>
		protected internal ArrayList FCertContexts;
		/// <summary>
		/// Contexts whose objects disappeared during RefreshContent; they stay allocated,
		/// invalidated, until InternalClose frees them.
		/// </summary>
		protected internal ArrayList FCertOrphanage;
		protected internal override void InternalOpen(string ID)
		{
			base.InternalOpen(ID);
		}

		protected internal override void InternalClose()
		{
			// The nested finally blocks clear both lists even if a Free call throws, and still run
			// the base close.
			try
			{
				try
				{
					int I = 0;
					int Tmp = FCertContexts.Count - 1;
					if (Tmp >= 0)
						do
						{
							((TElUniversalCertStorageContext)(FCertContexts[I])).Free();
							I++;
						} while (!(I == Tmp + 1));
					Tmp = FCertOrphanage.Count - 1;
					I = 0;
					if (Tmp >= 0)
						do
						{
							((TElUniversalCertStorageContext)(FCertOrphanage[I])).Free();
							I++;
						}
						while (!(I == Tmp + 1));
				}
				finally
				{
					// Clearing after freeing leaves no freed context reachable through the lists.
					FCertContexts.Clear();
					FCertOrphanage.Clear();
				}
			}
			finally
			{
				base.InternalClose();
			}
		}

		/// <summary>
		/// Reconciles FCertContexts with the container. Example: the contexts hold A and B and the
		/// container lists B and C; A is invalidated and orphaned, B is kept, and a context is
		/// created for C.
		/// </summary>
		protected internal override void RefreshContent()
		{
			base.RefreshContent();
			TElStringList list = new TElStringList();
			try
			{
				// Asks the container for its certificate objects, with no attribute filter.
				FContainer.ListObjects(list, SB_OBJTYPE_X509CERTIFICATE, "", null);
				int I = 0;
				while (I < FCertContexts.Count)
				{
					TElUniversalCertStorageContext ctx = (TElUniversalCertStorageContext)FCertContexts[I];
					// Each matched ID is removed from the listing, so after the loop the listing
					// holds only IDs with no context yet.
					int Index = list.IndexOf(ctx.ObjectID);
					if (Index < 0)
					{
						ctx.Invalidate();
						FCertOrphanage.Add(ctx);
						FCertContexts.RemoveAt(I);
						// The index is not advanced because RemoveAt shifts the next context into
						// slot I.
						continue;
					}
					list.RemoveAt(Index);
					I++;
				}
				int Tmp = list.Count - 1;
				I = 0;
				if (Tmp >= 0)
					do
					{
						TElUniversalCertStorageContext ctx = new TElUniversalCertStorageContext(this, FContainer, list[I]);
						FCertContexts.Add(ctx);
						I++;
					} while (!(I == Tmp + 1));
			}
			finally
			{
				object o = list;
				FreeAndNil(ref o);
				list = (TElStringList)o;
			}
		}

		/// <summary>
		/// Index must lie in 0..Count-1; the context supplies its certificate.
		/// </summary>
		protected internal TElX509Certificate GetCertificate(int Index)
		{
			TElX509Certificate retval = ((TElUniversalCertStorageContext)(FCertContexts[Index])).Certificate;
			return retval;
		}

		protected internal byte[] GetCertificateID(int Index)
		{
			byte[] retval = ((TElUniversalCertStorageContext)(FCertContexts[Index])).CertificateKeyID;
			return retval;
		}

		protected internal int GetCertificateCount()
		{
			int retval = FCertContexts.Count;
			return retval;
		}

		/// <summary>
		/// Creates a context for an existing object ID without writing to the container, and
		/// returns its new index.
		/// </summary>
		protected internal int CreateAndAddCertificateContext(string CertID)
		{
			TElUniversalCertStorageContext ctx = new TElUniversalCertStorageContext(this, FContainer, CertID);
			int retval = FCertContexts.Add(ctx);
			return retval;
		}

		/// <summary>
		/// The lists are created here so that close and refresh can run before anything is added.
		/// </summary>
		public TElUniversalCertStorage() : base()
		{
			FCertContexts = new ArrayList();
			FCertOrphanage = new ArrayList();
		}

		/// <summary>
		/// Closes only when a container is open, then frees both lists before the base teardown.
		/// </summary>
		public override void Destroy()
		{
			try
			{
				if (FContainer != null)
					Close();
				object o = FCertContexts;
				FreeAndNil(ref o);
				FCertContexts = (ArrayList)o;
				o = FCertOrphanage;
				FreeAndNil(ref o);
				FCertOrphanage = (ArrayList)o;
			}
			finally
			{
				base.Destroy();
			}
		}

		/// <summary>
		/// Copies the public and private key and lets the key storage choose the key ID.
		/// </summary>
		public int Add(TElX509Certificate Cert)
		{
			int retval = Add(Cert, true, EmptyArray());
			return retval;
		}

		public int Add(TElX509Certificate Cert, bool CopyPrivateKey)
		{
			int retval = Add(Cert, CopyPrivateKey, EmptyArray());
			return retval;
		}

		/// <summary>
		/// Always stores the public key as well.
		/// </summary>
		public int Add(TElX509Certificate Cert, bool CopyPrivateKey, byte[] KeyID)
		{
			int retval = Add(Cert, true, CopyPrivateKey, KeyID);
			return retval;
		}

		/// <summary>
		/// Returns the index of the new certificate context. It throws if the key or the
		/// certificate object cannot be added.
		/// </summary>
		public int Add(TElX509Certificate Cert, bool CopyPublicKey, bool CopyPrivateKey, byte[] KeyID)
		{
			int retval = -1;
			byte[] _KeyID;
			if (CopyPublicKey)
			{
				// With CopyPublicKey, the key material goes into the key storage first, so the
				// certificate can be linked to it by key ID.
				int Index = AddKey(Cert.KeyMaterial, CopyPrivateKey, KeyID);
				if (Index < 0)
					throw new EElUniversalCertStorageError(ERROR_KS_FAILED_TO_ADD_KEY, SFailedToAddKey);

				// Takes the ID recorded by the key storage for the stored key rather than the
				// KeyID argument.
				_KeyID = ((SBUniversalKeyStorage.TElUniversalKeyStorage)this)[Index].KeyID;
			}
			else
				_KeyID = KeyID;
			TElCPParameters attrs = new TElCPParameters();
			try
			{
				// Without a key ID, the certificate is stored without the ID attribute that
				// Find(byte[] ...) filters on.
				if (_KeyID != null && _KeyID.Length > 0)
					attrs.Add(SB_KEYPROP_ID, _KeyID, 0);
				byte[] blob = null;
				int blobSize = 0;
				// The first call reports the needed size in blobSize. After the resize, the second
				// call fills the buffer, and the final SetLength trims it to the bytes written.
				Cert.SaveToBuffer(ref blob, ref blobSize);
				SetLength(ref blob, blobSize);
				Cert.SaveToBuffer(ref blob, ref blobSize);
				SetLength(ref blob, blobSize);
				// The label joins the issuer and subject common names with " | " and is stored as
				// UTF-8.
				attrs.Add(SB_KEYPROP_LABEL, StrToUTF8(Cert.IssuerName.CommonName + " | " + Cert.SubjectName.CommonName), 0);
				attrs.Add(SB_KEYPROP_SUBJECT, Cert.WriteSubject(), 0);
				attrs.Add(SB_KEYPROP_ISSUER, Cert.WriteIssuer(), 0);
				attrs.Add(SB_KEYPROP_SERIAL_NUMBER, Cert.WriteSerialNumber(), 0);
				// A null or empty object ID from the container counts as failure and raises the
				// add-certificate error.
				String CertID = FContainer.AddObject(SB_OBJTYPE_X509CERTIFICATE, blob, 0, blob != null ? blob.Length : 0, attrs);
				if (CertID != null && CertID.Length > 0)
				{
					TElUniversalCertStorageContext ctx = new TElUniversalCertStorageContext(this, FContainer, CertID);
					retval = FCertContexts.Add(ctx);
				}
				else
					throw new EElUniversalCertStorageError(ERROR_KS_FAILED_TO_ADD_CERT, SFailedToAddCert);
			}
			finally
			{
				object o = attrs;
				FreeAndNil(ref o);
				attrs = (TElCPParameters)o;
			}
			return retval;
		}

		/// <summary>
		/// Removes the container object first, so a failure there leaves the list untouched.
		/// RemoveAt sits in finally so the entry goes even if Free throws; later indices shift down
		/// by one.
		/// </summary>
		public void Remove(int Index)
		{
			FContainer.RemoveObject(((TElUniversalCertStorageContext)(FCertContexts[Index])).FObjectID, null);
			try
			{
				((TElUniversalCertStorageContext)FCertContexts[Index]).Free();
			}
			finally
			{
				FCertContexts.RemoveAt(Index);
			}
		}

		public void Clear()
		{
			// Always removes index 0, since each removal shifts the remaining contexts down.
			while (FCertContexts.Count > 0)
				Remove(0);
		}

		/// <summary>
		/// The container filters certificate objects by the ID attribute. The scan then returns the
		/// first index at or after StartFrom whose object ID is in that filtered listing, or -1
		/// when none matches or StartFrom is past the end.
		/// </summary>
		public int Find(byte[] KeyID, int StartFrom)
		{
			int found = -1;
			TElStringList list = new TElStringList();
			object o;
			try
			{
				TElCPParameters attrs = new TElCPParameters();
				try
				{
					attrs.Add(SB_KEYPROP_ID, KeyID, 0);
					int count = FContainer.ListObjects(list, SB_OBJTYPE_X509CERTIFICATE, "", attrs);
					int Tmp = Count - 1;
					int i = StartFrom;
					if (i <= Tmp)
						do
						{
							int Tmp1 = list.Count - 1;
							int j = 0;
							if (j <= Tmp1)
								do
								{
									if (StringEquals(((TElUniversalCertStorageContext)(FCertContexts[i])).FObjectID, list[j]))
									{
										found = i;
										// This break leaves only the inner loop; the found check
										// below ends the outer one.
										break;
									}
									j++;
								} while (!(j == Tmp1 + 1));
							if (found >= 0)
								break;
							i++;
						} while (!(i == Tmp + 1));
				}
				finally
				{
					o = attrs;
					FreeAndNil(ref o);
					attrs = (TElCPParameters)o;
				}
			}
			finally
			{
				o = list;
				FreeAndNil(ref o);
				list = (TElStringList)o;
			}
			return found;
		}

		public int Find(byte[] KeyID)
		{
			int retval = Find(KeyID, 0);
			return retval;
		}

		/// <summary>
		/// Works like the key ID search but filters on the subject attribute. A match depends on
		/// Subject.SaveToBuffer producing the same bytes that Add stored from WriteSubject.
		/// </summary>
		public int Find(TElRelativeDistinguishedName Subject, int StartFrom)
		{
			int found = -1;
			byte[] subj = Subject.SaveToBuffer();
			TElStringList list = new TElStringList();
			object o;
			try
			{
				TElCPParameters attrs = new TElCPParameters();
				try
				{
					attrs.Add(SB_KEYPROP_SUBJECT, subj, 0);
					int count = FContainer.ListObjects(list, SB_OBJTYPE_X509CERTIFICATE, "", attrs);
					int Tmp = Count - 1;
					int i = StartFrom;
					if (i <= Tmp)
						do
						{
							int Tmp1 = list.Count - 1;
							int j = 0;
							if (j <= Tmp1)
								do
								{
									if (StringEquals(((TElUniversalCertStorageContext)(FCertContexts[i])).FObjectID, list[j]))
									{
										found = i;
										break;
									}
									j++;
								} while (!(j == Tmp1 + 1));
							if (found >= 0)
								break;
							i++;
						} while (!(i == Tmp + 1));
				}
				finally
				{
					o = attrs;
					FreeAndNil(ref o);
					attrs = (TElCPParameters)o;
				}
			}
			finally
			{
				o = list;
				FreeAndNil(ref o);
				list = (TElStringList)o;
			}
			return found;
		}

		public int Find(TElRelativeDistinguishedName Subject)
		{
			int retval = Find(Subject, 0);
			return retval;
		}

		/// <summary>
		/// Reads the attribute from each context locally instead of querying the container, and
		/// returns the first index at or after StartFrom whose value equals AttrValue. The
		/// protected flag is discarded.
		/// </summary>
		public int FindCertByAttribute(byte[] AttrID, byte[] AttrValue, int StartFrom = 0)
		{
			int retval = -1;
			bool prot = false;
			int Tmp = Count - 1;
			int i = StartFrom;
			if (i <= Tmp)
				do
				{
					if (CompareContent(((TElUniversalCertStorageContext)(FCertContexts[i])).GetAttribute(AttrID, ref prot, EmptyArray()), AttrValue))
					{
						retval = i;
						break;
					}
					i++;
				} while (!(i == Tmp + 1));
			return retval;
		}

		/// <summary>
		/// Resetting FLastIndex to -1 makes the search start at index 0.
		/// </summary>
		public int FindFirst(TElUniversalCertificateLookup Lookup)
		{
			Lookup.FLastIndex = -1;
			int retval = FindNext(Lookup);
			return retval;
		}

		public int FindNext(TElUniversalCertificateLookup Lookup)
		{
			int retval = Lookup.FindNext(this);
			return retval;
		}

		/// <summary>
		/// Starts the chain with Certificate and repeatedly adds the first stored certificate whose
		/// subject strictly equals the current issuer. Criteria 2 selects the subject test, and
		/// Options 3 sets the strict and all-must-match bits read by FindNext. A null certificate
		/// gives an empty chain.
		/// </summary>
		public TElX509CertificateChain BuildChain(TElX509Certificate Certificate)
		{
			TElX509CertificateChain retval = new TElX509CertificateChain(null);
			TElX509Certificate cur = Certificate;
			if (cur != null)
			{
				ArrayList checkedCerts = new ArrayList();
				object o;
				try
				{
					TElX509Certificate prev = cur;
					retval.Add(cur, true);
					checkedCerts.Add(cur);
					TElUniversalCertificateLookup lkp = new TElUniversalCertificateLookup(null);
					try
					{
						lkp.SubjectRDN.Assign(cur.IssuerRDN);
						lkp.Criteria = 2;
						lkp.Options = 3;
						int Index = FindFirst(lkp);
						while (Index != -1)
						{
							cur = this[Index];
							if (checkedCerts.IndexOf(cur) >= 0)
								break;
							if (cur != prev)
							{
								retval.Add(cur, true);
								checkedCerts.Add(cur);
							}
							prev = cur;
							lkp.SubjectRDN.Assign(cur.IssuerRDN);
							Index = FindFirst(lkp);
						}
					}
					finally
					{
						o = lkp;
						FreeAndNil(ref o);
						lkp = (TElUniversalCertificateLookup)o;
					}
				}
				finally
				{
					o = checkedCerts;
					FreeAndNil(ref o);
					checkedCerts = (ArrayList)o;
				}
			}
			return retval;
		}

		/// <summary>
		/// Delegates to the context at Index, which also sets Protected.
		/// </summary>
		public byte[] GetCertAttribute(int Index, byte[] AttrID, ref bool Protected, byte[] Default = null)
		{
			byte[] retval = ((TElUniversalCertStorageContext)(FCertContexts[Index])).GetAttribute(AttrID, ref Protected, Default);
			return retval;
		}
		public void SetCertAttribute(int Index, byte[] AttrID, byte[] AttrValue, bool Protected)
		{
			((TElUniversalCertStorageContext)(FCertContexts[Index])).SetAttribute(AttrID, AttrValue, Protected);
		}

		[System.Runtime.CompilerServices.IndexerName("Certificates")]
		public TElX509Certificate this[int Index] { get { return GetCertificate(Index); } }

		/// <summary>
		/// Returns the key ID that the context holds for the certificate at Index.
		/// </summary>
		public byte[] get_CertificateIDs(int Index) { return GetCertificateID(Index); }
		public int Count { get { return GetCertificateCount(); } }

		/// <summary>
		/// Gives the type and a factory for new instances; the single Instance is created in the
		/// static constructor.
		/// </summary>
		public new class MetaClass : TElUniversalKeyStorage.MetaClass
		{
			public static readonly TElUniversalCertStorage.MetaClass Instance;

			protected MetaClass() : base()
			{
			}

			public override Type ActualType()
			{
				return typeof(TElUniversalCertStorage);
			}

			public override object @new()
			{
				return new TElUniversalCertStorage();
			}

			static MetaClass()
			{
				Instance = new TElUniversalCertStorage.MetaClass();
			}
		}
		public override TElUniversalKeyStorage.MetaClass GetMetaClass() { return TElUniversalCertStorage.MetaClass.Instance; }
	}

	public class TElUniversalCertificateLookup : TElCertificateLookup
	{
		public TElUniversalCertificateLookup(Component AOwner) : base(AOwner)
		{
		}
		public TElUniversalCertificateLookup() : base()
		{
		}
		/// <summary>
		/// Scans from FLastIndex + 1 and returns the first matching index, or -1. Criteria bits: 1
		/// issuer, 2 subject, 4 validity, 8 public key algorithm, 16 signature algorithm, 32 key
		/// size, 64 authority key ID, 128 subject key ID, 256 key usage, 512 email, 1024 serial,
		/// 2048 public key hash, 4096 certificate hash. Option bit 2 makes any failed test skip the
		/// certificate, so every selected test must pass; without it one passing test is enough.
		/// </summary>
		protected internal int FindNext(TElUniversalCertStorage Storage)
		{
			int retval = -1;
			int Index = FLastIndex + 1;
			while (Index < Storage.Count)
			{
				// FLastIndex is set before the tests, so the next call resumes after this
				// certificate even when a test skips it.
				FLastIndex = Index;
				TElX509Certificate _cert = Storage[Index];
				bool flag = false;
				bool ok;
				// Index is advanced here, so continue moves on and the match position is Index -
				// 1.
				Index++;
				if ((FCriteria & 1) == 1)
				{
					// Option bit 4 compares names as strings; option bit 1 selects the strict
					// comparison over the nonstrict one.
					if ((FOptions & 4) == 4)
					{
						if ((FOptions & 1) == 1)
							ok = CompareRDNAsStrings(FIssuerRDN, _cert.IssuerRDN);
						else
							ok = NonstrictCompareRDNAsStrings(FIssuerRDN, _cert.IssuerRDN);
					}
					else if ((FOptions & 1) == 1)
						ok = CompareRDN(FIssuerRDN, _cert.IssuerRDN);
					else
						ok = NonstrictCompareRDN(FIssuerRDN, _cert.IssuerRDN);
					if (!ok && (FOptions & 2) == 2)
						continue;
					flag = flag || ok;
				}
				if ((FCriteria & 2) == 2)
				{
					if ((FOptions & 4) == 4)
					{
						if ((FOptions & 1) == 1)
							ok = CompareRDNAsStrings(FSubjectRDN, _cert.SubjectRDN);
						else
							ok = NonstrictCompareRDNAsStrings(FSubjectRDN, _cert.SubjectRDN);
					}
					else if ((FOptions & 1) == 1)
						ok = CompareRDN(FSubjectRDN, _cert.SubjectRDN);
					else
						ok = NonstrictCompareRDN(FSubjectRDN, _cert.SubjectRDN);
					if (!ok && (FOptions & 2) == 2)
						continue;
					flag = flag || ok;
				}
				if ((FCriteria & 4) == 4)
				{
					// Date modes: 1 ends by FValidFrom; 5 is valid at FValidFrom; 7 covers the
					// whole FValidFrom..FValidTo range; 6 starts at or after FValidFrom and ends
					// at or after FValidTo; 4 lies inside the range; 3 does not overlap the range;
					// 2 starts and ends at or after FValidTo. Any other mode passes.
					if (FDateLookupOptions == 1)
						ok = (_cert.ValidFrom <= FValidFrom) && (_cert.ValidTo <= FValidFrom);
					else if (FDateLookupOptions == 5)
						ok = (_cert.ValidFrom <= FValidFrom) && (_cert.ValidTo >= FValidFrom);
					else if (FDateLookupOptions == 7)
						ok = (_cert.ValidFrom <= FValidFrom) && (_cert.ValidTo >= FValidTo);
					else if (FDateLookupOptions == 6)
						ok = (_cert.ValidFrom >= FValidFrom) && (_cert.ValidTo >= FValidTo);
					else if (FDateLookupOptions == 4)
						ok = (_cert.ValidFrom >= FValidFrom) && (_cert.ValidTo <= FValidTo);
					else if (FDateLookupOptions == 3)
						ok = (_cert.ValidTo <= FValidFrom) || (_cert.ValidFrom >= FValidTo);
					else if (FDateLookupOptions == 2)
						ok = (_cert.ValidFrom >= FValidTo) && (_cert.ValidTo >= FValidTo);
					else
						ok = true;
					if (!ok && (FOptions & 2) == 2)
						continue;
					flag = flag || ok;
				}
				if ((FCriteria & 8) == 8)
				{
					ok = _cert.PublicKeyAlgorithm == FPublicKeyAlgorithm;
					if (!ok && (FOptions & 2) == 2)
						continue;
					flag = flag || ok;
				}
				if ((FCriteria & 16) == 16)
				{
					ok = _cert.SignatureAlgorithm == FSignatureAlgorithm;
					if (!ok && (FOptions & 2) == 2)
						continue;
					flag = flag || ok;
				}
				if ((FCriteria & 32) == 32)
				{
					// Bounds are inclusive; an unrecognised key size option fails the test.
					if (FKeySizeLookupOption == TSBKeySizeLookupOption.ksloSmaller)
						ok = _cert.GetPublicKeySize() <= FPublicKeySizeMax;
					else if (FKeySizeLookupOption == TSBKeySizeLookupOption.ksloGreater)
						ok = _cert.GetPublicKeySize() >= FPublicKeySizeMin;
					else if (FKeySizeLookupOption == TSBKeySizeLookupOption.ksloBetween)
						ok = _cert.GetPublicKeySize() <= FPublicKeySizeMax && _cert.GetPublicKeySize() >= FPublicKeySizeMin;
					else
						ok = false;
					if (!ok && (FOptions & 2) == 2)
						continue;
					flag = flag || ok;
				}
				if ((FCriteria & 64) == 64)
				{
					// The authority key ID is compared only when the certificate marks that
					// extension as included (bit 1).
					ok = (1 & _cert.Extensions.Included) == 1 && CompareContent(FAuthorityKeyIdentifier, _cert.Extensions.AuthorityKeyIdentifier.KeyIdentifier);
					if (!ok && (FOptions & 2) == 2)
						continue;
					flag = flag || ok;
				}
				if ((FCriteria & 128) == 128)
				{
					ok = (2 & _cert.Extensions.Included) == 2 && CompareContent(FSubjectKeyIdentifier, _cert.Extensions.SubjectKeyIdentifier.KeyIdentifier);
					if (!ok && (FOptions & 2) == 2)
						continue;
					flag = flag || ok;
				}
				if ((FCriteria & 256) == 256)
				{
					// Key usage lookup bit 1 requires every requested usage; otherwise any one
					// requested usage is enough. Example: FKeyUsage 1|4 needs both digital
					// signature and key encipherment in the first mode, and either one in the
					// second. Both modes need the key usage extension (bit 4).
					if ((FKeyUsageLookupOptions & 1) == 1)
						ok = ((4 & _cert.Extensions.Included) == 4 && ((FKeyUsage & 1) != 1 || _cert.Extensions.KeyUsage.DigitalSignature) &&
							((FKeyUsage & 2) != 2 || _cert.Extensions.KeyUsage.NonRepudiation) && ((FKeyUsage & 4) != 4 || _cert.Extensions.KeyUsage.KeyEncipherment) &&
							((FKeyUsage & 8) != 8 || _cert.Extensions.KeyUsage.DataEncipherment) && ((FKeyUsage & 16) != 16 || _cert.Extensions.KeyUsage.KeyAgreement) &&
							((FKeyUsage & 32) != 32 || _cert.Extensions.KeyUsage.KeyCertSign) && ((FKeyUsage & 64) != 64 || _cert.Extensions.KeyUsage.CRLSign) && ((FKeyUsage & 128) != 128 || _cert.Extensions.KeyUsage.EncipherOnly) &&
							((FKeyUsage & 256) != 256 || _cert.Extensions.KeyUsage.DecipherOnly)
						);
					else
						ok =
							(4 & _cert.Extensions.Included) == 4 && ((((FKeyUsage & 1) == 1 && _cert.Extensions.KeyUsage.DigitalSignature) ||
							((FKeyUsage & 2) == 2 && _cert.Extensions.KeyUsage.NonRepudiation) || ((FKeyUsage & 4) == 4 && _cert.Extensions.KeyUsage.KeyEncipherment) ||
							((FKeyUsage & 8) == 8 && _cert.Extensions.KeyUsage.DataEncipherment) || ((FKeyUsage & 16) == 16 && _cert.Extensions.KeyUsage.KeyAgreement) ||
							((FKeyUsage & 32) == 32 && _cert.Extensions.KeyUsage.KeyCertSign) || ((FKeyUsage & 64) == 64 && _cert.Extensions.KeyUsage.CRLSign) ||
							((FKeyUsage & 128) == 128 && _cert.Extensions.KeyUsage.EncipherOnly) || ((FKeyUsage & 256) == 256 && _cert.Extensions.KeyUsage.DecipherOnly)));
					if (!ok && (FOptions & 2) == 2)
						continue;
					flag = flag || ok;
				}
				if ((FCriteria & 512) == 512)
				{
					ok = false;
					TElByteArrayList list = new TElByteArrayList();
					// Subject email values are compared byte for byte with each lookup address.
					_cert.SubjectRDN.GetValuesByOID(SB_CERT_OID_EMAIL, list);
					int Tmp = list.Count - 1;
					int i = 0;
					if (i <= Tmp)
						do
						{
							int j2 = FEmailAddresses.Count - 1;
							int i2 = 0;
							if (i2 <= j2)
								do
								{
									if (CompareMem(BytesOfString(FEmailAddresses[i2]), list[i]))
									{
										ok = true;
										break;
									}
									i2++;
								} while (!(i2 == j2 + 1));
							i++;
						} while (!(i == Tmp + 1));
					// Subject alternative names are searched only when no subject email matched
					// and that extension is included (bit 64).
					if (!ok && (64 & _cert.Extensions.Included) == 64)
					{
						Tmp = _cert.Extensions.SubjectAlternativeName.Content.Count - 1;
						int i3 = 0;
						if (i3 <= Tmp)
							do
							{
								if ((!(_cert.Extensions.SubjectAlternativeName.Content[i3].RFC822Name is null) && _cert.Extensions.SubjectAlternativeName.Content[i3].RFC822Name.Length > 0))
								{
									int j2 = FEmailAddresses.Count - 1;
									int i2 = 0;
									if (i2 <= j2)
										do
										{
											if (CompareStr(_cert.Extensions.SubjectAlternativeName.Content[i3].RFC822Name, FEmailAddresses[i2]) == 0)
											{
												ok = true;
												break;
											}
											i2++;
										} while (!(i2 == j2 + 1));

									if (ok)
										break;
								}
								i3++;
							} while (!(i3 == Tmp + 1));
					}
					if (!ok && (FOptions & 2) == 2)
						continue;
					flag = flag || ok;
				}
				if ((FCriteria & 1024) == 1024)
				{
					ok = SerialNumberCorresponds(_cert, FSerialNumber);
					if (!ok && (FOptions & 2) == 2)
						continue;
					flag = flag || ok;
				}
				if ((FCriteria & 2048) == 2048)
				{
					// Hashes the public key blob, sized by the same two-call pattern as Add. When
					// DefaultExceptionHandler returns false, the exception is dropped and buf is
					// compared as it stands.
					byte[] buf = EmptyArray();
					try
					{
						TElHashFunction hasher = new TElHashFunction(FPublicKeyHashAlgorithm, (TElCustomCryptoProvider)null);
						try
						{
							int sz = 0;
							_cert.GetPublicKeyBlob(ref buf, ref sz);
							SetLength(ref buf, sz);
							_cert.GetPublicKeyBlob(ref buf, ref sz);
							hasher.Update(buf, 0, sz);
							buf = hasher.Finish();
						}
						finally
						{
							object o = hasher;
							FreeAndNil(ref o);
							hasher = (TElHashFunction)o;
						}
					}
					catch(Exception E)
					{
						if (DefaultExceptionHandler(E, InternalObjectID))
							throw;
					}
					ok = CompareContent(buf, FPublicKeyHash);
					if (!ok && (FOptions & 2) == 2)
						continue;
					flag = flag || ok;
				}
				if ((FCriteria & 4096) == 4096)
				{
					// Hashes the encoded certificate with FCertificateHashAlgorithm for comparison
					// with FCertificateHash.
					byte[] buf = EmptyArray();
					try
					{
						TElHashFunction hasher = new TElHashFunction(FCertificateHashAlgorithm, (TElCustomCryptoProvider)null);
						try
						{
							int sz = 0;
							_cert.SaveToBuffer(ref buf, ref sz);
							SetLength(ref buf, sz);
							_cert.SaveToBuffer(ref buf, ref sz);
							hasher.Update(buf, 0, sz);
							buf = hasher.Finish();
						}
						finally
						{
							object o = hasher;
							FreeAndNil(ref o);
							hasher = (TElHashFunction)o;
						}
					}
					catch (Exception E)
					{
						if (DefaultExceptionHandler(E, InternalObjectID))
							throw;
					}
					ok = CompareContent(buf, FCertificateHash);
					if (!ok && (FOptions & 2) == 2)
						continue;
					flag = flag || ok;
				}
				if (flag)
				{
					// Returns the position of the certificate just examined.
					retval = Index - 1;
					break;
				}
			}
			return retval;
		}
	}
	public class __Global
	{
		public const int ERROR_KS_MOD_CERTSTORAGE = 512;
		/// <summary>
		/// Add raises the key and certificate failure codes with their matching messages.
		/// </summary>
		public const int ERROR_KS_CERT_NOT_FOUND = 152065;
		public const int ERROR_KS_OBJECT_NOT_A_CERT = 152066;
		public const int ERROR_KS_FAILED_TO_ADD_KEY = 152067;
		public const int ERROR_KS_FAILED_TO_ADD_CERT = 152068;
		public const int ERROR_KS_UNSUPPORTED_CERT_ALGORITHM = 152069;

		public const String SCertNotFound = "Certificate with the provided ID not found in the storage";
		public const String SObjectNotACert = "Object is not a certificate";
		public const String SFailedToAddKey = "Failed to add key";
		public const String SFailedToAddCert = "Failed to add certificate";
	}
	/// <summary>
	/// Exposes the same constants under the name Unit.
	/// </summary>
	public class Unit : __Global
	{
	}
}
