/*
 * Builds the body bytes for four TLS hello extensions: pre-shared keys, the server key share,
 * certificate authorities and certificate status (OCSP) requests, plus an always-empty truncated
 * HMAC extension. Each class derives from TElCustomSSLExtension and overrides the same set of
 * getters: a fixed type code, the body encoder GetExtensionData, and flags for which protocol
 * versions and TLS 1.3 messages may carry it. Each body is assembled as a big-endian,
 * length-prefixed byte layout, with lengths written as two bytes. Classes that own child objects
 * free them explicitly in Clear, Remove and Destroy, and their Assign methods rebuild deep copies
 * from another instance of the same class.
 */
using System;
using System.Runtime.CompilerServices;
using SBLists;
using SBBaseClasses;
using SBRDN;

namespace SBSSLCommon
{
    /// <summary>
    /// Keeps a list of PSK identities and encodes them differently by side: a client writes every
    /// identity plus one binder per identity, while a server writes only the chosen index.
    /// </summary>
    public class TElPreSharedKeySSLExtension : TElCustomSSLExtension
    {
        /// <summary>
        /// Owned TElSSLPSKIdentity objects; ClearIdentities and RemoveIdentity free them before
        /// dropping list entries.
        /// </summary>
        protected ArrayList FIdentities;
        /// <summary>
        /// Starts at -1 and is reset to -1 by Clear; on the server side it is sent as a 16-bit
        /// big-endian value.
        /// </summary>
        protected int FSelectedIdentity;
        /// <summary>
        /// Only zeroed here and copied by Assign; BodyLen exposes it read-only.
        /// </summary>
        protected int FBodyLen;
        protected int FExtensionDataOffset;
        /// <summary>
        /// Only zeroed here and copied by Assign; IdentitiesSectionLength exposes it read-only.
        /// </summary>
        protected int FIdentitiesSectionLength;
        /// <summary>
        /// Left empty so the type code stays fixed at the value GetExtensionType returns.
        /// </summary>
        protected override void SetExtensionType (int Value)
        {
        }

        protected override int GetExtensionType ()
        {
            int result;
            result = 41;
            return result;
        }

        /// <summary>
        /// Server output is two bytes. Client output is a 2-byte-length identities list followed by
        /// a 2-byte-length binders list. Encoding also rewrites each identity's FBinder with fresh
        /// random bytes, so any binder passed to AddIdentity is replaced.
        /// </summary>
        protected override byte[] GetExtensionData ()
        {
            byte[] result = default;
            int I;
            int J;
            byte[] binders;
            if (FServer)
            {
                // Server form: the selected index as 16-bit big-endian, for example index 1 gives
                // 00 01.
                SBUtils.__Global.SetLength(ref result, 2);
                result[0] = (byte)(FSelectedIdentity >> 8);
                result[1] = (byte)(FSelectedIdentity & 255);
            }
            else
            {
                result = SBUtils.__Global.EmptyArray();
                binders = SBUtils.__Global.EmptyArray();
            
                // Loop idiom used throughout the file: the upper bound is Count - 1, the body is
                // skipped when the list is empty, otherwise indices 0 to Count - 1 run once each.
                int I_tests = FIdentities.Count - 1;
                I = 0;
                if (I <= I_tests)
                {
                    I_tests += 1;
                    do
                    {
                        TElSSLPSKIdentity tmp = ((TElSSLPSKIdentity)(FIdentities[I]));
                        // A null identity is treated as zero length, and its length prefix is 00
                        // 00.
                        int isnull_tmp = 0;
                        if (tmp.Identity != null)
                        {
                            isnull_tmp = tmp.Identity.Length;
                        }
                        else
                        {
                            isnull_tmp = 0;
                        }

            
                        J = (int)(isnull_tmp);

                        TElSSLPSKIdentity tmp_2 = ((TElSSLPSKIdentity)(FIdentities[I]));
                        TElSSLPSKIdentity tmp_3 = ((TElSSLPSKIdentity)(FIdentities[I]));

            
                        // Each identity entry is a 2-byte length, the identity bytes, then the
                        // 4-byte big-endian ticket age; a 3-byte identity gives a 9-byte entry.
                        result = SBUtils.__Global.SBConcatArrays(result, SBUtils.__Global.SBConcatArrays(SBUtils.__Global.SBConcatArrays((byte)((J >> 8) & 255), (byte)(J & 255), tmp_2.Identity), SBUtils.__Global.GetByteArrayFromDWordBE(tmp_3.ObfuscatedTicketAge)));
                        // The binder size is the hash digest size; a negative size marks an
                        // unsupported algorithm and aborts encoding with an exception.
                        J = (int)(SBHashFunction.TElHashFunction.GetDigestSizeBits(((TElSSLPSKIdentity)(FIdentities[I])).HashAlgorithm, null));
                        if (J<(int)(0))
                            throw new EElSSLError(75789, "Unsupported PSK hash algorithm");
                        // Bits to bytes: a 256-bit digest gives 32, a 384-bit one gives 48.
                        J = J >> 3;
                        SBUtils.__Global.SetLength(ref ( (TElSSLPSKIdentity)FIdentities[I] ).FBinder, J);
                        SBRandom.__Global.SBRndGenerate( ((TElSSLPSKIdentity)(FIdentities[I]))
                            .FBinder, 0,J);
                        // Each binder entry has a single length byte, so 32 random bytes become a
                        // 33-byte entry.
                        binders = SBUtils.__Global.SBConcatArrays(binders, SBUtils.__Global.SBConcatArrays((byte)(J & 255), ((TElSSLPSKIdentity)(FIdentities[I])).FBinder));
                        I++;
                    }
                    while (!( I == I_tests ));
                }



            

                // Prefixes the identities list with its total length; two 9-byte entries give 00
                // 12 and 18 bytes of data.
                J = (int)(result != null ? result.Length : 0);
                result = SBUtils.__Global.SBConcatArrays((byte)((J >> 8) & 255), (byte)(J & 255), result);
                J = (int)(binders != null ? binders.Length : 0);
                // The binders list gets its own 2-byte total length before both lists are joined.
                binders = SBUtils.__Global.SBConcatArrays((byte)((J >> 8) & 255), (byte)(J & 255), binders);
                result = SBUtils.__Global.SBConcatArrays(result, binders);
            }

            return result;
        }

