/*
 * Defines a set of TLS extension objects, SSL error types, a certificate-handler base class and an
 * in-memory session ticket store. The OID filter extension turns its filter list into
 * length-prefixed bytes. The certificate-type request keeps a list with one byte per type and
 * returns copies of it. The client certificate URL extension and the ticket manager each own a
 * list of entry objects, which they free in Remove/Clear and before the list itself in Destroy.
 * Ticket info objects work out expiry and age from the tick count saved at creation. The error
 * classes only pass their constructor arguments up to the base class.
 */
using System;

namespace SBSSLCommon {
	/// <summary>
	/// Extension whose payload is built from an RDN-style list of (OID, value) pairs held in
	/// FFilters.
	/// </summary>
	public class TElOIDFiltersSSLExtension : TElCustomSSLExtension {
		/// <summary>
		/// Owned by this instance: created in the constructor, emptied by Clear, freed in Destroy.
		/// </summary>
		protected SBRDN.TElRelativeDistinguishedName FFilters;

		/// <summary>
		/// Left empty on purpose, so the extension type stays fixed at the value GetExtensionType
		/// returns.
		/// </summary>
		protected override void SetExtensionType(int Value) {

		}

		protected override int GetExtensionType() {
			return 48;
		}

		/// <summary>
		/// Builds the payload. Each filter becomes a one-byte OID length, the OID bytes, a two-byte
		/// big-endian value length and the value bytes. All the entries are joined and a two-byte
		/// big-endian total length is put in front. Example: one filter with a 3-byte OID and a
		/// 2-byte value gives an 8-byte entry, so the result is 00 08 followed by those 8 bytes, 10
		/// bytes in all.
		/// </summary>
		protected override byte[] GetExtensionData() {
			byte[] entry;
			int index;
			byte[] result;
			int length;
			result = default(byte[]);
			SBUtils.__Global.SetLength(ref result, 0);
			int last = FFilters.Count - 1;
			index = 0;
			// The loop idiom raises last by one and runs a do-while until index reaches it, so it
			// visits 0..Count-1 and is skipped entirely when there are no filters.
			if (index <= last) {
				last += 1;
				do {
					// A null value counts as length 0, so its entry still gets a 00 00
					// value-length field.
					length = FFilters[index] != null ? FFilters[index].Length : 0;
					int oidLength;
					byte[] oid;
					oid = FFilters.get_OIDs(index);
					if (oid != null) {
						oidLength = oid.Length;
					} else {
						oidLength = 0;
					}
					entry = SBUtils.__Global.SBConcatArrays((byte)oidLength, FFilters.get_OIDs(index), SBUtils.__Global.SBConcatArrays((byte)(length >> 8 & 255), (byte)(length & 255), FFilters[index]));
					result = SBUtils.__Global.SBConcatArrays(result, entry);
					index += 1;
				} while (index != last);
			}
			if (result != null) {
				length = result.Length;
			} else {
				length = 0;
			}
			// With no filters, result is empty here and the method returns just the two bytes 00
			// 00.
			result = SBUtils.__Global.SBConcatArrays((byte)(length >> 8 & 255), (byte)(length & 255), result);
			return result;
		}

		protected override bool GetSupportedByTLS10() {
			return false;
		}

		protected override bool GetSupportedByTLS13() {
			return true;
		}

		protected override bool GetTLS13AllowedInHelloRetryRequest() {
			return false;
		}

		protected override TSBSSLExtensionDisposition GetTLS13Disposition() {
			return TSBSSLExtensionDisposition.tedCertificateRequest;
		}

		protected override int GetTLS13SupportedDispositions() {
			return 16;
		}

		public TElOIDFiltersSSLExtension()
			: base() {
			FFilters = new SBRDN.TElRelativeDistinguishedName();
		}

		/// <summary>
		/// FreeAndNil takes an object by ref, so the field goes through an object local and the
		/// nulled value is cast back into the field.
		/// </summary>
		public override void Destroy() {
			object filters;
			filters = FFilters;
			SBUtils.__Global.FreeAndNil(ref filters);
			FFilters = (SBRDN.TElRelativeDistinguishedName)filters;
			base.Destroy();
		}

