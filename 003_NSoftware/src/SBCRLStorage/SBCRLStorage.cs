#region Using directives

using System;
using System.Collections;

using SBASN1;
using SBConstants;
using SBUtils;
using SBLDAPUtils;
using SBLDAPCommon;
using SBPKCS10;
using SBTypes;
using SBAltNames;
using SBX509;
using SBHTTP;
using SBPEM;
using SBSSLCommon;
using SBPKICommon;
using SBRDN;
using SBPKCS12;
using SBCustomCertStorage;
using SBMessageDigest;
using SBMD5;
using SBSHA1;
using SBSHA256;
using SBHMAC;
using SBPEMUtils;
using SBRSA;
using SBMIME;
using SBLists;
using SBCustomCryptoProvider;
using SBCryptoProvider;
using SBRandom;
using SBStrUtils;
using SBX509Ext;
using SBRSAPublicKeyContainer;
using SBDSAPublicKeyContainer;
using SBUTF16;
using SBBaseClasses;
using SBCryptoProvUtils;
using SBRSAUtils;
using SBDSAUtils;
using SBASN1Tree;
using SBPKIPUtils;
using SBRSAParameters;
using SBDSAParameters;
using SBUtil;
using SBTransmission;
using SBDSTU4145Params;
using SBDSTU4145PublicKeyContainer;
using SBBlowfish;
using SBKeyDerivation;
using SBCipher;
using SBSymmetricCrypto;
using SBSynchronization;
using SBCC;
using SBECCUtil;
using SBECCParameters;
using SBECCCommon;
using SBECC;
using SBCertValidation;
using SBDNUtil;
using SBZZCC;
using SBZZCP;
using SBCP;
using SBCPKI;
using SBECCPublicKeyContainer;
using SBSharedResource;
using SBASN1OBjectIdentifiers;
using SBSEDInterfaces;
using SBAEDInterfaces;
using SBTripleDES;
using SBPKCS8;
using SBDSTU4145CompatPublicKeyContainer;
using SBCMS;
using SBCRL;
using SBX509Utils;
using SBPKIST;
using SBMD2;
using SBCertSearch;
using SBCertHelpers;
using SBCertRequest;
using SBEventLog;
using SBConfig;
using SBDSAKeyBuilder;
using SBRSAKeyBuilder;
using SBCrypto;
using SBTIUtils;
using SBOCSPClient;
using SBSimple;
using SBPKIEnums;
using SBSharedResourceW;
using SBTSPClient;
using SBPDFStampPlugin;
using SBPDFCore;
using SBADB2C;
using SBCertNotifications;
using SBASN1BER;
using SBASNUtils;

#endregion

namespace SBCRLStorage {
	public class TElMemoryCRLStorage : TElCustomCRLStorage
	{
		/// <summary>
		/// Reader/writer lock behind BeginRead/EndRead and BeginWrite/EndWrite; Destroy frees it
		/// after Clear, so no lock call may follow Destroy.
		/// </summary>
		protected SBSharedResource.TElSharedResource FSharedResource;

		/// <summary>
		/// Owns every CRL it holds: Add stores a clone and Remove and Clear free the stored
		/// objects, so callers keep ownership of what they pass in.
		/// </summary>
		protected SBLists.ArrayList FList;

		protected override int GetCount(){
			int Result = 0;
			Result = FList.Count;
			return Result;
		}

		/// <summary>
		/// No lock is taken here; callers that iterate alongside writers should wrap the loop in
		/// BeginRead/EndRead. An out-of-range index throws from the list.
		/// </summary>
		public override SBCRL.TElAbstractCRL GetCRL(int Index){
			SBCRL.TElAbstractCRL Result = default(SBCRL.TElAbstractCRL);
			Result = FList[Index] as SBCRL.TElAbstractCRL;
			return Result;
		}

		public TElMemoryCRLStorage() {
			FList = new SBLists.ArrayList();
			FSharedResource = new SBSharedResource.TElSharedResource();
		}

