/*
 * Runs purpose-specific checks for S/MIME, TLS and timestamping before general chain validation,
 * and also manages the storage lists, the shared result cache, and the validator's settings and
 * events. Each Validate* method resets Validity to cvOk and Reason to 0, then checks name and/or
 * key usage on the leaf certificate; the S/MIME and TLS methods first load system storages when
 * UseSystemStorages is set. Each failure is reported through TriggerAfterValidation, and the
 * method returns at once unless the trigger sets its result flag to true. When it continues, the
 * pre-check outcome is saved and the chain is validated with Validate or InternalValidate; a
 * failed pre-check overrides the chain verdict, and the reason bits of both are OR-ed together.
 * The Add/Clear methods fill field-held lists of storages, CRL storages and copied OCSP responses,
 * and the two static methods lock the global certificate cache for writing while they clear or
 * prune it.
 */
using System;

using SBUtils;
using SBStrUtils;
using SBX509Ext;
using SBX509;
using SBTypes;
using SBRandom;


namespace SBCertValidator
{

	public partial class TElX509CertificateValidator: SBBaseClasses.TSBControlBase
	{
		/// <summary>
		/// Checks that the certificate can protect mail for EMailAddress, then validates its chain.
		/// Validity and Reason are overwritten at the start, not accumulated from the caller's
		/// values. Reason bit 512 marks an address mismatch and bit 1024 a key usage problem; these
		/// are OR-ed with the bits that chain validation produces.
		/// </summary>
		public void ValidateForSMIME(SBX509.TElX509Certificate Certificate, String  EMailAddress,
                                     SBCustomCertStorage.TElCustomCertStorage AdditionalCertificates, bool  CompleteChainValidation,
                                     DateTime  ValidityMoment, ref SBX509.TSBCertificateValidity  Validity, ref int  Reason)
{
  Validity = SBX509.TSBCertificateValidity.cvOk;
  Reason = 0;
  // SystemStoreFlags is a bit set: bit 1 loads the Windows storages and bit 2 the Apple storages,
  // while the .NET standard storages load whenever UseSystemStorages is true, whatever the flags.
  // Example: flags 3 loads all three, flags 0 only the .NET standard ones.
  if (UseSystemStorages && ((SystemStoreFlags & 1) == 1))
    InitializeWinStorages();
  if (UseSystemStorages && ((SystemStoreFlags & 2) == 2))
    InitializeAppleStorages();
  if (UseSystemStorages)
    InitializeNetStandardStorages();
  EMailAddress = SBStrUtils.__Global.StringToLower(SBStrUtils.__Global.StringTrim(EMailAddress));
  // A certificate for which CheckIfTrusted returns true skips the address and usage checks and
  // goes straight to chain validation.
  if (!CheckIfTrusted(Certificate))
  {
    // EmailOk stays true when no address is given, when the certificate lacks the
    // SubjectAlternativeName extension (the bit 64 tested before reading it), or when that
    // extension holds no RFC822 names; only the presence of at least one RFC822 name makes a match
    // required.
    bool  EmailOk = true;
    if (EMailAddress != "" && (Certificate.Extensions.Included & 64) == 64)
    {
      SBX509Ext.TElAlternativeNameExtension aname = Certificate.Extensions.SubjectAlternativeName;
      if (aname.Content.Count > 0)
      {
        int Index = 0;
        // Each pass asks FindNameByType for the next RFC822 name starting at Index and moves Index
        // one past the entry found, ending when it returns -1. Example: names [DNS, mail a, mail
        // b] with the address equal to b finds 1, mismatches, then finds 2 and matches.
        do
        {
          Index = aname.Content.FindNameByType(SBX509Ext.TSBGeneralName.gnRFC822Name, Index);
          if (Index != -1)
          {
            // Set false on every entry found, so once any RFC822 name exists only an exact match
            // sets it back to true before the break.
            EmailOk = false;
            String  s = aname.Content[Index].RFC822Name;
            s = SBStrUtils.__Global.StringToLower(SBStrUtils.__Global.StringTrim(s));
            if (s == EMailAddress)
            {
              EmailOk = true;
              break;
            }
            Index++;
          }
        }
        while (!(Index == -1));
      }
    }
    // Usage checks run only for an address that matched or was not required; a mismatch goes to
    // the bit 512 branch below instead.
    if (EmailOk)
    {
      bool SUCheck = false;
      // Bit 4 is the KeyUsage extension. Mail signing needs DigitalSignature or NonRepudiation,
      // and a KeyUsage with neither fails with bit 1024.
      if ((Certificate.Extensions.Included & 4) == 4)
      {
        if (!Certificate.Extensions.KeyUsage.DigitalSignature &&
              !Certificate.Extensions.KeyUsage.NonRepudiation)

        {
          Validity = SBX509.TSBCertificateValidity.cvInvalid;
          Reason = Reason | 1024;
          bool TriggerResult = false;
          TriggerAfterValidation(Certificate, null, ref Validity, ref Reason, ref TriggerResult);
          // Unless the after-validation trigger sets TriggerResult to true, the method returns
          // here with cvInvalid and no chain validation.
          if (!TriggerResult)
            return;
          // SUCheck skips the ExtendedKeyUsage test below, so the same certificate does not get a
          // second usage failure report.
          SUCheck = true;
        }
      }
      // Bit 2048 is the ExtendedKeyUsage extension; when present it must include EmailProtection.
      // A certificate with neither usage extension passes the usage step.
      if (!SUCheck && (Certificate.Extensions.Included & 2048) == 2048)
      {
        if (!Certificate.Extensions.ExtendedKeyUsage.EmailProtection)
        {
          Validity = SBX509.TSBCertificateValidity.cvInvalid;
          Reason = Reason | 1024;
          bool TriggerResult = false;
          TriggerAfterValidation(Certificate, null, ref Validity, ref Reason, ref TriggerResult);
          if (!TriggerResult)
            return;
        }
      }
    }
    // Reached only when at least one RFC822 name existed and none matched; reports bit 512.
    if (!EmailOk)
    {
      Validity = SBX509.TSBCertificateValidity.cvInvalid;
      Reason = Reason | 512;
      bool TriggerResult = false;
      TriggerAfterValidation(Certificate, null, ref Validity, ref Reason, ref TriggerResult);
      if (!TriggerResult)
        return;
    }
  }
  // Saves the pre-check verdict, because Validate receives the same ref variables and may replace
  // them.
  SBX509.TSBCertificateValidity PreValidity = Validity;
  int PreReason = Reason;
  Validate(Certificate, AdditionalCertificates, CompleteChainValidation, ValidityMoment, ref Validity, ref Reason);
  // A failed pre-check wins over the chain verdict, and the reason bits of both are kept. Example:
  // a pre-check reason of 512 with a chain reason of 0 ends as cvInvalid with 512. If the
  // pre-check passed, the chain result stands unchanged.
  if (PreValidity != SBX509.TSBCertificateValidity.cvOk)
  {
    Validity = PreValidity;
    Reason = Reason | PreReason;
  }
}