        /// <summary>
        /// Not offered below TLS 1.3.
        /// </summary>
        protected override bool GetSupportedByTLS10 ()
        {
            bool result = false;
            return result;
        }

        protected override bool GetSupportedByTLS13 ()
        {
            bool result = true;
            return result;
        }

        protected override bool GetTLS13AllowedInHelloRetryRequest ()
        {
            bool result = false;
            return result;
        }

        protected override TSBSSLExtensionDisposition GetTLS13Disposition ()
        {
            TSBSSLExtensionDisposition result;
            result = TSBSSLExtensionDisposition.tedClientHello;
            return result;
        }

        protected override int GetTLS13SupportedDispositions ()
        {
            int result;
            // A bit-set of allowed messages, returned as a fixed value.
            result = 3;
            return result;
        }

        protected TElSSLPSKIdentity GetIdentity (int Index)
        {
            TElSSLPSKIdentity result;
            result = ((TElSSLPSKIdentity)(FIdentities[Index]));
            return result;
        }

        protected int GetCount()
        {
            int result;
            result = FIdentities.Count;
            return result;
        }
        
        /// <summary>
        /// The list starts empty with no selection; identities are added through AddIdentity.
        /// </summary>
        public TElPreSharedKeySSLExtension () : base ()
        {
            FIdentities = new ArrayList();
            FSelectedIdentity = -1;
            FBodyLen = 0;
            FExtensionDataOffset = 0;
            FIdentitiesSectionLength = 0;
        }

        /// <summary>
        /// Children are freed before the list itself so no identity outlives its owner.
        /// </summary>
        public override void Destroy ()
        {
            ClearIdentities();
            {
                object o = FIdentities;
                SBUtils.__Global.FreeAndNil(ref o);
                FIdentities = ((ArrayList)(o));
            }

            base.Destroy();
        }

        /// <summary>
        /// Drops all identities and resets the selection and the section lengths;
        /// ExtensionDataOffset is left untouched.
        /// </summary>
        public override void Clear ()
        {
            base.Clear();
            ClearIdentities();
            FSelectedIdentity = -1;
            FBodyLen = 0;
            FIdentitiesSectionLength = 0;
        }

        /// <summary>
        /// Throws EConvertError for any other extension class. Otherwise it replaces this list with
        /// copies made through AddIdentity, which clones every byte array, then copies the four
        /// state fields.
        /// </summary>
        public override void Assign (TElCustomSSLExtension Source)
        {
            int I;
            if (!(Source is TElPreSharedKeySSLExtension))
                throw new EConvertError("Invalid object type");
            base.Assign(Source);
            ClearIdentities();
            int I_tests = ((TElPreSharedKeySSLExtension)Source).FIdentities.Count - 1;
            I = 0;
            if (I <= I_tests)
            {
                I_tests += 1;
                do
                {
                    this.AddIdentity(((TElPreSharedKeySSLExtension)Source)[I].Identity, ((TElPreSharedKeySSLExtension)Source)[I].PreSharedKey, ((TElPreSharedKeySSLExtension)Source)[I].Binder, ((TElPreSharedKeySSLExtension)Source)[I].ObfuscatedTicketAge, ((TElPreSharedKeySSLExtension)Source)[I].HashAlgorithm, ((TElPreSharedKeySSLExtension)Source)[I].CipherSuite, ((TElPreSharedKeySSLExtension)Source)[I].ResumptionPSK);
                    I++;
                }
                while (!( I == I_tests ));
            }
            FSelectedIdentity = ((TElPreSharedKeySSLExtension)Source).FSelectedIdentity;
            FBodyLen = ((TElPreSharedKeySSLExtension)Source).FBodyLen;
            FExtensionDataOffset = ((TElPreSharedKeySSLExtension)Source).FExtensionDataOffset;
            FIdentitiesSectionLength = ((TElPreSharedKeySSLExtension)Source).FIdentitiesSectionLength;
        }

        /// <summary>
        /// Appends an empty identity and returns its index.
        /// </summary>
        public int AddIdentity ()
        {
            int result;
            result = FIdentities.Add(new TElSSLPSKIdentity());
            return result;
        }


        /// <summary>
        /// Byte arrays are cloned, so later changes to the caller's arrays do not reach the stored
        /// identity; the result is the new index.
        /// </summary>
        public int AddIdentity (byte[] Identity, byte[] PreSharedKey, byte[] Binder, uint ObfuscatedTicketAge, int HashAlgorithm, short CipherSuite, bool ResumptionPSK)
        {
            int result;
            TElSSLPSKIdentity identity;
            identity = new TElSSLPSKIdentity();
            result = FIdentities.Add(identity);
            this[result].Identity = SBUtils.__Global.CloneArray(Identity);
            this[result].PreSharedKey = SBUtils.__Global.CloneArray(PreSharedKey);
            this[result].Binder = SBUtils.__Global.CloneArray(Binder);
            this[result].ObfuscatedTicketAge = ObfuscatedTicketAge;
            this[result].HashAlgorithm = HashAlgorithm;
            this[result].CipherSuite = CipherSuite;
            this[result].ResumptionPSK = ResumptionPSK;
            return result;
        }