		/// <summary>
		/// Clear must run while the list and lock still exist, since it frees each stored CRL under
		/// the write lock.
		/// </summary>
		public override void Destroy(){
			Clear();
			object Obj = FList;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FList = (SBLists.ArrayList)Obj;
			Obj = FSharedResource;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FSharedResource = (SBSharedResource.TElSharedResource)Obj;
			base.Destroy();
		}

		/// <summary>
		/// Called before read operation.
		/// </summary>
		public override void BeginRead(){
			FSharedResource.WaitToRead();
		}

		/// <summary>
		/// Called after read operation.
		/// </summary>
		public override void EndRead(){
			FSharedResource.Done();
		}

		/// <summary>
		/// Called before write operation.
		/// </summary>
		public override void BeginWrite(){
			FSharedResource.WaitToWrite();
		}

		/// <summary>
		/// Called after write operation.
		/// </summary>
		public override void EndWrite(){
			FSharedResource.Done();
		}

		/// <summary>
		/// Stores a clone, so later changes to the caller's CRL are not seen here. A null CRL adds
		/// nothing and returns 0, which is also a valid index.
		/// </summary>
		public override int Add(SBCRL.TElAbstractCRL CRL){
			int Result = 0;
			SBCRL.TElAbstractCRL FCRL = default(SBCRL.TElAbstractCRL);
			if (CRL == null) {
				return Result;
			}
			// The clone is made outside the lock to keep the write section short.
			FCRL = (SBCRL.TElAbstractCRL)CRL.Clone();
			try {
				BeginWrite();
				try {
					Result = FList.Add(FCRL);
				}
				finally
				{
					EndWrite();
				}
			}
			catch (System.Exception){
				// If the lock or the list add fails, the clone would be orphaned, so it is freed
				// before the exception is rethrown.
				object Obj = FCRL;
				SBUtils.__Global.FreeAndNil(ref Obj);
				FCRL = (SBCRL.TElAbstractCRL)Obj;
				throw;
			}
			return Result;
		}

		/// <summary>
		/// The CRL is freed before it leaves the list, so any reference obtained earlier through
		/// the indexer becomes invalid.
		/// </summary>
		public override void Remove(int Index){
			BeginWrite();
			try {
				(FList[Index] as SBCRL.TElAbstractCRL).Free();
				FList.RemoveAt(Index);
			}
			finally
			{
				EndWrite();
			}
		}

		/// <summary>
		/// Every stored CRL is freed, not just unlinked; references handed out by the indexer must
		/// not be used afterwards.
		/// </summary>
		public override void Clear(){
			BeginWrite();
			try {
				int i = 0;
				for (i = 0; i <= (FList.Count - 1); i++)
				{
					(FList[i] as SBCRL.TElAbstractCRL).Free();
				}
				FList.Clear();
			}
			finally
			{
				EndWrite();
			}
		}

		/// <summary>
		/// Takes the read lock directly rather than through BeginRead, so an override of BeginRead
		/// is not consulted here. Returns the first match by SameCRL with the flag set to true, or
		/// -1 when none matches.
		/// </summary>
		public override int IndexOf(SBCRL.TElAbstractCRL Crl){
			int Result = 0;
			int i = 0;
			Result = -1;
			FSharedResource.WaitToRead();
			try {
				for (i = 0; i <= (this.Count - 1); i++)
				{
					if (this[i].SameCRL(Crl, true)) {
						Result = i;
						break;
					}
				}
			}
			finally
			{
				FSharedResource.Done();
			}
			return Result;
		}

	} // class TElMemoryCRLStorage

	/// <summary>
	/// CRL store interface.
	/// </summary>
	public abstract class TElCustomCRLStorage : SBBaseClasses.TSBControlBase
	{
		/// <summary>
		/// When false, FindMatchingCRLs returns nothing and FindFirst returns -1; the cache
		/// subclass exposes this as Enabled.
		/// </summary>
		protected bool FEnabled;