		/// <summary>
		/// Public TLS entry point. It passes InternalValidation false, so each call starts with an
		/// empty chain certificate list and cleared used validation info.
		/// </summary>
		public void  ValidateForSSL(SBX509.TElX509Certificate Certificate, String  DomainName, String  IPAddress,
                                    SBTypes.TSBHostRole HostRole, SBCustomCertStorage.TElCustomCertStorage AdditionalCertificates, bool  CompleteChainValidation,
                                    DateTime  ValidityMoment, ref SBX509.TSBCertificateValidity  Validity, ref int  Reason)
{
  ValidateForSSL(Certificate, DomainName, IPAddress, HostRole, AdditionalCertificates, CompleteChainValidation,
    ValidityMoment, false, ref Validity, ref Reason);
}

		/// <summary>
		/// Checks the certificate against the host name or IP address and the host role, then
		/// validates the chain. A name mismatch sets Reason bit 512 and a usage failure sets bit
		/// 1024; each is reported through TriggerAfterValidation before any chain work.
		/// </summary>
		public void  ValidateForSSL(SBX509.TElX509Certificate Certificate, String  DomainName, String  IPAddress,
                                        SBTypes.TSBHostRole HostRole, SBCustomCertStorage.TElCustomCertStorage AdditionalCertificates, bool  CompleteChainValidation,
                                        DateTime  ValidityMoment, bool  InternalValidation, ref SBX509.TSBCertificateValidity  Validity, ref int  Reason)
{
  FCurrentValidityMoment = ValidityMoment;
  Validity = SBX509.TSBCertificateValidity.cvOk;
  Reason = 0;
  if (UseSystemStorages && ((SystemStoreFlags & 1) == 1))
    InitializeWinStorages();
  if (UseSystemStorages && ((SystemStoreFlags & 2) == 2))
    InitializeAppleStorages();
  if (UseSystemStorages)
    InitializeNetStandardStorages();

  // DNSString is the ASCII (punycode) form of the trimmed name as given, not lowercased. Every
  // name comparison tries both it and the lowercased DomainName, so an internationalised host can
  // match a certificate that lists either form.
  String  DNSString = SBPunycode.__Global.ToASCII(SBStrUtils.__Global.StringTrim(DomainName));

  DomainName = SBStrUtils.__Global.StringToLower(SBStrUtils.__Global.StringTrim(DomainName));
  IPAddress = SBStrUtils.__Global.StringToLower(SBStrUtils.__Global.StringTrim(IPAddress));

  if (!CheckIfTrusted(Certificate))
  {
    // AltNameExists only says the SubjectAlternativeName extension (bit 64) is present; below, it
    // decides whether the subject common name is also consulted.
    bool  AltNameExists = (Certificate.Extensions.Included & 64) == 64;
    bool  DomainOk = false;
    if (AltNameExists)
    {
      SBX509Ext.TElAlternativeNameExtension aname = Certificate.Extensions.SubjectAlternativeName;
      if (aname.Content.Count > 0)
      {
        // DNS entries are tried only for a non-empty DomainName. Each is trimmed, lowercased and
        // matched with DomainNameMatchesCertSN, which also receives the
        // AllowedNestedSubdomainRoots list.
        if (!SBStrUtils.__Global.StringIsEmpty(DomainName))
        {
          int Index = 0;
          do
          {
            Index = aname.Content.FindNameByType(SBX509Ext.TSBGeneralName.gnDNSName, Index);
            if (Index != -1)
            {
              String  CertName = aname.Content[Index].DNSName;
              String  s = SBStrUtils.__Global.StringToLower(SBStrUtils.__Global.StringTrim(CertName));
              if (SBStrUtils.__Global.DomainNameMatchesCertSN(DomainName, s, FAllowedNestedSubdomainRoots) ||
                  SBStrUtils.__Global.DomainNameMatchesCertSN(DNSString, s, FAllowedNestedSubdomainRoots))
              {
                DomainOk = true;
                break;
              }
              Index++;
            }
          }
          while (!(Index == -1));
        }
        // IP entries are tried only when no DNS entry matched and an address was given. Both sides
        // are turned into octets and compared byte by byte. A given address that yields no octets
        // skips the loop, and a certificate entry that yields none is passed over.
        if (!DomainOk && !SBStrUtils.__Global.StringIsEmpty(IPAddress))
        {
          byte[] IP = SBX509Ext.__Global.IPAddressToOctets(IPAddress);
          if (IP != null && IP.Length != 0)
          {
            int Index = 0;
            while (true)
            {
              Index = aname.Content.FindNameByType(SBX509Ext.TSBGeneralName.gnIPAddress, Index);
              if (Index == -1)
                break;
              byte[] CertIP = SBX509Ext.__Global.IPAddressToOctets(aname.Content[Index].IpAddress);
              if (CertIP != null && CertIP.Length != 0)
              {
                DomainOk = SBUtils.__Global.CompareContent(IP, CertIP);
                // Each converted certificate array is released right after its comparison,
                // including on the match that ends the loop; the given address array is released
                // once the loop is done.
                SBUtils.__Global.ReleaseArray(ref CertIP);
                if (DomainOk)
                  break;
              }
              Index++;
            }
            SBUtils.__Global.ReleaseArray(ref IP);
          }
        }
      }
    }
    if ((!AltNameExists || !FSkipSubjectNameIfAltNameExists) && !DomainOk)
    {
      String  CertName = Certificate.SubjectName.CommonName;
      String  s = SBStrUtils.__Global.StringToLower(SBStrUtils.__Global.StringTrim(CertName));
      DomainOk = !SBStrUtils.__Global.StringIsEmpty(DomainName) && (SBStrUtils.__Global.DomainNameMatchesCertSN(DomainName, s, FAllowedNestedSubdomainRoots) ||
        SBStrUtils.__Global.DomainNameMatchesCertSN(DNSString, s, FAllowedNestedSubdomainRoots));
      // The common name is also read as an IP address literal and compared octet by octet with the
      // given address, for certificates that put an address in the CN.
      if (!DomainOk && !SBStrUtils.__Global.StringIsEmpty(IPAddress))
      {
        byte[] IP = SBX509Ext.__Global.IPAddressToOctets(IPAddress);
        if (IP != null && IP.Length != 0)
        {
          byte[] CertIP = SBX509Ext.__Global.IPAddressToOctets(CertName);
          if (CertIP != null && CertIP.Length != 0)
          {
            DomainOk = SBUtils.__Global.CompareContent(IP, CertIP);
            SBUtils.__Global.ReleaseArray(ref CertIP);
          }
          SBUtils.__Global.ReleaseArray(ref IP);
        }
      }
    }
    // Key usage is checked only after a name matched and while IgnoreSSLKeyUsage is false; a name
    // failure skips this block, so only bit 512 is reported for it.
    if (DomainOk && !FIgnoreSSLKeyUsage)
    {
      bool  UsageOk = false;
      // A certificate carrying neither KeyUsage (bit 4) nor ExtendedKeyUsage (bit 2048) fails the
      // usage check outright. If the trigger lets it continue, UsageOk is set, so the finer checks
      // below are skipped and no second failure is reported.
      bool  KUCheck = (Certificate.Extensions.Included & 4) == 4 ||
                        (Certificate.Extensions.Included & 2048) == 2048;
      if (!KUCheck)
      {
        Validity = SBX509.TSBCertificateValidity.cvInvalid;
        Reason = Reason | 1024;
        bool  TriggerResult = false;
        TriggerAfterValidation(Certificate, null, ref Validity, ref Reason, ref TriggerResult);
        if (!TriggerResult)
          return;
        UsageOk = true;
      }
      bool  DSUCheck = UsageOk;
      if (!UsageOk)
      {
        // The usage passes when KeyUsage grants DigitalSignature, when ExtendedKeyUsage is present
        // and grants ServerAuthentication for a server or both role, or when ExtendedKeyUsage
        // reports ClientAuthentication for a client or both role. Example: a server-role check of
        // a certificate whose KeyUsage lacks DigitalSignature but whose ExtendedKeyUsage has
        // ServerAuthentication passes.
        if ((Certificate.Extensions.Included & 4) == 4 &&
            Certificate.Extensions.KeyUsage.DigitalSignature)
        {
          DSUCheck = true;
        }

        if ((!DSUCheck &&
              (Certificate.Extensions.Included & 2048) == 2048 &&
              (HostRole == SBTypes.TSBHostRole.hrServer || HostRole == SBTypes.TSBHostRole.hrBoth) && Certificate.Extensions.ExtendedKeyUsage.ServerAuthentication) ||
            ((HostRole == SBTypes.TSBHostRole.hrClient || HostRole == SBTypes.TSBHostRole.hrBoth) &&
              Certificate.Extensions.ExtendedKeyUsage.ClientAuthentication))
        {
          DSUCheck = true;
        }
      }
      // Neither route granted the usage, so bit 1024 is reported.
      if (!UsageOk && !DSUCheck)
      {
          Validity = SBX509.TSBCertificateValidity.cvInvalid;
          Reason = Reason | 1024;
          bool  TriggerResult = false;
          TriggerAfterValidation(Certificate, null, ref Validity, ref Reason, ref TriggerResult);
          if (!TriggerResult)
            return;
      }
    }
    // No DNS name, IP entry or common name matched. This is also the outcome when both DomainName
    // and IPAddress are empty.
    if (!DomainOk)
    {
      Validity = SBX509.TSBCertificateValidity.cvInvalid;
      Reason = Reason | 512;
      bool  TriggerResult = false;
      TriggerAfterValidation(Certificate, null, ref Validity, ref Reason, ref TriggerResult);
      if (!TriggerResult)
        return;
    }
  }
  if (Validity == SBX509.TSBCertificateValidity.cvOk)
  {
    // Reached on every path that did not return; a failed name or usage check that the
    // after-validation handler allowed to continue keeps its cvInvalid and reason bits, which are
    // merged into the chain validation result below.
    Validity = SBX509.TSBCertificateValidity.cvOk;
    Reason = 0;
  }
  SBX509.TSBCertificateValidity PreValidity = Validity;
  int PreReason = Reason;
  // Only a call with InternalValidation false clears the chain certificate list and the used
  // validation info; with true, whatever they held before the call is kept.
  if (!InternalValidation)
  {
    FChainCertificates.Clear();
    ClearUsedValidationInfo();
  }
  SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
  FValidationStart = SBUtils.__Global.GetTickCount();
  // Unlike the S/MIME and timestamping methods, this calls InternalValidate directly, after its
  // own clearing and start-time setup.
  InternalValidate(Certificate, AdditionalCertificates, CompleteChainValidation, ValidityMoment, null, ref Validity, ref Reason);
  // Same merge as for S/MIME: a failed pre-check keeps cvInvalid and adds its bits to the chain
  // reasons.
  if (PreValidity != SBX509.TSBCertificateValidity.cvOk)
  {
    Validity = PreValidity;
    Reason = Reason | PreReason;
  }
}