        /// <summary>
        /// The list entry is removed in finally, so it is dropped even if Free throws.
        /// </summary>
        public void RemoveIdentity (int Index)
        {
            try
            {
                ((TElSSLPSKIdentity)FIdentities[Index]).Free();
            }
            finally
            {
                FIdentities.RemoveAt(Index);
            }
        }


        /// <summary>
        /// Frees every identity; the finally block empties the list even if a Free call throws
        /// partway.
        /// </summary>
        public void ClearIdentities ()
        {
            int I;
            try
            {
			
                int I_tests = FIdentities.Count - 1;
                I = 0;
                if (I <= I_tests)
                {
                    I_tests += 1;
                    do
                    {
                        ((TElSSLPSKIdentity)FIdentities[I]).Free();
                        I++;
                    }
                    while (!( I == I_tests ));
                }
            }
            finally
            {
                FIdentities.Clear();
            }
        }


        /// <summary>
        /// IndexerName makes this indexer appear as Identities to other .NET languages.
        /// </summary>
        [IndexerName("Identities")]
        public TElSSLPSKIdentity this[int Index] { get {
return GetIdentity(Index); } }

        public int Count { get {
return GetCount(); } }

        public int SelectedIdentity { get {
return FSelectedIdentity; } set {
FSelectedIdentity = value; } }

        public int BodyLen { get {
return FBodyLen; } }

        /// <summary>
        /// Only stored and copied here; nothing in the shown code reads it to encode.
        /// </summary>
        public int ExtensionDataOffset { get {
return FExtensionDataOffset; } set {
FExtensionDataOffset = value; } }

        public int IdentitiesSectionLength { get {
return FIdentitiesSectionLength; } }
    
    }

    /// <summary>
    /// Carries a single key share. Its body is the full encoded share, or only the named group when
    /// the extension goes in a hello retry request.
    /// </summary>
    public class TElServerKeyShareSSLExtension : TElCustomSSLExtension
    {
        protected TElSSLKeyShare FShare;
        protected override void SetExtensionType (int Value)
        {
        }

        protected override int GetExtensionType ()
        {
            int result;
            result = 51;
            return result;
        }

        /// <summary>
        /// For a retry request only the 16-bit named group is written, for example group 0x0017
        /// gives 00 17. Otherwise the encoding is left to TElSSLKeyShare.EncodeForExtension.
        /// </summary>
        protected override byte[] GetExtensionData ()
        {
            TElServerKeyShareSSLExtension Self = this;
            byte[] result = default;
            if (Self.HelloRetryRequest)
            {
                SBUtils.__Global.SetLength(ref result, 2);
                result[0] = (byte)((FShare.NamedGroup >> 8) & 255);
                result[1] = (byte)(FShare.NamedGroup & 255);
            }
            else
            {
                result = FShare.EncodeForExtension();
            }

            return result;
        }
        
        protected override bool GetSupportedByTLS10 ()
        {
            bool result = false;
            return result;
        }

        protected override bool GetSupportedByTLS13 ()
        {
            bool result = true;
            return result;
        }

        protected override bool GetTLS13AllowedInHelloRetryRequest ()
        {
            // Unlike the other extensions here, this one may appear in a hello retry request,
            // which is why GetExtensionData has a separate retry branch.
            bool result = true;
            return result;
        }

        protected override TSBSSLExtensionDisposition GetTLS13Disposition ()
        {
            TSBSSLExtensionDisposition result;
            result = TSBSSLExtensionDisposition.tedServerHello;
            return result;
        }

        protected override int GetTLS13SupportedDispositions ()
        {
            int result;
            result = 2;
            return result;
        }
        
        public TElServerKeyShareSSLExtension () : base ()
        {
            // The share object is created once, owned here and freed in Destroy; the Share
            // property exposes this same instance.
            FShare = new TElSSLKeyShare();
        }

        public override void Destroy ()
        {
            {
                object o = FShare;
                SBUtils.__Global.FreeAndNil(ref o);
                FShare = ((TElSSLKeyShare)(o));
            }

            base.Destroy();
        }

        /// <summary>
        /// Copies only the named group and a clone of the share bytes into the existing FShare
        /// object; the object itself is not replaced.
        /// </summary>
        public override void Assign (TElCustomSSLExtension Source)
        {
            if (!(Source is TElServerKeyShareSSLExtension))
                throw new EConvertError("Invalid object type");
            base.Assign(Source);
            FShare.NamedGroup = ((TElServerKeyShareSSLExtension)Source).Share.NamedGroup;
            FShare.Share = SBUtils.__Global.CloneArray(((TElServerKeyShareSSLExtension)Source).Share.Share);
        }

        public TElSSLKeyShare Share { get {
return FShare; } }
    
    }

    /// <summary>
    /// Holds distinguished names and encodes them as a length-prefixed list of length-prefixed
    /// names.
    /// </summary>
    public class TElCertificateAuthoritiesSSLExtension : TElCustomSSLExtension
    {
        /// <summary>
        /// Owned TElRelativeDistinguishedName objects, freed by ClearAuthorities and Remove.
        /// </summary>
        protected ArrayList FAuthorities;
        protected override void SetExtensionType (int Value)
        {
        }