		protected abstract int GetCount();

		public abstract SBCRL.TElAbstractCRL GetCRL(int Index);

		public abstract int Add(SBCRL.TElAbstractCRL CRL);

		public abstract void Remove(int Index);

		public abstract void Clear();

		public abstract int IndexOf(SBCRL.TElAbstractCRL Crl);

		public TElCustomCRLStorage(){
			FEnabled = true;
		}

		/// <summary>
		/// Called before read operation.
		/// </summary>
		public virtual void BeginRead(){
		}

		/// <summary>
		/// Called after read operation.
		/// </summary>
		public virtual void EndRead(){
		}

		/// <summary>
		/// Called before write operation.
		/// </summary>
		public virtual void BeginWrite(){
		}

		/// <summary>
		/// Called after write operation.
		/// </summary>
		public virtual void EndWrite(){
		}

		/// <summary>
		/// Appends matching CRLs to List without clearing it, and the added objects stay owned by
		/// this storage. DistributionPoint is dereferenced unconditionally, so it must not be null.
		/// </summary>
		public void FindMatchingCRLs(SBX509.TElX509Certificate Certificate, SBX509Ext.TElDistributionPoint DistributionPoint, SBLists.ArrayList List){
			int i = 0;
			int idx = 0;
			SBCRL.TElAbstractCRL CRL = default(SBCRL.TElAbstractCRL);
			bool Good = false;
			if (!FEnabled) {
				return;
			}
			BeginRead();
			try {
				for (i = 0; i <= (this.Count - 1); i++)
				{
					CRL = this[i];
					// When the distribution point names a CRL issuer, the CRL must come from that
					// directory name and carry an issuing distribution point; otherwise the CRL
					// issuer must equal the certificate issuer.
					if ((DistributionPoint.CRLIssuer != null) && ( DistributionPoint.CRLIssuer.Count > 0 )) {
						idx = DistributionPoint.CRLIssuer.FindNameByType(SBX509Ext.TSBGeneralName.gnDirectoryName, 0);
						Good = (idx != -1) && (SBRDN.__Global.CompareRDN(CRL.Issuer, DistributionPoint.CRLIssuer[idx].DirectoryName));
						Good = Good && ( CRL.Extensions.IssuingDistributionPoint != null );
					}
					else
					{
						Good = SBRDN.__Global.CompareRDN(Certificate.IssuerRDN, CRL.Issuer);
					}
					// Only CRLs whose issuing distribution point is not limited to attribute
					// certificates are narrowed further by the distribution point name.
					if (Good && ( CRL.Extensions.IssuingDistributionPoint != null ) && !CRL.Extensions.IssuingDistributionPoint.OnlyContainsAttributeCerts) {
						// Bit 1 of Included selects matching on the distribution point name;
						// without it the CRL issuer names are compared instead.
						if ( CRL.Extensions.IssuingDistributionPoint.DistributionPoint.Count > 0 && ((1 & DistributionPoint.Included) == 1) )  {
							Good = CRL.Extensions.IssuingDistributionPoint.DistributionPoint.HasCommon(DistributionPoint.Name);
						}
						else if ( CRL.Extensions.IssuingDistributionPoint.DistributionPoint.Count > 0 && !((1 & DistributionPoint.Included) == 1) )  {
							Good = CRL.Extensions.IssuingDistributionPoint.DistributionPoint.HasCommon(DistributionPoint.CRLIssuer);
						}
					}
					if (Good) {
						List.Add(CRL);
					}
				}
			}
			finally
			{
				EndRead();
			}
		}

		/// <summary>
		/// Resets the cursor so the search starts from index 0; FindNext continues from the last
		/// returned index.
		/// </summary>
		public int FindFirst(SBCRLStorage.TElCRLLookup Lookup){
			int Result = 0;
			if (!FEnabled) {
				Result = -1;
				return Result;
			}
			Lookup.FLastIndex = -1;
			Result = FindNext(Lookup);
			return Result;
		}