		/// <summary>
		/// Checks that the certificate is meant only for timestamping, then validates its chain.
		/// Unlike the other two methods, it neither consults CheckIfTrusted nor loads system
		/// storages before the usage check.
		/// </summary>
		public void  ValidateForTimestamping(SBX509.TElX509Certificate Certificate, SBCustomCertStorage.TElCustomCertStorage AdditionalCertificates,
                                             bool  CompleteChainValidation, DateTime  ValidityMoment, ref SBX509.TSBCertificateValidity  Validity,
                                             ref int  Reason)
{
  Validity = SBX509.TSBCertificateValidity.cvOk;
  Reason = 0;

  // All four conditions must hold: KeyUsage present with DigitalSignature or NonRepudiation,
  // ExtendedKeyUsage present, exactly one extended usage, and that usage being TimeStamping.
  // Example: an ExtendedKeyUsage listing TimeStamping and ServerAuthentication has a count of 2
  // and fails with bit 1024, and so does a certificate with no KeyUsage extension.
  bool usageOk = (Certificate.Extensions.Included & 4) == 4
    && (Certificate.Extensions.KeyUsage.DigitalSignature || Certificate.Extensions.KeyUsage.NonRepudiation)
    && ((Certificate.Extensions.Included & 2048) == 2048
        && Certificate.Extensions.ExtendedKeyUsage.TotalUsageCount == 1
        && Certificate.Extensions.ExtendedKeyUsage.TimeStamping);

  if (!usageOk)
  {
    Validity = SBX509.TSBCertificateValidity.cvInvalid;
    Reason = Reason | 1024;
    bool  TriggerResult = false;
    TriggerAfterValidation(Certificate, null, ref Validity, ref Reason, ref TriggerResult);
    if (!TriggerResult)
      return;
  }
  SBX509.TSBCertificateValidity PreValidity = Validity;
  int PreReason = Reason;
  Validate(Certificate, AdditionalCertificates, CompleteChainValidation, ValidityMoment, ref Validity, ref Reason);
  if (PreValidity != SBX509.TSBCertificateValidity.cvOk)
  {
    Validity = PreValidity;
    Reason = Reason | PreReason;
  }
}