        protected override int GetExtensionType ()
        {
            int result;
            result = 47;
            return result;
        }

        /// <summary>
        /// Each name is serialised with SaveToBuffer and written as a 2-byte length plus its bytes,
        /// and the whole list gets an outer 2-byte length. Names of 10 and 20 bytes give 34 list
        /// bytes, so the result is 36 bytes starting 00 22. An empty list gives 00 00.
        /// </summary>
        protected override byte[] GetExtensionData ()
        {
            byte[] result = default;
            byte[] subject = default;
            int I;
            int J;
            SBUtils.__Global.SetLength(ref result, 0);
            int I_tests = FAuthorities.Count - 1;
            I = 0;
            if (I <= I_tests)
            {
                I_tests += 1;
                do
                {
                    subject = this[I].SaveToBuffer();
                    // A null buffer from SaveToBuffer is written as zero length.
                    int isnull_tmp = 0;
                    if (subject != null)
                    {
                        isnull_tmp = subject.Length;
                    }
                    else
                    {
                        isnull_tmp = 0;
                    }

            
                    J = (int)(isnull_tmp);
                    result = SBUtils.__Global.SBConcatArrays(result, SBUtils.__Global.SBConcatArrays((byte)((J >> 8) & 255), (byte)(J & 255), subject));
                    I++;
                }
                while (!( I == I_tests ));
            }

    
            J = (int)(result != null ? result.Length : 0);
            result = SBUtils.__Global.SBConcatArrays((byte)((J >> 8) & 255), (byte)(J & 255), result);
            return result;
        }
        
        protected override bool GetSupportedByTLS10 ()
        {
            bool result = false;
            return result;
        }

        protected override bool GetSupportedByTLS13 ()
        {
            bool result = true;
            return result;
        }

        protected override bool GetTLS13AllowedInHelloRetryRequest ()
        {
            bool result = false;
            return result;
        }

        protected override TSBSSLExtensionDisposition GetTLS13Disposition ()
        {
            TSBSSLExtensionDisposition result;
            result = TSBSSLExtensionDisposition.tedCertificateRequest;
            return result;
        }

        protected override int GetTLS13SupportedDispositions ()
        {
            int result;
            // Fixed bit-set of allowed messages; GetTLS13Disposition names the certificate
            // request.
            result = 16;
            return result;
        }
        
        protected TElRelativeDistinguishedName GetAuthority (int Index)
        {
            TElRelativeDistinguishedName result;
            result = ((TElRelativeDistinguishedName)(FAuthorities[Index]));
            return result;
        }

        protected int GetCount ()
        {
            int result;
            result = FAuthorities.Count;
            return result;
        }

        /// <summary>
        /// Frees every name and then empties the list; unlike ClearIdentities there is no
        /// try/finally, so a throwing Free leaves the list uncleared.
        /// </summary>
        protected void ClearAuthorities ()
        {
            int I;
            int I_tests = FAuthorities.Count - 1;
            I = 0;
            if (I <= I_tests)
            {
                I_tests += 1;
                do
                {
                    ((TElRelativeDistinguishedName)FAuthorities[I]).Free();
                    I++;
                }
                while (!( I == I_tests ));
            }

            FAuthorities.Clear();
        }
        
        public TElCertificateAuthoritiesSSLExtension () : base ()
        {
            FAuthorities = new ArrayList();
        }

        public override void Destroy ()
        {
            ClearAuthorities();
            {
                object o = FAuthorities;
                SBUtils.__Global.FreeAndNil(ref o);
                FAuthorities = ((ArrayList)(o));
            }

            base.Destroy();
        }

        public override void Clear ()
        {
            base.Clear();
            ClearAuthorities();
        }

        /// <summary>
        /// Throws EConvertError for other classes. Otherwise each source name is copied into a
        /// newly added name through its own Assign, so the copies share no objects with the source.
        /// </summary>
        public override void Assign (TElCustomSSLExtension Source)
        {
            int I;
            int index;
            if (!(Source is TElCertificateAuthoritiesSSLExtension))
                throw new EConvertError("Invalid object type");
            base.Assign(Source);
            ClearAuthorities();
            int I_tests = ((TElCertificateAuthoritiesSSLExtension)Source).Count - 1;
            I = 0;
            if (I <= I_tests)
            {
                I_tests += 1;
                do
                {
                    index = this.Add();
                    this.GetAuthority(index).Assign(((TElCertificateAuthoritiesSSLExtension)Source)[I]);
                    I++;
                }
                while (!( I == I_tests ));
            }
        }


        /// <summary>
        /// Appends an empty name and returns its index, so callers fill it through the indexer.
        /// </summary>
        public int Add ()
        {
            int result;
            result = FAuthorities.Add(new TElRelativeDistinguishedName());
            return result;
        }
        
        /// <summary>
        /// The entry is removed in finally even if freeing the name throws.
        /// </summary>
        public void Remove (int Index)
        {
            try
            {
                ((TElRelativeDistinguishedName)FAuthorities[Index]).Free();
            }
            finally
            {
                FAuthorities.RemoveAt(Index);
            }
        }

        [IndexerName("Authorities")]
        public TElRelativeDistinguishedName this[int Index] { get {
return GetAuthority(Index); } }

        public int Count { get {
return GetCount(); } }
    }