		public int FindNext(SBCRLStorage.TElCRLLookup Lookup){
			int Result = 0;
			Result = Lookup.FindNext(this);
			return Result;
		}

		/// <summary>
		/// Each target Add makes its own copy. The read lock is held for the whole loop, so Storage
		/// must not be this same instance, or the write lock would be requested inside the read
		/// lock.
		/// </summary>
		public void ExportTo(TElCustomCRLStorage Storage){
			int i = 0;
			BeginRead();
			try {
				for (i = 0; i <= (this.Count - 1); i++)
				{
					Storage.Add(this[i]);
				}
			}
			finally
			{
				EndRead();
			}
		}

			[System.Runtime.CompilerServices.IndexerName("CRLs")]
			public SBCRL.TElAbstractCRL this[int Index] {
				get { return GetCRL(Index);}
			}

		/// <summary>
		/// Returns the number of CRLs in the store.
		/// </summary>
		public int Count {
			get { return GetCount(); }} // property Count

	} // class TElCustomCRLStorage

	[SBTypes.PopulateAsyncMethods(true)]
	public abstract class TElCustomCRLRetriever : SBBaseClasses.TSBControlBase
	{
		/// <summary>
		/// Determines if the component supports the distribution point type and location.
		/// </summary>
		public abstract bool Supports(SBX509Ext.TSBGeneralName NameType, string Location);

		/// <summary>
		/// Returns a CRL for the given distribution point; the shown callers do not define who
		/// frees it.
		/// </summary>
		public abstract SBCRL.TElAbstractCRL GetCRL(SBX509.TElX509Certificate ACertificate, SBX509.TElX509Certificate CACertificate, SBX509Ext.TSBGeneralName NameType, string Location);

		protected TElCustomCRLRetriever() {
		}

		protected TElCustomCRLRetriever(string rtk) : base(rtk) { } 

	} // class TElCustomCRLRetriever

	/// <summary>
	/// CRL Manager component.
	/// </summary>
	public class TElCRLManager : SBBaseClasses.TSBDisposableBase
	{
		private SBLists.ArrayList FFactoryList;

		private TElCRLCacheStorage FCache;

		/// <summary>
		/// Mirrors FCache.Enabled; the setter keeps both in step, so setting the cache's Enabled
		/// directly lets them differ.
		/// </summary>
		private bool FUseCache;

		private void SetUseCache(bool Value){
			FUseCache = Value;
			FCache.Enabled = Value;
		}

		public TElCRLManager() {
			FCache = new TElCRLCacheStorage();
			FFactoryList = new SBLists.ArrayList();
			FUseCache = true;
		}

		public override void Destroy(){
			object Obj = FCache;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FCache = (TElCRLCacheStorage)Obj;
			Obj = FFactoryList;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FFactoryList = (SBLists.ArrayList)Obj;
			base.Destroy();
		}

		/// <summary>
		/// Removes every CRL whose NextUpdate is earlier than the local current time. The index
		/// only advances when nothing was removed, because RemoveAt shifts the next item into slot
		/// i.
		/// </summary>
		public void PurgeExpiredCRLs(){
			((SBCRLStorage.TElMemoryCRLStorage)FCache).BeginWrite();
			try {
				int i = 0;
				while (i < FCache.Count) {
					if (FCache[i].NextUpdate < System.DateTime.Now) {
						((SBCRLStorage.TElMemoryCRLStorage)FCache).Remove(i);
					}
					else
					{
						i++;
					}
				}
			}
			finally
			{
				((SBCRLStorage.TElMemoryCRLStorage)FCache).EndWrite();
			}
		}

		/// <summary>
		/// Duplicates are ignored, so a factory is registered at most once.
		/// </summary>
		public void RegisterCRLRetrieverFactory(TElCustomCRLRetrieverFactory Factory){
			if (FFactoryList.IndexOf(Factory) < 0) {
				FFactoryList.Add(Factory);
			}
		}