		/// <summary>
		/// Adds a storage to the trusted list. A null storage, or one IndexOf already finds, is
		/// ignored, so each storage appears at most once.
		/// </summary>
		public void  AddTrustedCertificates(SBCustomCertStorage.TElCustomCertStorage Storage)
		{
			if (Storage != null && FTrustedCertificates.IndexOf(Storage) == -1)
				FTrustedCertificates.Add(Storage);
		}

		/// <summary>
		/// Removes the storage if it is listed; a null or unlisted storage leaves the list
		/// unchanged.
		/// </summary>
		public void  RemoveTrustedCertificates(SBCustomCertStorage.TElCustomCertStorage Storage)
		{
			int i = FTrustedCertificates.IndexOf(Storage);
			if (i >= 0 && Storage != null)
				FTrustedCertificates.RemoveAt(i);
		}

		public void  ClearTrustedCertificates()
		{
			FTrustedCertificates.Clear();
		}

		/// <summary>
		/// Same null and duplicate rules as for trusted storages, applied to the blocked storage
		/// list.
		/// </summary>
		public void  AddBlockedCertificates(SBCustomCertStorage.TElCustomCertStorage Storage)
		{
			if (Storage != null && FBlockedCertificates.IndexOf(Storage) == -1)
				FBlockedCertificates.Add(Storage);
		}