    /// <summary>
    /// Holds OCSP status requests and OCSP responses. With more than one request it switches to a
    /// multi-request type code and list layout.
    /// </summary>
    public class TElCertificateStatusSSLExtension : TElCustomSSLExtension
    {
        private TSBCertificateStatusType FStatusType;
        /// <summary>
        /// Never empty after construction or Clear, so the index-0 accessor behind OCSPResponse has
        /// an entry to read.
        /// </summary>
        private TElByteArrayList FOCSPResponseList;
        /// <summary>
        /// Likewise holds at least one request after construction or Clear, which the
        /// OCSPStatusRequest property reads at index 0.
        /// </summary>
        private ArrayList FOCSPStatusRequestList;
        private byte[] GetOCSPResponse ()
        {
            byte[] temp_result;
            byte[] result;
            temp_result = FOCSPResponseList[0];
            result = temp_result;
            return result;
        }


        private void SetOCSPResponse (byte[] Value)
        {
            // Stores a clone, so later edits to the caller's array do not change the stored
            // response.
            FOCSPResponseList[0] = SBUtils.__Global.CloneArray(Value);
        }

        private TElSSLOCSPStatusRequest GetFirstOCSPStatusRequest ()
        {
            TElSSLOCSPStatusRequest result;
            result = ((TElSSLOCSPStatusRequest)(FOCSPStatusRequestList[0]));
            return result;
        }

        private int GetOCSPStatusRequestCount ()
        {
            int result;
            result = FOCSPStatusRequestList.Count;
            return result;
        }

        private int GetOCSPResponseCount ()
        {
            int result;
            result = FOCSPResponseList.Count;
            return result;
        }

        /// <summary>
        /// Trims from the end or pads with empty arrays; going from 1 to 3 appends two empty
        /// responses, and going from 3 to 1 deletes the last two.
        /// </summary>
        private void SetOCSPResponseCount (int Value)
        {
            if (Value < FOCSPResponseList.Count)
            {
                {
					while (FOCSPResponseList.Count > Value)
						FOCSPResponseList.Delete(FOCSPResponseList.Count - 1);
                }
            }
            else if (Value > FOCSPResponseList.Count)
            {
                {
					while (FOCSPResponseList.Count < Value)
						FOCSPResponseList.Add(SBUtils.__Global.EmptyArray());
                }

            }
        }
        
        public TElSSLOCSPStatusRequest GetOCSPStatusRequest (int Index)
        {
            TElSSLOCSPStatusRequest result;
            result = ((TElSSLOCSPStatusRequest)(FOCSPStatusRequestList[Index]));
            return result;
        }

        public byte[] GetOCSPResponses (int Index)
        {
            byte[] result;
            byte[] temp_result;
            temp_result = FOCSPResponseList[Index];
            result = temp_result;
            return result;
        }


        public void SetOCSPResponses (int Index, byte[] Value)
        {
            FOCSPResponseList[Index] = SBUtils.__Global.CloneArray(Value);
        }


        protected override void SetExtensionType (int Value)
        {
        }


        /// <summary>
        /// The type code depends on state: more than one status request selects 17, otherwise 5.
        /// </summary>
        protected override int GetExtensionType ()
        {
            TElCertificateStatusSSLExtension Self = this;
            int result;
            if (Self.OCSPStatusRequestCount > 1)
                result = 17;
            else
                result = 5;
            return result;
        }