		public void UnregisterCRLRetrieverFactory(TElCustomCRLRetrieverFactory Factory){
			FFactoryList.Remove(Factory);
		}

		/// <summary>
		/// The first registered factory that supports the name type and location wins, so
		/// registration order sets priority. Returns null when no factory matches.
		/// </summary>
		public TElCustomCRLRetriever FindCRLRetriever(SBX509Ext.TSBGeneralName NameType, string Location, object Validator){
			TElCustomCRLRetriever Result = default(TElCustomCRLRetriever);
			int i = 0;
			TElCustomCRLRetrieverFactory Factory = default(TElCustomCRLRetrieverFactory);
			Result = null;
			for (i = 0; i <= (FFactoryList.Count - 1); i++)
			{
				Factory = FFactoryList[i] as TElCustomCRLRetrieverFactory;
				if (Factory.Supports(NameType, Location)) {
					Result = Factory.GetRetrieverInstance(Validator);
					break;
				}
			}
			return Result;
		}

		/// <summary>
		/// CRL cache.
		/// </summary>
		public TElCRLCacheStorage CRLCache {
			get { return FCache; }} // property CRLCache

		/// <summary>
		/// Defines whether sent CRLs should be stored in a local cache.
		/// </summary>
		public bool UseCache {
			get { return FUseCache; }
			set	{ 
				TElCRLManager svar = this;
				svar.SetUseCache(value);}
		} // property UseCache

	} // class TElCRLManager

	/// <summary>
	/// Memory based CRL cache storage.
	/// </summary>
	public class TElCRLCacheStorage : SBCRLStorage.TElMemoryCRLStorage
	{
		/// <summary>
		/// Keeps a single CRL per SameCRL identity: a stored one is replaced only when the new
		/// NextUpdate is later, keeping the newest. Returns the slot index, or -1 while disabled.
		/// </summary>
		public override int Add(SBCRL.TElAbstractCRL CRL){
			int Result = 0;
			int i = 0;
			SBCRL.TElAbstractCRL OldCRL = default(SBCRL.TElAbstractCRL);
			int idx = 0;
			SBCRL.TElAbstractCRL NewCRL = default(SBCRL.TElAbstractCRL);
			if (!FEnabled) {
				Result = -1;
				return Result;
			}
			idx = -1;
			BeginWrite();
			try {
				for (i = 0; i <= (this.Count - 1); i++)
				{
					OldCRL = this[i];
					if (OldCRL.SameCRL(CRL, false)) {
						if (OldCRL.NextUpdate < CRL.NextUpdate) {
							// Replacing in place at i keeps the indexes of the other entries
							// stable.
							FList.RemoveAt(i);
							object Obj = OldCRL;
							SBUtils.__Global.FreeAndNil(ref Obj);
							OldCRL = (SBCRL.TElAbstractCRL)Obj;
							NewCRL = (SBCRL.TElAbstractCRL)CRL.Clone();
							FList.Insert(i, NewCRL);
							Result = i;
						}
						// An equal or older incoming CRL is dropped, and the existing index is
						// still returned.
						idx = i;
						break;
					}
				}
				if (idx == -1) {
					NewCRL = (SBCRL.TElAbstractCRL)CRL.Clone();
					FList.Add(NewCRL);
					Result = FList.Count - 1;
				}
				else
				{
					Result = idx;
				}
			}
			finally
			{
				EndWrite();
			}
			return Result;
		}

		public bool Enabled {
			get { return FEnabled; }
			set { FEnabled = value; }} // property Enabled

	} // class TElCRLCacheStorage

	/// <summary>
	/// Abstract factory for creation of CRL retrievers.
	/// </summary>
	public abstract class TElCustomCRLRetrieverFactory
	{
		/// <summary>
		/// Determines if this factory can create retriever for specified distribution point
		/// NameType and Location.
		/// </summary>
		public abstract bool Supports(SBX509Ext.TSBGeneralName NameType, string Location);