		public void  ClearBlockedCertificates()
		{
			FBlockedCertificates.Clear();
		}

		/// <summary>
		/// Same null and duplicate rules, applied to the list of known certificate storages.
		/// </summary>
		public void  AddKnownCertificates(SBCustomCertStorage.TElCustomCertStorage Storage)
		{
			if (Storage != null && FKnownCertificates.IndexOf(Storage) == -1)
				FKnownCertificates.Add(Storage);
		}

		public void  ClearKnownCertificates()
		{
			FKnownCertificates.Clear();
		}

		/// <summary>
		/// Same null and duplicate rules, applied to the list of known CRL storages.
		/// </summary>
		public void  AddKnownCRLs(SBCRLStorage.TElCustomCRLStorage Storage)
		{
			if (Storage != null && FKnownCRLs.IndexOf(Storage) == -1)
				FKnownCRLs.Add(Storage);
		}

		public void  ClearKnownCRLs()
		{
			FKnownCRLs.Clear();
		}

		/// <summary>
		/// Stores a new TElOCSPResponse that Assign fills from the given one, not the caller's
		/// object. The list owns these instances and ClearKnownOCSPResponses frees them; repeated
		/// responses are not filtered.
		/// </summary>
		public void  AddKnownOCSPResponses(SBOCSPClient.TElOCSPResponse Response)
		{
			SBOCSPClient.TElOCSPResponse EmptyResp = new SBOCSPClient.TElOCSPResponse();
			EmptyResp.Assign(Response);
            FKnownOCSPResponses.Add(EmptyResp);
		}

		public void  ClearKnownOCSPResponses()
		{
			// Frees each response object created when it was added, before dropping the
			// references.
			for (int i = 0; i < FKnownOCSPResponses.Count; i++)
				(FKnownOCSPResponses[i] as SBOCSPClient.TElOCSPResponse).Free();
			FKnownOCSPResponses.Clear();
		}

		/// <summary>
		/// Clears the cache returned by the global accessor rather than an instance field, so the
		/// effect is not tied to one validator. The try/finally makes sure EndWrite runs even if
		/// Clear throws.
		/// </summary>
		public static void  ResetCertificateCache()
		{
			TElCacheCertStorage Cache = __Global.GetCertificateCache();
			Cache.BeginWrite();
			try
			{
				Cache.Clear();
			}
			finally
			{
				Cache.EndWrite();
			}
		}

		/// <summary>
		/// Drops cached validation results older than CacheValidityTime milliseconds as of
		/// ClearMoment, then drops certificates left with no results, all under one write lock.
		/// </summary>
		public static void  ClearOutdatedCacheRecords(System.DateTime  ClearMoment, int  CacheValidityTime)
		{
			TElCacheCertStorage Cache = __Global.GetCertificateCache();
			Cache.BeginWrite();
			try
			{
				// The early return on an empty cache still runs the finally block, so EndWrite
				// always pairs with BeginWrite.
				if (Cache.Count == 0)
					return ;
				// Both loops run from the end, so removing entry i or j does not shift the entries
				// still to be visited.
				for (int i = Cache.Count - 1; i >= 0; i--)
                {
                    TElX509CachedCertificate cachedCert = Cache[i] as TElX509CachedCertificate;
                    if (cachedCert.ValidationResultCount > 0)
                    {
                        for (int j = cachedCert.ValidationResultCount - 1; j >= 0; j--)
                        {
                            TElX509CertificateValidationResult result = cachedCert[j];
                            // A result is stale when ClearMoment is strictly later than
                            // LastValidatedTime plus CacheValidityTime. Example: a result
                            // validated at 12:00:00 with 60000 ms is kept at 12:01:00 exactly and
                            // removed at 12:01:00.001.
                            if (SBUtils.__Global.DateTimeCompare(ClearMoment, SBUtils.__Global.DateTimeAddMillis( result.LastValidatedTime, CacheValidityTime)) > 0)
                            {
                                cachedCert.RemoveValidationResult(j);
                            }
                        }
                    }
                    // Runs for every entry, so a cached certificate that had no results to begin
                    // with is removed as well.
                    if (cachedCert.GetValidationResultCount() == 0)
                        ((SBCustomCertStorage.TElMemoryCertStorage)Cache).Remove(i);
                }
			}
			finally
			{
				Cache.EndWrite();
			}
		}

		//public properties

		public SBCustomCertStorage.TElMemoryCertStorage UsedCertificates
		{
			// Returns the field's storage object itself, not a snapshot, so callers see its
			// contents as the validator changes them.
			get
			{

				return FUsedCertificates;
			}
		}

		public SBCRLStorage.TElMemoryCRLStorage UsedCRLs
		{
			get
			{

				return FUsedCRLs;
			}
		}

		public SBLists.ArrayList UsedOCSPResponses
		{
			// Returns the live list held in the field; changes made through it affect the
			// validator's own list.
			get
			{
				return FUsedOCSPResponses;
			}
		}

		public SBCustomCertStorage.TElCustomCertStorage WinStorageTrust
		{
			get
			{
				return FWinStorageTrust;
			}
		}

		public SBCustomCertStorage.TElCustomCertStorage WinStorageCA
		{
			get
			{
				return FWinStorageCA;
			}
		}

		public SBCustomCertStorage.TElCustomCertStorage WinStorageBlocked
		{
			get
			{
				return FWinStorageBlocked;
			}
		}