        /// <summary>
        /// A server writes an empty body. A client writes either a single request or a
        /// 2-byte-length list of requests, depending on OCSPStatusRequestCount. Status types other
        /// than cstOCSP and cstMultiOCSP end encoding early and return whatever temp holds at that
        /// point.
        /// </summary>
        protected override byte[] GetExtensionData ()
        {
            TElCertificateStatusSSLExtension Self = this;
            byte[] result = null;
            byte[] buf = null;
            byte[] chunk = null;
            int I;
            int J;
            int fill;
            int sz;
            int len;
            byte[] temp;
            try
            {
                temp = SBUtils.__Global.EmptyArray();
                SBUtils.__Global.SetLength(ref buf, 0);
                if (FServer)
                {
                    return temp;
                }

                if (Self.OCSPStatusRequestCount > 1)
                {
                    // The first two bytes are reserved for the total list length, which is filled
                    // in after the loop.
                    SBUtils.__Global.SetLength(ref temp, 2);
                    int I_tests = Self.OCSPStatusRequestCount - 1;
                    I = 0;
                    if (I <= I_tests)
                    {
                        I_tests += 1;
                        do
                        {
                            if ((FStatusType == TSBCertificateStatusType.cstOCSP) || (FStatusType == TSBCertificateStatusType.cstMultiOCSP))
                            {
                                // Each request chunk starts with type byte 2 and two bytes for its
                                // body length, which are filled in later.
                                SBUtils.__Global.SetLength(ref chunk, 3);
                                chunk[0] = 2;
                            }
                            else
                            {
                                return temp;
                            }

                            // The first two bytes of result are space for the responder-ID list
                            // length.
                            SBUtils.__Global.SetLength(ref result, 2);
                            int J_tests = Self[I].FResponderIDs.Count - 1;
                            J = 0;
                            if (J <= J_tests)
                            {
                                J_tests += 1;
                                do
                                {
                                    buf = Self[I].FResponderIDs[J];
                                    int isnull_tmp = 0;
                                    if (buf != null)
                                    {
                                        isnull_tmp = buf.Length;
                                    }
                                    else
                                    {
                                        isnull_tmp = 0;
                                    }

            
                                    len = (int)(isnull_tmp);
                                    int isnull_tmp_2 = 0;
                                    if (result != null)
                                    {
                                        isnull_tmp_2 = result.Length;
                                    }
                                    else
                                    {
                                        isnull_tmp_2 = 0;
                                    }

            
                                    sz = (int)(isnull_tmp_2);
                                    // Appends one responder ID as a 2-byte length and its bytes; a
                                    // null ID adds only 00 00.
                                    SBUtils.__Global.SetLength(ref result, sz + len + 2);
                                    result[sz] = (byte)((len >> 8) & 255);
                                    result[sz + 1] = (byte)(len & 255);
                                    SBUtils.__Global.SBMove(buf, 0, result, sz + 2, len);
                                    J++;
                                }
                                while (!( J == J_tests ));
                            }

                            int isnull_tmp_3 = 0;
                            if (result != null)
                            {
                                isnull_tmp_3 = result.Length;
                            }
                            else
                            {
                                isnull_tmp_3 = 0;
                            }

            
                            // The list length excludes its own 2-byte prefix.
                            sz = (int)(isnull_tmp_3 - 2);
                            result[0] = (byte)((sz >> 8) & 255);
                            result[1] = (byte)(sz & 255);
                            SBUtils.__Global.SetLength(ref chunk, 3 + sz + 2);
                            // The finished responder list is copied in after the 3-byte chunk
                            // header.
                            SBUtils.__Global.SBMove(result, 0, chunk, 3, sz + 2);
                            int isnull_tmp_4 = 0;
                            if (chunk != null)
                            {
                                isnull_tmp_4 = chunk.Length;
                            }
                            else
                            {
                                isnull_tmp_4 = 0;
                            }

            
                            sz = (int)(isnull_tmp_4);
                            int isnull_tmp_5 = 0;
                            if (Self[I].Extensions != null)
                            {
                                isnull_tmp_5 = Self[I].Extensions.Length;
                            }
                            else
                            {
                                isnull_tmp_5 = 0;
                            }

            
                            len = (int)(isnull_tmp_5);
                            // Request extensions follow as a 2-byte length and the raw bytes, with
                            // nothing after them when they are null or empty.
                            SBUtils.__Global.SetLength(ref chunk, sz + len + 2);
                            chunk[sz] = (byte)((len >> 8) & 255);
                            chunk[sz + 1] = (byte)(len & 255);
                            SBUtils.__Global.SBMove(Self[I].Extensions, 0, chunk, sz + 2, len);
                            int isnull_tmp_6 = 0;
                            if (chunk != null)
                            {
                                isnull_tmp_6 = chunk.Length;
                            }
                            else
                            {
                                isnull_tmp_6 = 0;
                            }

            
                            // The chunk body length excludes the type byte and the length field
                            // itself.
                            sz = (int)(isnull_tmp_6 - 3);
                            chunk[1] = (byte)((sz >> 8) & 255);
                            chunk[2] = (byte)(sz & 255);
                            int isnull_tmp_7 = 0;
                            if (temp != null)
                            {
                                isnull_tmp_7 = temp.Length;
                            }
                            else
                            {
                                isnull_tmp_7 = 0;
                            }

            
                            sz = (int)(isnull_tmp_7);
                            int isnull_tmp_8 = 0;
                            if (chunk != null)
                            {
                                isnull_tmp_8 = chunk.Length;
                            }
                            else
                            {
                                isnull_tmp_8 = 0;
                            }

            
                            // Grows temp and copies this request's chunk at its old end.
                            SBUtils.__Global.SetLength(ref temp, sz + isnull_tmp_8);
                            chunk.CopyTo(temp, sz);
                            I++;
                        }
                        while (!( I == I_tests ));
                    }

                    int isnull_tmp_9 = 0;
                    if (temp != null)
                    {
                        isnull_tmp_9 = temp.Length;
                    }
                    else
                    {
                        isnull_tmp_9 = 0;
                    }

            
                    // The outer list length excludes its own two bytes.
                    fill = (int)(isnull_tmp_9 - 2);
                    temp[0] = (byte)((fill >> 8) & 255);
                    temp[1] = (byte)(fill & 255);
                }
                else
                {
                    if ((FStatusType == TSBCertificateStatusType.cstOCSP) || (FStatusType == TSBCertificateStatusType.cstMultiOCSP))
                    {
                        // Single-request form: one type byte of value 1, with no length field of
                        // its own.
                        SBUtils.__Global.SetLength(ref temp, 1);
                        temp[0] = 1;
                    }
                    else
                    {
                        return temp;
                    }

                    SBUtils.__Global.SetLength(ref result, 2);
                    int J_tests_2 = Self[0].FResponderIDs.Count - 1;
                    J = 0;
                    if (J <= J_tests_2)
                    {
                        J_tests_2 += 1;
                        do
                        {
                            buf = Self[0].FResponderIDs[J];
                            int isnull_tmp_10 = 0;
                            if (buf != null)
                            {
                                isnull_tmp_10 = buf.Length;
                            }
                            else
                            {
                                isnull_tmp_10 = 0;
                            }

            
                            len = (int)(isnull_tmp_10);
                            int isnull_tmp_11 = 0;
                            if (result != null)
                            {
                                isnull_tmp_11 = result.Length;
                            }
                            else
                            {
                                isnull_tmp_11 = 0;
                            }

            
                            sz = (int)(isnull_tmp_11);
                            SBUtils.__Global.SetLength(ref result, sz + len + 2);
                            result[sz] = (byte)((len >> 8) & 255);
                            result[sz + 1] = (byte)(len & 255);
                            SBUtils.__Global.SBMove(buf, 0, result, sz + 2, len);
                            J++;
                        }
                        while (!( J == J_tests_2 ));
                    }

                    int isnull_tmp_12 = 0;
                    if (result != null)
                    {
                        isnull_tmp_12 = result.Length;
                    }
                    else
                    {
                        isnull_tmp_12 = 0;
                    }

            
                    sz = (int)(isnull_tmp_12 - 2);
                    result[0] = (byte)((sz >> 8) & 255);
                    result[1] = (byte)(sz & 255);
                    // Example: one 4-byte responder ID and no extensions gives 01 00 06 00 04, the
                    // ID bytes, then 00 00, which is 11 bytes in all.
                    SBUtils.__Global.SetLength(ref temp, 1 + sz + 2);
                    SBUtils.__Global.SBMove(result, 0, temp, 1, sz + 2);
                    int isnull_tmp_13 = 0;
                    if (temp != null)
                    {
                        isnull_tmp_13 = temp.Length;
                    }
                    else
                    {
                        isnull_tmp_13 = 0;
                    }

            
                    sz = (int)(isnull_tmp_13);
                    int isnull_tmp_14 = 0;
                    if (Self[0].Extensions != null)
                    {
                        isnull_tmp_14 = Self[0].Extensions.Length;
                    }
                    else
                    {
                        isnull_tmp_14 = 0;
                    }

            
                    len = (int)(isnull_tmp_14);
                    SBUtils.__Global.SetLength(ref temp, sz + len + 2);
                    temp[sz] = (byte)((len >> 8) & 255);
                    temp[sz + 1] = (byte)(len & 255);
                    SBUtils.__Global.SBMove(Self[0].Extensions, 0, temp, sz + 2, len);
                }
            }
            finally 
            {
                // Releases the working responder-list buffer; temp, the value returned, is not
                // touched here.
                SBUtils.__Global.ReleaseArray(ref result);
            }

            return temp;
        }