		public abstract TElCustomCRLRetriever GetRetrieverInstance(object Validator);

		protected TElCustomCRLRetrieverFactory() {
		}
	} // class TElCustomCRLRetrieverFactory

	public class __Global
	{
		/// <summary>
		/// Certificate needs to contain the specified issuer.
		/// </summary>
		public const short clcIssuer = (short)( 1);

		/// <summary>
		/// Certificate needs to contain the specified distribution point.
		/// </summary>
		public const short clcDistributionPoint = (short)( 2);

		/// <summary>
		/// Certificate needs to contain the specified number.
		/// </summary>
		public const short clcNumber = (short)( 4);

		/// <summary>
		/// Certificate needs to contain the specified reasons.
		/// </summary>
		public const short clcReason = (short)( 8);

		/// <summary>
		/// Certificate needs to contain the specified authority key identifier.
		/// </summary>
		public const short clcAuthorityKeyIdentifier = (short)( 16);

		/// <summary>
		/// Certificate needs to contain a CRL extension for the specific base CRL number.
		/// </summary>
		public const short clcBaseCRLNumber = (short)( 32);

		/// <summary>
		/// Lookup specified value exactely, including order for DNs.
		/// </summary>
		public const short cloExactMatch = (short)( 1);

		/// <summary>
		/// Option bit 2; lookup options combine as flags with cloExactMatch.
		/// </summary>
		public const short cloMatchAll = (short)( 2);

		internal static TElCRLManager G_CRLManager = null;

		/// <summary>
		/// Lazily creates the shared manager. The outer null check avoids the lock on later calls,
		/// and InitializeCRLManager checks again under the lock so two threads cannot both create
		/// it.
		/// </summary>
		public static TElCRLManager CRLManagerAddRef(){
			TElCRLManager Result = default(TElCRLManager);
			if (G_CRLManager == null) {
				InitializeCRLManager();
			}
			Result = G_CRLManager;
			return Result;
		}

		/// <summary>
		/// Does nothing; the shared manager is registered as a global object when created and is
		/// not freed by this call.
		/// </summary>
		public static void CRLManagerRelease(){
		}

		internal static void InitializeCRLManager(){
			SBUtils.__Global.AcquireGlobalLock();
			try {
				if (G_CRLManager == null) {
					G_CRLManager = new TElCRLManager();
					SBUtils.__Global.RegisterGlobalObject(G_CRLManager);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseGlobalLock();
			}
		}

	} // class __Global

	public class Unit : __Global
	{
	} // class Unit

	/// <summary>
	/// This component is used to create CRL lookup criteria for a CRL storage.
	/// </summary>
	public class TElCRLLookup : SBBaseClasses.TSBControlBase
	{
		protected internal int FCriteria;

		protected internal short FOptions;

		protected internal SBRDN.TElRelativeDistinguishedName FIssuerRDN;

		protected internal SBX509Ext.TElGeneralName FDistributionPoint;

		protected internal byte[] FNumber;

		protected internal int FReasons;

		protected internal byte[] FAuthorityKeyIdentifier;

		protected internal byte[] FBaseCRLNumber;

		/// <summary>
		/// Cursor of the last returned index; -1 means the next search starts at 0. Changing
		/// Criteria resets it.
		/// </summary>
		protected internal int FLastIndex;

		/// <summary>
		/// Returns the indexes of CRLs, found by the Storage.
		/// </summary>
		protected internal virtual int FindNext(TElCustomCRLStorage Storage){
			int Result = 0;
			int i = 0;
			i = FLastIndex + 1;
			Result = -1;
			return Result;
		}

		protected internal void SetCriteria(int Value){
			FCriteria = Value;
			FLastIndex = -1;
		}

		/// <summary>
		/// Stores a copy so the caller's array can change without affecting the lookup.
		/// </summary>
		protected internal void SetNumber(byte[] V){
			FNumber = SBUtils.__Global.CloneArray( V );
		}