        public TElX509CertificateValidatorLogger Logger
        {
            get
            {
                return FLogger;
            }

            // Replaces the logger reference; InternalLogger below exposes only a getter.
            set
            {
                FLogger = value;
            }
        }

        public TElX509CertificateValidatorLogger InternalLogger
        {
            get
            {
                return FInternalLogger;
            }
        }

        public SBCustomCertStorage.TElCustomCertStorage AppleStorageCA
        {
            get
            {
                return FAppleStorageCA;
            }
        }

        public SBCustomCertStorage.TElCustomCertStorage AppleStorageTrust
        {
            get
            {
                return FAppleStorageTrust;
            }
        }

        public SBCustomCertStorage.TElCustomCertStorage NetStdStorageTrust
        {
            get
            {
                return FNetStdStorageTrust;
            }
        }

        public SBCustomCertStorage.TElCustomCertStorage NetStdStorageCA
        {
            get
            {
                return FNetStdStorageCA;
            }
        }

        public SBCustomCertStorage.TElCustomCertStorage NetStdStorageBlocked
        {
            get
            {
                return FNetStdStorageBlocked;
            }
        }

        public SBStringList.TElStringList KnownCTLs
		{
			get
			{
				return FKnownCTLs;
			}
		}

		public bool UseMicrosoftCTL
		{
			get
			{
				return FUseMicrosoftCTL;
			}
			set
			{
				FUseMicrosoftCTL = value;
			}
		}

        public SBStringList.TElStringList IgnoredCAURLList
        {
            get
            {
                return FIgnoredCAURLList;
            }
        }

        public bool UseOCSPAlgorithmFallback
        {
            get
            {
                return FUseOCSPAlgorithmFallback;
            }
            set
            {
                FUseOCSPAlgorithmFallback = value;
            }
        }

        public SBStringList.TElStringList AllowedNestedSubdomainRoots
        {
            // This list is passed to every DomainNameMatchesCertSN call in ValidateForSSL, so
            // changing its contents changes how certificate names are matched.
            get
            {
                return FAllowedNestedSubdomainRoots;
            }
        }

        public bool IgnoreSystemTrust
        {
            get
            {
                return FIgnoreSystemTrust;
            }

            set
            {
                FIgnoreSystemTrust = value;
            }
        }

        public bool UseSystemStorages
        {
            // Read at the start of ValidateForSMIME and ValidateForSSL to decide whether any
            // system storages are loaded.
            get
            {
                return FUseSystemStorages;
            }

            set
            {
                FUseSystemStorages = value;
            }
        }

        public int SystemStoreFlags
        {
            // Bit 1 selects the Windows storages and bit 2 the Apple storages; no other bits are
            // tested in this file.
            get
            {
                return FSystemStoreFlags;
            }

            set
            {
                FSystemStoreFlags = value;
            }
        }

        public bool CheckCRL
        {
            get
            {
                return FCheckCRL;
            }

            set
            {
                FCheckCRL = value;
            }
        }

        public bool CheckOCSP
        {
            get
            {
                return FCheckOCSP;
            }

            set
            {
                FCheckOCSP = value;
            }
        }

        public bool CheckStrongAlgorithmForTrusted
        {
            get
            {
                return FCheckStrongAlgorithmForTrusted;
            }

            set
            {
                FCheckStrongAlgorithmForTrusted = value;
            }
        }

        public bool CheckValidityPeriodForTrusted
        {
            get
            {
                return FCheckValidityPeriodForTrusted;
            }

            set
            {
                FCheckValidityPeriodForTrusted = value;
            }
        }

        public bool IgnoreCAKeyUsage
        {
            get
            {
                return FIgnoreCAKeyUsage;
            }

            set
            {
                FIgnoreCAKeyUsage = value;
            }
        }

        public bool IgnoreRevocationKeyUsage
        {
            get
            {
                return FIgnoreRevocationKeyUsage;
            }

            set
            {
                FIgnoreRevocationKeyUsage = value;
            }
        }

        public bool IgnoreSSLKeyUsage
        {
            // When true, ValidateForSSL skips the whole key usage step after a name match, so bit
            // 1024 is never set there.
            get
            {
                return FIgnoreSSLKeyUsage;
            }

            set
            {
                FIgnoreSSLKeyUsage = value;
            }
        }

        public bool IgnoreBadOCSPChains
        {
            get
            {
                return FIgnoreBadOCSPChains;
            }

            set
            {
                FIgnoreBadOCSPChains = value;
            }
        }

        public bool IgnoreCABasicConstraints
        {
            get
            {
                return FIgnoreCABasicConstraints;
            }

            set
            {
                FIgnoreCABasicConstraints = value;
            }
        }

        public bool IgnoreCANameConstraints
        {
            get
            {
                return FIgnoreCANameConstraints;
            }

            set
            {
                FIgnoreCANameConstraints = value;
            }
        }

        public bool IgnoreCRLIssuerKeyID
        {
            get
            {
                return FIgnoreCRLIssuerKeyID;
            }

            set
            {
                FIgnoreCRLIssuerKeyID = value;
            }
        }

        public bool IgnoreCertIssuerKeyID
        {
            get
            {
                return FIgnoreCertIssuerKeyID;
            }

            set
            {
                FIgnoreCertIssuerKeyID = value;
            }
        }

        public bool IgnoreOCSPNoCheckExtension
        {
            get
            {
                return FIgnoreOCSPNoCheckExtension;
            }

            set
            {
                FIgnoreOCSPNoCheckExtension = value;
            }
        }