        protected override bool GetSupportedByTLS10 ()
        {
            bool result = true;
            return result;
        }

        protected override bool GetSupportedByTLS13 ()
        {
            bool result = true;
            return result;
        }

        protected override bool GetTLS13AllowedInHelloRetryRequest ()
        {
            bool result = false;
            return result;
        }

        protected override TSBSSLExtensionDisposition GetTLS13Disposition ()
        {
            TSBSSLExtensionDisposition result;
            result = TSBSSLExtensionDisposition.tedClientHello;
            return result;
        }

        protected override int GetTLS13SupportedDispositions ()
        {
            int result;
            // Fixed bit-set; GetTLS13Disposition reports the client hello as the primary message.
            result = 25;
            return result;
        }
        
        /// <summary>
        /// Creates one empty request and one empty response, so both index-0 accessors are valid
        /// right away.
        /// </summary>
        public TElCertificateStatusSSLExtension () : base ()
        {
            FStatusType = TSBCertificateStatusType.cstOCSP;
            FOCSPStatusRequestList = new ArrayList();
            FOCSPStatusRequestList.Add(new TElSSLOCSPStatusRequest());
            FOCSPResponseList = new TElByteArrayList();
            FOCSPResponseList.Add(SBUtils.__Global.EmptyArray());
        }

        public override void Destroy ()
        {
            // Clear frees the requests but adds a fresh one, so the loop below frees that
            // remaining request before the lists themselves are freed.
            Clear();
            int I;
			
            int I_tests_2 = FOCSPStatusRequestList.Count - 1;
            I = 0;
            if (I <= I_tests_2)
            {
                I_tests_2 += 1;
                do
                {
                    ((TElSSLOCSPStatusRequest)FOCSPStatusRequestList[I]).Free();
                    I++;
                }
                while (!( I == I_tests_2 ));
            }

            FOCSPResponseList.Clear();
            {
                object o = FOCSPStatusRequestList;
                SBUtils.__Global.FreeAndNil(ref o);
                FOCSPStatusRequestList = ((ArrayList)(o));
            }

            {
                object o_2 = FOCSPResponseList;
                SBUtils.__Global.FreeAndNil(ref o_2);
                FOCSPResponseList = ((TElByteArrayList)(o_2));
            }

            base.Destroy();
        }

        /// <summary>
        /// Responses are copied by index after the count has been resized. Existing requests are
        /// removed first, then copies are appended with AddOCSPStatusRequest.
        /// </summary>
        public override void Assign (TElCustomSSLExtension Source)
        {
            int I;
            int J;
            int index;
            if (!(Source is TElCertificateStatusSSLExtension))
                throw new EConvertError("Invalid object type");
            base.Assign(Source);
            FStatusType = ((TElCertificateStatusSSLExtension)Source).FStatusType;
            this.OCSPResponseCount = ((TElCertificateStatusSSLExtension)Source).OCSPResponseCount;
            int I_tests = ((TElCertificateStatusSSLExtension)Source).OCSPResponseCount - 1;
            J = 0;
            if (J <= I_tests)
            {
                I_tests += 1;
                do
                {
                    this.set_OCSPResponses(J, ((TElCertificateStatusSSLExtension)Source).get_OCSPResponses(J));
                    J++;
                }
                while (!( J == I_tests ));
            }
			
            // Removes from the end so indices stay valid, and each removed request is freed.
            while (FOCSPStatusRequestList.Count > 0)
                RemoveOCSPStatusRequest(FOCSPStatusRequestList.Count - 1);
            int I_tests_2 = ((TElCertificateStatusSSLExtension)Source).GetOCSPStatusRequestCount() - 1;
            I = 0;
            if (I <= I_tests_2)
            {
                I_tests_2 += 1;
                do
                {
                    index = this.AddOCSPStatusRequest();
                    this[index].FExtensions = SBUtils.__Global.CloneArray(((TElCertificateStatusSSLExtension)Source)[I].FExtensions);
                    // Sets the responder count first so that the positions written by the inner
                    // loop exist.
                    this[index].ResponderIDCount = ((TElCertificateStatusSSLExtension)Source)[I].ResponderIDCount;
                    int J_tests = ((TElCertificateStatusSSLExtension)Source)[I].ResponderIDCount - 1;
                    J = 0;
                    if (J <= J_tests)
                    {
                        J_tests += 1;
                        do
                        {
                            this[index][J] = ((TElCertificateStatusSSLExtension)Source)[I][J];
                            J++;
                        }
                        while (!( J == J_tests ));
                    }

                    I++;
                }
                while (!( I == I_tests_2 ));
            }

        }