		protected internal void SetAuthorityKeyIdentifier(byte[] V){
			FAuthorityKeyIdentifier = SBUtils.__Global.CloneArray( V );
		}

		protected internal void SetBaseCRLNumber(byte[] V){
			FBaseCRLNumber = SBUtils.__Global.CloneArray( V );
		}

		/// <summary>
		/// AOwner is not used here. FIssuerRDN is created up front so IssuerRDN is never null until
		/// Destroy.
		/// </summary>
		public TElCRLLookup(SBBaseClasses.Component AOwner) {
			FLastIndex = -1;
			FIssuerRDN = new SBRDN.TElRelativeDistinguishedName();
		}

		public TElCRLLookup() : this((SBBaseClasses.Component)null){}

		public override void Destroy(){
			object Obj = FIssuerRDN;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FIssuerRDN = (SBRDN.TElRelativeDistinguishedName)Obj;
			base.Destroy();
		}

		/// <summary>
		/// Certificate can be lookuped by this issuer RDN.
		/// </summary>
		public SBRDN.TElRelativeDistinguishedName IssuerRDN {
			get { return FIssuerRDN; }} // property IssuerRDN

		/// <summary>
		/// Certificate can be lookuped by this distribution point.
		/// </summary>
		public SBX509Ext.TElGeneralName DistributionPoint {
			get { return FDistributionPoint; }} // property DistributionPoint

		/// <summary>
		/// Certificate can be lookuped by this CRL number.
		/// </summary>
		public byte[] Number {
			get { return FNumber; }
			set	{ 
				TElCRLLookup svar = this;
				svar.SetNumber(value);}
		} // property Number

		/// <summary>
		/// Certificate can be lookuped by these reasons.
		/// </summary>
		public int Reasons {
			get { return FReasons; }
			set { FReasons = value; }} // property Reasons

		/// <summary>
		/// Cetificate can be lookuped by this authority key identifier.
		/// </summary>
		public byte[] AuthorityKeyIdentifier {
			get { return FAuthorityKeyIdentifier; }
			set	{ 
				TElCRLLookup svar = this;
				svar.SetAuthorityKeyIdentifier(value);}
		} // property AuthorityKeyIdentifier

		/// <summary>
		/// Cetificate can be lookuped by this base CRL number.
		/// </summary>
		public byte[] BaseCRLNumber {
			get { return FBaseCRLNumber; }
			set	{ 
				TElCRLLookup svar = this;
				svar.SetBaseCRLNumber(value);}
		} // property BaseCRLNumber

		/// <summary>
		/// Specify CRL lookup criteria here.
		/// </summary>
		public int Criteria {
			get { return FCriteria; }
			set	{ 
				TElCRLLookup svar = this;
				svar.SetCriteria(value);}
		} // property Criteria

		/// <summary>
		/// Specify options for the CRL lookup here.
		/// </summary>
		public short Options {
			get { return FOptions; }
			set { FOptions = value; }} // property Options

	} // class TElCRLLookup

	/// <summary>
	/// Enumeration of CRL lookup criterions.
	/// </summary>
	internal static class TSBCRLLookupCriterion
	{
		public static int Value = 0;
	} // class TSBCRLLookupCriterion

	/// <summary>
	/// Enumeration of CRL lookup criteria.
	/// Used for some components in SecureBlackbox.
	/// </summary>
	internal static class TSBCRLLookupCriteria
	{
		public static int Value = 0;
	} // class TSBCRLLookupCriteria

	/// <summary>
	/// Enumeration of CRL lookup options.
	/// </summary>
	internal static class TSBCRLLookupOption
	{
		public static short Value = (short)( 0);
	} // class TSBCRLLookupOption

	/// <summary>
	/// Enumeration of CRL lookup options.
	/// </summary>
	internal static class TSBCRLLookupOptions
	{
		public static short Value = (short)( 0);
	} // class TSBCRLLookupOptions
} // namespace SBCRLStorage