        public bool MandatoryCRLCheck
        {
            get
            {
                return FMandatoryCRLCheck;
            }

            set
            {
                FMandatoryCRLCheck = value;
            }
        }

        public bool MandatoryOCSPCheck
        {
            get
            {
                return FMandatoryOCSPCheck;
            }

            set
            {
                FMandatoryOCSPCheck = value;
            }
        }

        public bool MandatoryRevocationCheck
        {
            get
            {
                return FMandatoryRevocationCheck;
            }

            set
            {
                FMandatoryRevocationCheck = value;
            }
        }

        public bool ValidateInvalidCertificates
        {
            get
            {
                return FValidateInvalidCertificates;
            }

            set
            {
                FValidateInvalidCertificates = value;
            }
        }

        public bool ForceCompleteChainValidationForTrusted
        {
            get
            {
                return FForceCompleteChainValidationForTrusted;
            }

            set
            {
                FForceCompleteChainValidationForTrusted = value;
            }
        }

        public bool ForceRevocationCheckForRoot
        {
            get
            {
                return FForceRevocationCheckForRoot;
            }

            set
            {
                FForceRevocationCheckForRoot = value;
            }
        }

        public bool OfflineMode
        {
            get
            {
                return FOfflineMode;
            }

            set
            {
                FOfflineMode = value;
            }
        }

        public int RevocationMomentGracePeriod
        {
            get
            {
                return FRevocationMomentGracePeriod;
            }

            set
            {
                FRevocationMomentGracePeriod = value;
            }
        }

        public bool ImplicitlyTrustSelfSignedCertificates
        {
            get
            {
                return FImplicitlyTrustSelfSignedCertificates;
            }

            set
            {
                FImplicitlyTrustSelfSignedCertificates = value;
            }
        }

        public bool PromoteLongOCSPResponses
        {
            get
            {
                return FPromoteLongOCSPResponses;
            }

            set
            {
                FPromoteLongOCSPResponses = value;
            }
        }

        public TSBX509RevocationCheckPreference RevocationCheckPreference
        {
            get
            {
                return FRevocationCheckPreference;
            }

            set
            {
                FRevocationCheckPreference = value;
            }
        }

        public bool LookupCRLByNameIfDPNotPresent
        {
            get
            {
                return FLookupCRLByNameIfDPNotPresent;
            }

            set
            {
                FLookupCRLByNameIfDPNotPresent = value;
            }
        }

        public bool SkipSubjectNameIfAltNameExists
        {
            // When true and a SubjectAlternativeName extension exists, ValidateForSSL never falls
            // back to the subject common name, even if no alt name matched.
            get
            {
                return FSkipSubjectNameIfAltNameExists;
            }

            set
            {
                FSkipSubjectNameIfAltNameExists = value;
            }
        }

        public TSBWeakAlgorithmHandlingMode WeakAlgorithmHandlingMode
        {
            get
            {
                return FWeakAlgorithmHandlingMode;
            }

            set
            {
                FWeakAlgorithmHandlingMode = value;
            }
        }

        public TSBX509CrossCertificationValidationStrategy CrossCertificationValidationStrategy
        {
            get
            {
                return FCrossCertificationValidationStrategy;
            }

            set
            {
                FCrossCertificationValidationStrategy = value;
            }
        }

        public int CacheValidityTime
        {
            // Instance setting; ClearOutdatedCacheRecords is static, does not read it, and takes
            // its own validity time argument.
            get
            {
                return FCacheValidityTime;
            }

            set
            {
                FCacheValidityTime = value;
            }
        }
	
		public bool CacheValidationResults
		{
			get
			{
				return FCacheValidationResults;
			}

			set
			{
				FCacheValidationResults = value;
			}
		}

		public int MaxValidationTime
		{
			get
			{
				return FMaxValidationTime;
			}

			set
			{
				FMaxValidationTime = value;
			}
		}

		// events

		public event TSBCRLNeededEvent OnCRLNeeded
		{
			// Each add combines the new handler into the stored multicast delegate and casts the
			// result back to the event type; every event below follows the same pattern.
			add
			{
				FOnCRLNeeded = System.Delegate.Combine(FOnCRLNeeded, value) as TSBCRLNeededEvent;
			}
			// Delegate.Remove drops the last occurrence of the handler. It leaves the field
			// unchanged if the handler was never added, and sets it to null when the last handler
			// goes.
			remove
			{
				FOnCRLNeeded = System.Delegate.Remove(FOnCRLNeeded, value) as TSBCRLNeededEvent;
			}
		}

		public event TSBCRLRetrievedEvent OnCRLRetrieved
		{
			add
			{
				FOnCRLRetrieved = System.Delegate.Combine(FOnCRLRetrieved, value) as TSBCRLRetrievedEvent;
			}
			remove
			{
				FOnCRLRetrieved = System.Delegate.Remove(FOnCRLRetrieved, value) as TSBCRLRetrievedEvent;
			}
		}

		public event TSBBeforeCRLRetrieverUseEvent OnBeforeCRLRetrieverUse
		{
			add
			{
				FOnBeforeCRLRetrieverUse = System.Delegate.Combine(FOnBeforeCRLRetrieverUse, value) as TSBBeforeCRLRetrieverUseEvent;
			}
			remove
			{
				FOnBeforeCRLRetrieverUse = System.Delegate.Remove(FOnBeforeCRLRetrieverUse, value) as TSBBeforeCRLRetrieverUseEvent;
			}
		}