		public override void Clear() {
			base.Clear();
			FFilters.Clear();
		}

		/// <summary>
		/// Only another TElOIDFiltersSSLExtension is accepted. Any other type raises EConvertError
		/// before anything is changed. The local filters are cleared before copying, so the
		/// source's list replaces them rather than being added to them.
		/// </summary>
		public override void Assign(TElCustomSSLExtension Source) {
			if (!(Source is TElOIDFiltersSSLExtension)) {
				throw new SBBaseClasses.EConvertError("Invalid object type");
			}
			base.Assign(Source);
			FFilters.Clear();
			FFilters.Assign((Source as TElOIDFiltersSSLExtension).FFilters);
		}

		public SBRDN.TElRelativeDistinguishedName Filters {
			get {
				return FFilters;
			}
		}
	}

	/// <summary>
	/// Server-side SSL error type. Each constructor passes its arguments unchanged to the matching
	/// EElSSLError constructor.
	/// </summary>
	public class EElSecureServerError : EElSSLError {
		public EElSecureServerError(string AMessage) : base(AMessage) {
		}

		public EElSecureServerError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) {
		}

		public EElSecureServerError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {
		}

		public EElSecureServerError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) {
		}

		public EElSecureServerError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {
		}

		public EElSecureServerError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {
		}

		public EElSecureServerError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {
		}

		public EElSecureServerError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
		}

		public EElSecureServerError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
		}

		public EElSecureServerError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
		}

		public EElSecureServerError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
		}

		public EElSecureServerError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
		}

		public EElSecureServerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
		}

		public EElSecureServerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {
		}

		public EElSecureServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
		}

		public EElSecureServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
		}

		public EElSecureServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
		}

		public EElSecureServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
		}

		public EElSecureServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
		}
	}

	/// <summary>
	/// Base SSL error type. Each constructor forwards to the matching ESecureBlackboxError
	/// overload: message only, error code, supplementary code, inner exception, or a format string
	/// with up to four string/int parameters.
	/// </summary>
	public class EElSSLError : SBBaseClasses.ESecureBlackboxError {
		public EElSSLError(string AMessage) : base(AMessage) {
		}

		public EElSSLError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) {
		}

		public EElSSLError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {
		}

		public EElSSLError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) {
		}

		public EElSSLError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {
		}

		public EElSSLError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {
		}

		public EElSSLError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {
		}

		public EElSSLError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
		}

		public EElSSLError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
		}

		public EElSSLError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
		}

		public EElSSLError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
		}

		public EElSSLError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
		}

		public EElSSLError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
		}

		public EElSSLError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {
		}

		public EElSSLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
		}

		public EElSSLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
		}

		public EElSSLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
		}

		public EElSSLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
		}

		public EElSSLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
		}
	}

	/// <summary>
	/// Extension that holds a chain type and a list of TElSSLCertURL entries. The list owns the
	/// entries and frees them when they are removed or cleared.
	/// </summary>
	public class TElClientCertURLsSSLExtension : TElCustomSSLExtension {
		private TSBCertChainType FChainType;
		/// <summary>
		/// Holds TElSSLCertURL objects that Add creates. The casts in GetURL, Remove and Clear rely
		/// on nothing else being stored here.
		/// </summary>
		private SBLists.ArrayList FURLs;

		private int GetCount() {
			return FURLs.Count;
		}

		/// <summary>
		/// The as-cast returns null for a non-TElSSLCertURL item. An index outside 0..Count-1 is
		/// passed straight to the list.
		/// </summary>
		public TElSSLCertURL GetURL(int Index) {
			return FURLs[Index] as TElSSLCertURL;
		}

		protected override void SetExtensionType(int Value) {

		}

		protected override int GetExtensionType() {
			return 2;
		}

		/// <summary>
		/// Only forwards the bytes to the base class. No URL entries are read out of them here.
		/// </summary>
		protected override void SetExtensionData(byte[] Value) {
			base.SetExtensionData(Value);
		}

		/// <summary>
		/// Always returns an empty array, whatever URLs or chain type are set.
		/// </summary>
		protected override byte[] GetExtensionData() {
			return SBUtils.__Global.EmptyArray();
		}

		protected override bool GetSupportedByTLS10() {
			return true;
		}

		protected override bool GetSupportedByTLS13() {
			return true;
		}

		protected override bool GetTLS13AllowedInHelloRetryRequest() {
			return false;
		}

		protected override TSBSSLExtensionDisposition GetTLS13Disposition() {
			return TSBSSLExtensionDisposition.tedUnknown;
		}

		protected override int GetTLS13SupportedDispositions() {
			return 0;
		}

		/// <summary>
		/// A new instance starts with no URLs and the cctIndividualCerts chain type.
		/// </summary>
		public TElClientCertURLsSSLExtension()
			: base() {
			FURLs = new SBLists.ArrayList();
			FChainType = TSBCertChainType.cctIndividualCerts;
		}

		/// <summary>
		/// Clear runs first so every entry is freed while the list still exists. Then the list
		/// itself is freed.
		/// </summary>
		public override void Destroy() {
			Clear();
			object urls;
			urls = FURLs;
			SBUtils.__Global.FreeAndNil(ref urls);
			FURLs = (SBLists.ArrayList)urls;
			base.Destroy();
		}

		/// <summary>
		/// Rejects other extension types with EConvertError. It then copies the chain type and, for
		/// each source entry, calls Add and copies FURL, Hash and FPrivateKey into the new entry
		/// field by field.
		/// </summary>
		public override void Assign(TElCustomSSLExtension Source) {
			if (!(Source is TElClientCertURLsSSLExtension)) {
				throw new SBBaseClasses.EConvertError("Invalid object type");
			}
			base.Assign(Source);
			TElClientCertURLsSSLExtension source = Source as TElClientCertURLsSSLExtension;
			FChainType = source.FChainType;
			int added;
			int index;
			int last = source.Count - 1;
			index = 0;
			if (index <= last) {
				last += 1;
				do {
					added = Add();
					this[added].FURL = source[index].FURL;
					this[added].Hash = source[index].Hash;
					this[added].FPrivateKey = source[index].FPrivateKey;
					index += 1;
				} while (index != last);
			}
		}

		/// <summary>
		/// Returns the list index of the new, empty entry. Callers such as Assign use it to fill
		/// the entry in through the indexer.
		/// </summary>
		public int Add() {
			return FURLs.Add(new TElSSLCertURL());
		}

		/// <summary>
		/// Frees the entry before removing its slot, so the list never keeps a freed object.
		/// </summary>
		public void Remove(int Index) {
			(FURLs[Index] as TElSSLCertURL).Free();
			FURLs.RemoveAt(Index);
		}

		/// <summary>
		/// Frees every entry in index order, then empties the list. Freeing must happen first,
		/// because after FURLs.Clear the entries can no longer be reached.
		/// </summary>
		public override void Clear() {
			base.Clear();
			int index;
			int last = FURLs.Count - 1;
			index = 0;
			if (index <= last) {
				last += 1;
				do {
					(FURLs[index] as TElSSLCertURL).Free();
					index += 1;
				} while (index != last);
			}
			FURLs.Clear();
		}

		public TSBCertChainType ChainType {
			get {
				return FChainType;
			}
			set {
				FChainType = value;
			}
		}

		/// <summary>
		/// The IndexerName attribute exposes this indexer to other .NET languages under the name
		/// URLs. Access is read-only and goes through GetURL.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("URLs")]
		public TElSSLCertURL this[int Index] {
			get {
				return GetURL(Index);
			}
		}

		public int Count {
			get {
				return GetCount();
			}
		}
	}

	/// <summary>
	/// Abstract base for certificate-type handlers. Subclasses supply key counts, certificate data,
	/// remote certificate validation and key material. The base keeps the key index and the
	/// container it is registered with.
	/// </summary>
	public abstract class TElSSLCertificateTypeHandler : SBBaseClasses.TSBComponentBase {
		/// <summary>
		/// Plain storage for KeyIndex; no range check is applied against KeyCount here.
		/// </summary>
		protected internal int FKeyIndex;
		/// <summary>
		/// Changed only through SetSSLClass, which keeps the container's registration in step with
		/// this field.
		/// </summary>
		protected internal IElSSLCertificateHandlerContainer FSSLClass;

		protected internal abstract int GetKeyCount();

		public abstract SBSSLConstants.TElSSLCertificateType GetCertificateType();

		public abstract int GetDataForRemote(int CipherSuite, TSBKeyExchangeAlgorithm KeyExchange, ref byte[] Data, int Optional);

		public abstract bool ValidateRemoteCert(byte[] Data, int Optional);

		public abstract void GetRemoteKeyMaterial(byte[] Data, int KeyType, ref int PKType, ref int KeyAlgorithm, ref SBCustomCrypto.TElKeyMaterial KeyMaterial);

		public abstract SBCustomCrypto.TElKeyMaterial GetKeyMaterial();

		public abstract int GetPublicKeySize();

		public abstract int GetPublicKeyAlgorithm();

		/// <summary>
		/// Keeps the registration in step on both sides: the handler removes itself from the old
		/// container and adds itself to the new one. Comparing as object gives a reference check,
		/// so assigning the same container again does nothing and does not register twice.
		/// Assigning null only unregisters.
		/// </summary>
		protected internal void SetSSLClass(IElSSLCertificateHandlerContainer Value) {
			if ((object)FSSLClass != (object)Value) {
				if (FSSLClass != null) {
					FSSLClass.RemoveCertTypeHandler(this);
				}
				FSSLClass = Value;
				if (FSSLClass != null) {
					FSSLClass.AddCertTypeHandler(this);
				}
			}
		}

		public int KeyIndex {
			get {
				return FKeyIndex;
			}
			set {
				FKeyIndex = value;
			}
		}

		public int KeyCount {
			get {
				return GetKeyCount();
			}
		}

		public IElSSLCertificateHandlerContainer SSLClass {
			get {
				return FSSLClass;
			}
			set {
				SetSSLClass(value);
			}
		}

		protected TElSSLCertificateTypeHandler()
			: base() {
		}

		protected TElSSLCertificateTypeHandler(string rtk)
			: base(rtk) {
		}
	}

	/// <summary>
	/// Ordered store of session tickets. The list owns its TElSSLSessionTicketInfo items: they are
	/// created here and freed in RemoveTicket and Clear.
	/// </summary>
	public class TElSSLSessionTicketManager : SBBaseClasses.TSBDisposableBase {
		protected internal SBLists.ArrayList FTickets;

		protected internal TElSSLSessionTicketInfo GetTicket(int Index) {
			return FTickets[Index] as TElSSLSessionTicketInfo;
		}

		protected internal int GetCount() {
			return FTickets.Count;
		}

		public TElSSLSessionTicketManager() : base() {
			FTickets = new SBLists.ArrayList();
		}

		/// <summary>
		/// Frees every ticket through Clear before the list object itself is freed.
		/// </summary>
		public override void Destroy() {
			Clear();
			object tickets;
			tickets = FTickets;
			SBUtils.__Global.FreeAndNil(ref tickets);
			FTickets = (SBLists.ArrayList)tickets;
			base.Destroy();
		}

		/// <summary>
		/// Replaces the contents with copies of the source tickets. If copying or adding one ticket
		/// throws, the error goes to the debug dumper when one is active, the partial copy is freed
		/// and the loop moves on. That ticket is then missing, and no exception reaches the caller.
		/// </summary>
		public void Assign(TElSSLSessionTicketManager Source) {
			int index;
			TElSSLSessionTicketInfo info;
			Clear();
			int last = Source.Count - 1;
			index = 0;
			if (index <= last) {
				last += 1;
				do {
					info = new TElSSLSessionTicketInfo();
					try {
						info.Assign(Source.GetTicket(index));
						FTickets.Add(info);
					}
					catch (Exception ex) {
						if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0) {
							SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSLCommon", "SBSSLCommon", "TElSSLSessionTicketManager", "Assign", ex);
						}
						object obj;
						obj = info;
						SBUtils.__Global.FreeAndNil(ref obj);
						info = (TElSSLSessionTicketInfo)obj;
					}
					index += 1;
				} while (index != last);
			}
		}

		/// <summary>
		/// Short form: no session info object, and FreeOnRelease set to false.
		/// </summary>
		public int AddTicket(uint TicketLifetime, uint TicketAgeAdd, byte[] Nonce, byte[] Ticket, byte[] Key, int HashAlgorithm, short CipherSuite, string ServerName) {
			return AddTicket(TicketLifetime, TicketAgeAdd, Nonce, Ticket, Key, HashAlgorithm, CipherSuite, ServerName, null, false);
		}

		/// <summary>
		/// Copies the nonce, ticket and key arrays, so later changes to the caller's arrays do not
		/// affect the stored ticket. Stamps FCreated with the current tick count, which the age and
		/// expiry checks measure from. Returns the new list index.
		/// </summary>
		public int AddTicket(uint TicketLifetime, uint TicketAgeAdd, byte[] Nonce, byte[] Ticket, byte[] Key, int HashAlgorithm, short CipherSuite, string ServerName, object SessInfo, bool FreeOnRelease) {
			TElSSLSessionTicketInfo info = new TElSSLSessionTicketInfo();
			info.FTicketLifetime = TicketLifetime;
			info.FTicketAgeAdd = TicketAgeAdd;
			info.FTicketNonce = SBUtils.__Global.CloneArray(Nonce);
			info.FTicket = SBUtils.__Global.CloneArray(Ticket);
			info.FKey = SBUtils.__Global.CloneArray(Key);
			info.FHashAlgorithm = HashAlgorithm;
			info.FCipherSuite = CipherSuite;
			info.FServerName = ServerName;
			info.FCreated = SBUtils.__Global.GetTickCount();
			info.FSessInfo = SessInfo;
			info.FFreeOnRelease = FreeOnRelease;
			return FTickets.Add(info);
		}

		/// <summary>
		/// The finally block removes the slot even if freeing the ticket throws, so the list never
		/// holds a freed or half-freed item.
		/// </summary>
		public void RemoveTicket(int Index) {
			try {
				TElSSLSessionTicketInfo info = FTickets[Index] as TElSSLSessionTicketInfo;
				object obj;
				obj = info;
				SBUtils.__Global.FreeAndNil(ref obj);
				info = (TElSSLSessionTicketInfo)obj;
			}
			finally {
				FTickets.RemoveAt(Index);
			}
		}

		/// <summary>
		/// Frees each ticket. The finally block empties the list even if one of the frees throws.
		/// </summary>
		public void Clear() {
			try {
				int index;
				TElSSLSessionTicketInfo info;
				int last = FTickets.Count - 1;
				index = 0;
				if (index <= last) {
					last += 1;
					do {
						info = FTickets[index] as TElSSLSessionTicketInfo;
						object obj;
						obj = info;
						SBUtils.__Global.FreeAndNil(ref obj);
						info = (TElSSLSessionTicketInfo)obj;
						index += 1;
					} while (index != last);
				}
			}
			finally {
				FTickets.Clear();
			}
		}

		/// <summary>
		/// Read-only access by position, exposed to other .NET languages under the name Tickets.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Tickets")]
		public TElSSLSessionTicketInfo this[int Index] {
			get {
				return GetTicket(Index);
			}
		}

		public int Count {
			get {
				return GetCount();
			}
		}
	}

	/// <summary>
	/// One stored ticket: its lifetime, age-add value, nonce, ticket bytes, key, hash and cipher
	/// suite IDs, server name and an optional session object, plus the tick count at creation.
	/// </summary>
	public class TElSSLSessionTicketInfo : SBBaseClasses.TSBDisposableBase {
		/// <summary>
		/// Tick count saved when the ticket was added. Zero on a new instance, and it is copied as
		/// is by Assign.
		/// </summary>
		protected internal uint FCreated;
		protected internal uint FTicketLifetime;
		protected internal uint FTicketAgeAdd;
		protected internal byte[] FTicketNonce;
		protected internal byte[] FTicket;
		protected internal byte[] FKey;
		protected internal int FHashAlgorithm;
		protected internal short FCipherSuite;
		protected internal string FServerName;
		/// <summary>
		/// Kept and copied by reference only. Assign shares the same object between both tickets.
		/// </summary>
		protected internal object FSessInfo;
		protected internal bool FFreeOnRelease;

		/// <summary>
		/// A lifetime of 0 always counts as expired. Otherwise the ticket is expired once the ticks
		/// elapsed since FCreated exceed the lifetime times 1000. Example: a lifetime of 7200
		/// expires after more than 7,200,000 ticks.
		/// </summary>
		protected internal bool GetExpired() {
			uint now = SBUtils.__Global.GetTickCount();
			bool expired = FTicketLifetime != 0u ? SBUtils.__Global.TickDiff(FCreated, now) > FTicketLifetime * 1000u : true;
			return expired;
		}

		/// <summary>
		/// Returns int.MaxValue when there is no lifetime, so an unset ticket looks infinitely old.
		/// Otherwise it returns the elapsed ticks cast to int.
		/// </summary>
		protected internal int GetAge() {
			int age;
			if (FTicketLifetime == 0u) {
				age = int.MaxValue;
			}
			else {
				age = (int)SBUtils.__Global.TickDiff(FCreated, SBUtils.__Global.GetTickCount());
			}
			return age;
		}

		/// <summary>
		/// Adds FTicketAgeAdd to the elapsed ticks in uint arithmetic, which wraps modulo 2^32
		/// under C#'s default unchecked context. Example: 5000 elapsed plus 4294967000 gives 4704.
		/// </summary>
		protected internal int GetObfuscatedAge() {
			uint elapsed = SBUtils.__Global.TickDiff(FCreated, SBUtils.__Global.GetTickCount());
			return (int)(elapsed + FTicketAgeAdd);
		}

		/// <summary>
		/// Fields start empty or zero, and HashAlgorithm starts at 32767. Because the lifetime
		/// starts at 0, a new instance reports Expired until TicketLifetime is set.
		/// </summary>
		public TElSSLSessionTicketInfo() {
			FCreated = 0u;
			FTicketLifetime = 0u;
			FTicketAgeAdd = 0u;
			FTicketNonce = SBUtils.__Global.EmptyArray();
			FTicket = SBUtils.__Global.EmptyArray();
			FKey = SBUtils.__Global.EmptyArray();
			FHashAlgorithm = 32767;
			FCipherSuite = 0;
			FServerName = "";
			FSessInfo = null;
			FFreeOnRelease = false;
		}

		/// <summary>
		/// Makes an independent copy of the byte arrays. Creation time, numbers and server name are
		/// copied directly, and the session object reference is shared.
		/// </summary>
		public void Assign(TElSSLSessionTicketInfo Source) {
			FCreated = Source.FCreated;
			FTicketLifetime = Source.FTicketLifetime;
			FTicketAgeAdd = Source.FTicketAgeAdd;
			FTicketNonce = SBUtils.__Global.CloneArray(Source.FTicketNonce);
			FTicket = SBUtils.__Global.CloneArray(Source.FTicket);
			FKey = SBUtils.__Global.CloneArray(Source.FKey);
			FHashAlgorithm = Source.FHashAlgorithm;
			FCipherSuite = Source.FCipherSuite;
			FServerName = Source.FServerName;
			FSessInfo = Source.FSessInfo;
			FFreeOnRelease = Source.FFreeOnRelease;
		}

		/// <summary>
		/// Returns the stored array itself, not a copy, so changes made by a caller show up in the
		/// ticket.
		/// </summary>
		public byte[] Ticket {
			get {
				return FTicket;
			}
		}

		public byte[] Key {
			get {
				return FKey;
			}
		}

		public int HashAlgorithm {
			get {
				return FHashAlgorithm;
			}
		}

		public short CipherSuite {
			get {
				return FCipherSuite;
			}
		}

		public bool Expired {
			get {
				return GetExpired();
			}
		}

		public int Age {
			get {
				return GetAge();
			}
		}

		public int ObfuscatedAge {
			get {
				return GetObfuscatedAge();
			}
		}

		public uint Created {
			get {
				return FCreated;
			}
		}

		/// <summary>
		/// The only settable timing value. Changing it changes the results of Expired and Age right
		/// away, since both read it on every call.
		/// </summary>
		public uint TicketLifetime {
			get {
				return FTicketLifetime;
			}
			set {
				FTicketLifetime = value;
			}
		}

		public uint TicketAgeAdd {
			get {
				return FTicketAgeAdd;
			}
		}

		public object SessionInfo {
			get {
				return FSessInfo;
			}
			set {
				FSessInfo = value;
			}
		}

		public bool FreeOnRelease {
			get {
				return FFreeOnRelease;
			}
		}
	}

	/// <summary>
	/// Extension that stores a list of certificate types, one byte per type. The raw extension data
	/// is that same list of bytes.
	/// </summary>
	public class TElCertificateTypeRequest : TElCustomSSLExtension {
		private byte[] FCertTypes;

		/// <summary>
		/// Only the upper bound is checked. Index &gt;= count raises EElSSLError, while a negative
		/// index reaches the array access and raises the runtime's IndexOutOfRangeException.
		/// </summary>
		public SBSSLConstants.TElSSLCertificateType GetCertType(int Index) {
			int count;
			if (FCertTypes != null) {
				count = FCertTypes.Length;
			} else {
				count = 0;
			}
			if (Index >= count) {
				throw new EElSSLError("Certificate type number out of index!");
			}
			return (SBSSLConstants.TElSSLCertificateType)FCertTypes[Index];
		}

		public void SetCertType(int Index, SBSSLConstants.TElSSLCertificateType Value) {
			int count;
			if (FCertTypes != null) {
				count = FCertTypes.Length;
			} else {
				count = 0;
			}
			if (Index >= count) {
				throw new EElSSLError("Certificate type number out of index!");
			}
			FCertTypes[Index] = (byte)Value;
		}

		/// <summary>
		/// Keeps the base class's type only when it is 19, 20 or 9. Any other value, including one
		/// never set, is reported as 9.
		/// </summary>
		protected override int GetExtensionType() {
			int extensionType = base.GetExtensionType();
			if (extensionType != 19 && extensionType != 20 && extensionType != 9) {
				extensionType = 9;
			}
			return extensionType;
		}

		/// <summary>
		/// Takes every incoming byte as a certificate type, with no filtering, so duplicates in the
		/// data are kept.
		/// </summary>
		protected override void SetExtensionData(byte[] Value) {
			base.SetExtensionData(Value);
			FCertTypes = SBUtils.__Global.CloneArray(Value);
		}

		/// <summary>
		/// Returns a copy, so callers cannot change the stored list through the returned array.
		/// </summary>
		protected override byte[] GetExtensionData() {
			return SBUtils.__Global.CloneArray(FCertTypes);
		}

		protected override bool GetSupportedByTLS10() {
			return true;
		}

		protected override bool GetSupportedByTLS13() {
			return true;
		}

		protected override bool GetTLS13AllowedInHelloRetryRequest() {
			return false;
		}

		protected override TSBSSLExtensionDisposition GetTLS13Disposition() {
			return TSBSSLExtensionDisposition.tedClientHello;
		}

		protected override int GetTLS13SupportedDispositions() {
			return 5;
		}

		public TElCertificateTypeRequest()
			: base() {
			SBUtils.__Global.SetLength(ref FCertTypes, 0);
		}

		/// <summary>
		/// Releases the type array before calling Clear and the base Destroy.
		/// </summary>
		public override void Destroy() {
			SBUtils.__Global.ReleaseArray(ref FCertTypes);
			Clear();
			base.Destroy();
		}

		/// <summary>
		/// Rejects other types with EConvertError. It then resizes FCertTypes to the source count
		/// and copies each type through the source indexer, so the result exactly matches the
		/// source list.
		/// </summary>
		public override void Assign(TElCustomSSLExtension Source) {
			int index;
			int last;
			if (!(Source is TElCertificateTypeRequest)) {
				throw new SBBaseClasses.EConvertError("Invalid object type");
			}
			base.Assign(Source);
			TElCertificateTypeRequest source = Source as TElCertificateTypeRequest;
			SBUtils.__Global.SetLength(ref FCertTypes, source.GetCertTypesCount());
			int count;
			if (FCertTypes != null) {
				count = FCertTypes.Length;
			} else {
				count = 0;
			}
			last = count - 1;
			index = 0;
			if (index <= last) {
				last += 1;
				do {
					SetCertType(index, source[index]);
					index += 1;
				} while (index != last);
			}
		}

		/// <summary>
		/// Does nothing if the type is already present, so this method never adds a duplicate.
		/// Otherwise the array grows by one and the value goes last. Example: [0,1] plus 2 gives
		/// [0,1,2].
		/// </summary>
		public void AddCertType(SBSSLConstants.TElSSLCertificateType Value) {
			if (CheckCertType(Value)) {
				return;
			}
			int count;
			if (FCertTypes != null) {
				count = FCertTypes.Length;
			} else {
				count = 0;
			}
			SBUtils.__Global.SetLength(ref FCertTypes, count + 1);
			int newCount;
			if (FCertTypes != null) {
				newCount = FCertTypes.Length;
			} else {
				newCount = 0;
			}
			FCertTypes[newCount - 1] = (byte)Value;
		}

		/// <summary>
		/// Finds the first matching byte, moves every later byte one place left and shrinks the
		/// array by one. Example: deleting b from [a,b,c] gives [a,c]. If data loaded through
		/// SetExtensionData holds duplicates, only the first copy is removed.
		/// </summary>
		public void DelCertType(SBSSLConstants.TElSSLCertificateType Value) {
			if (!CheckCertType(Value)) {
				return;
			}
			int count;
			if (FCertTypes != null) {
				count = FCertTypes.Length;
			} else {
				count = 0;
			}
			int index = 0;
			while (index < count && FCertTypes[index] != (byte)Value) {
				index += 1;
			}
			while (index < count - 1) {
				FCertTypes[index] = FCertTypes[index + 1];
				index += 1;
			}
			SBUtils.__Global.SetLength(ref FCertTypes, count - 1);
		}

		public int GetCertTypesCount() {
			int count;
			if (FCertTypes != null) {
				count = FCertTypes.Length;
			} else {
				count = 0;
			}
			return count;
		}

		public void ClearCertTypes() {
			SBUtils.__Global.SetLength(ref FCertTypes, 0);
		}

		[System.Runtime.CompilerServices.IndexerName("CertTypes")]
		public SBSSLConstants.TElSSLCertificateType this[int Index] {
			get {
				return GetCertType(Index);
			}
			set {
				SetCertType(Index, value);
			}
		}

		/// <summary>
		/// Linear search for the first byte equal to Value. It stops either at a match or at count,
		/// so index &lt; count means the type was found.
		/// </summary>
		public bool CheckCertType(SBSSLConstants.TElSSLCertificateType Value) {
			int count;
			if (FCertTypes != null) {
				count = FCertTypes.Length;
			} else {
				count = 0;
			}
			int index = 0;
			while (index < count && FCertTypes[index] != (byte)Value) {
				index += 1;
			}
			return index < count;
		}

		/// <summary>
		/// Returns ctX509 when the extension is disabled or the list is empty. Otherwise it returns
		/// the first stored type, so the order of the list decides the result.
		/// </summary>
		public SBSSLConstants.TElSSLCertificateType GetBaseCertType() {
			SBSSLConstants.TElSSLCertificateType result;
			bool useDefault;
			result = SBSSLConstants.TElSSLCertificateType.ctX509;
			if (!Enabled) {
				useDefault = true;
			} else {
				int count;
				if (FCertTypes != null) {
					count = FCertTypes.Length;
				} else {
					count = 0;
				}
				useDefault = count == 0;
			}
			if (useDefault) {
				return result;
			}
			result = (SBSSLConstants.TElSSLCertificateType)FCertTypes[0];
			return result;
		}
	}
}