        /// <summary>
        /// Falls back from multi-OCSP to plain OCSP and restores the one-request,
        /// one-empty-response state the index-0 accessors rely on.
        /// </summary>
        public override void Clear ()
        {
            int I;
            if (FStatusType == TSBCertificateStatusType.cstMultiOCSP)
                FStatusType = TSBCertificateStatusType.cstOCSP;
			
            int I_tests = FOCSPStatusRequestList.Count - 1;
            I = 0;
            if (I <= I_tests)
            {
                I_tests += 1;
                do
                {
                    ((TElSSLOCSPStatusRequest)FOCSPStatusRequestList[I]).Free();
                    I++;
                }
                while (!( I == I_tests ));
            }

            FOCSPStatusRequestList.Clear();
            FOCSPStatusRequestList.Add(new TElSSLOCSPStatusRequest());
            FOCSPResponseList.Clear();
            FOCSPResponseList.Add(SBUtils.__Global.EmptyArray());
        }


        public TSBCertificateStatusType StatusType { get {
return FStatusType; } set {
FStatusType = value; } }

        public TElSSLOCSPStatusRequest OCSPStatusRequest { get {
return GetFirstOCSPStatusRequest(); } }

        public int AddOCSPStatusRequest ()
        {
            int result;
            result = FOCSPStatusRequestList.Add(new TElSSLOCSPStatusRequest());
            return result;
        }


        /// <summary>
        /// Frees the request and then removes it, with no try/finally; removing the last one leaves
        /// OCSPStatusRequest without an entry to read.
        /// </summary>
        public void RemoveOCSPStatusRequest (int Index)
        {
            ((TElSSLOCSPStatusRequest)FOCSPStatusRequestList[Index]).Free();
            FOCSPStatusRequestList.RemoveAt(Index);
        }


        /// <summary>
        /// Exposed as OCSPStatusRequests to other .NET languages; the index must be below
        /// OCSPStatusRequestCount.
        /// </summary>
        [IndexerName("OCSPStatusRequests")]
        public TElSSLOCSPStatusRequest this[int Index] { get {
return GetOCSPStatusRequest(Index); } }

        public int OCSPStatusRequestCount { get {
return GetOCSPStatusRequestCount(); } }

        public byte[] OCSPResponse { get {
return GetOCSPResponse(); } set {
SetOCSPResponse(value); } }

        /// <summary>
        /// Explicit accessor pair for the indexed responses, used by Assign; indices must be below
        /// OCSPResponseCount.
        /// </summary>
        public byte[] get_OCSPResponses (int Index)
        {
            byte[] result;
            result = GetOCSPResponses(Index);
            return result;
        }

        public void set_OCSPResponses (int Index, byte[] value)
        {
            SetOCSPResponses(Index, value);
        }
        
        /// <summary>
        /// Setting it resizes the response list through SetOCSPResponseCount.
        /// </summary>
        public int OCSPResponseCount { get {
return GetOCSPResponseCount(); } set {
SetOCSPResponseCount(value); } }
    
    }

    /// <summary>
    /// Has no body: the extension only signals its presence, and it is limited to versions before
    /// TLS 1.3.
    /// </summary>
    public class TElTruncatedHMACSSLExtension : TElCustomSSLExtension
    {
        protected override void SetExtensionType (int Value)
        {
        }


        protected override int GetExtensionType ()
        {
            int result;
            result = 4;
            return result;
        }


        /// <summary>
        /// Passes the value straight to the base class; GetExtensionData still returns an empty
        /// body whatever was stored.
        /// </summary>
        protected override void SetExtensionData (byte[] Value)
        {
            base.SetExtensionData(Value);
        }


        protected override byte[] GetExtensionData ()
        {
            byte[] result;
            result = SBUtils.__Global.EmptyArray();
            return result;
        }

        protected override bool GetSupportedByTLS10 ()
        {
            bool result;
            result = true;
            return result;
        }
        
        protected override bool GetSupportedByTLS13 ()
        {
            bool result;
            result = false;
            return result;
        }
        
        protected override bool GetTLS13AllowedInHelloRetryRequest ()
        {
            bool result;
            result = false;
            return result;
        }
        
        protected override TSBSSLExtensionDisposition GetTLS13Disposition ()
        {
            TSBSSLExtensionDisposition result;
            result = TSBSSLExtensionDisposition.tedUnknown;
            return result;
        }
        
        protected override int GetTLS13SupportedDispositions ()
        {
            // Zero, so no TLS 1.3 message may carry this extension.
            int result = default;
            return result;
        }
        
        /// <summary>
        /// Only checks the type and copies the base state, since this class keeps no fields of its
        /// own.
        /// </summary>
        public override void Assign (TElCustomSSLExtension Source)
        {
            if (!(Source is TElTruncatedHMACSSLExtension))
                throw new EConvertError("Invalid object type");
            base.Assign(Source);
        }
        
        public TElTruncatedHMACSSLExtension () : base ()
        {
        }
    }
}