		public event TSBBeforeCertificateRetrieverUseEvent OnBeforeCertificateRetrieverUse
		{
			add
			{
				FOnBeforeCertificateRetrieverUse = System.Delegate.Combine(FOnBeforeCertificateRetrieverUse, value) as TSBBeforeCertificateRetrieverUseEvent;
			}
			remove
			{
				FOnBeforeCertificateRetrieverUse = System.Delegate.Remove(FOnBeforeCertificateRetrieverUse, value) as TSBBeforeCertificateRetrieverUseEvent;
			}
		}

		public event TSBCACertificateRetrievedEvent OnCACertificateRetrieved
		{
			add
			{
				FOnCACertificateRetrieved = System.Delegate.Combine(FOnCACertificateRetrieved, value) as TSBCACertificateRetrievedEvent;
			}
			remove
			{
				FOnCACertificateRetrieved = System.Delegate.Remove(FOnCACertificateRetrieved, value) as TSBCACertificateRetrievedEvent;
			}
		}

		public event TSBBeforeOCSPClientUseEvent OnBeforeOCSPClientUse
		{
			add
			{
				FOnBeforeOCSPClientUse = System.Delegate.Combine(FOnBeforeOCSPClientUse, value) as TSBBeforeOCSPClientUseEvent;
			}
			remove
			{
				FOnBeforeOCSPClientUse = System.Delegate.Remove(FOnBeforeOCSPClientUse, value) as TSBBeforeOCSPClientUseEvent;
			}
		}

		public event TSBBeforeCertificateProcessingEvent OnBeforeCertificateProcessing
		{
			add
			{
				FOnBeforeCertificateProcessing = System.Delegate.Combine(FOnBeforeCertificateProcessing, value) as TSBBeforeCertificateProcessingEvent;
			}
			remove
			{
				FOnBeforeCertificateProcessing = System.Delegate.Remove(FOnBeforeCertificateProcessing, value) as TSBBeforeCertificateProcessingEvent;
			}
		}

		public event TSBAfterCertificateProcessingEvent OnAfterCertificateProcessing
		{
			add
			{
				FOnAfterCertificateProcessing = System.Delegate.Combine(FOnAfterCertificateProcessing, value) as TSBAfterCertificateProcessingEvent;
			}
			remove
			{
				FOnAfterCertificateProcessing = System.Delegate.Remove(FOnAfterCertificateProcessing, value) as TSBAfterCertificateProcessingEvent;
			}
		}

		public event TSBBeforeCertificateValidationEvent OnBeforeCertificateValidation
		{
			add
			{
				FOnBeforeCertificateValidation = System.Delegate.Combine(FOnBeforeCertificateValidation, value) as TSBBeforeCertificateValidationEvent;
			}
			remove
			{
				FOnBeforeCertificateValidation = System.Delegate.Remove(FOnBeforeCertificateValidation, value) as TSBBeforeCertificateValidationEvent;
			}
		}

		public event TSBAfterCertificateValidationEvent OnAfterCertificateValidation
		{
			// Handlers are called in the order they were added, as with any multicast delegate
			// built by Combine.
			add
			{
				FOnAfterCertificateValidation = System.Delegate.Combine(FOnAfterCertificateValidation, value) as TSBAfterCertificateValidationEvent;
			}
			remove
			{
				FOnAfterCertificateValidation = System.Delegate.Remove(FOnAfterCertificateValidation, value) as TSBAfterCertificateValidationEvent;
			}
		}

		public event TSBCACertificateNeededEvent OnCACertificateNeeded
		{
			add
			{
				FOnCACertificateNeeded = System.Delegate.Combine(FOnCACertificateNeeded, value) as TSBCACertificateNeededEvent;
			}
			remove
			{
				FOnCACertificateNeeded = System.Delegate.Remove(FOnCACertificateNeeded, value) as TSBCACertificateNeededEvent;
			}
		}

		public event TSBCACertificateFoundEvent OnCACertificateFound
		{
			add
			{
				FOnCACertificateFound = System.Delegate.Combine(FOnCACertificateFound, value) as TSBCACertificateFoundEvent;
			}
			remove
			{
				FOnCACertificateFound = System.Delegate.Remove(FOnCACertificateFound, value) as TSBCACertificateFoundEvent;
			}
		}

		public event TSBAfterCRLUseEvent OnAfterCRLUse
		{
			add
			{
				FOnAfterCRLUse = System.Delegate.Combine(FOnAfterCRLUse, value) as TSBAfterCRLUseEvent;
			}
			remove
			{
				FOnAfterCRLUse = System.Delegate.Remove(FOnAfterCRLUse, value) as TSBAfterCRLUseEvent;
			}
		}

		/// <summary>
		/// A handler added twice is called twice and needs two removals, as for every event here.
		/// </summary>
		public event TSBAfterOCSPResponseUseEvent OnAfterOCSPResponseUse
		{
			add
			{
				FOnAfterOCSPResponseUse = System.Delegate.Combine(FOnAfterOCSPResponseUse, value) as TSBAfterOCSPResponseUseEvent;
			}
			remove
			{
				FOnAfterOCSPResponseUse = System.Delegate.Remove(FOnAfterOCSPResponseUse, value) as TSBAfterOCSPResponseUseEvent;
			}
		}

	}
}
