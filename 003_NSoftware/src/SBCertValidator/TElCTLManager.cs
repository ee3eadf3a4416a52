using System;
using System.Collections;
using SBUtils;
using SBConstants;
using SBASN1;
using SBASN1Tree;
using SBHashFunction;
using SBUtils.Trace;

namespace SBCertValidator
{
    using SBX509;
    using SBCustomCertStorage;
    using SBStringList;
    using SBLists;

    /// <summary>
    /// This class implements a CTL manager, which serves as the list of CTL entries;
    /// </summary>
    public class TElCTLManager : SBBaseClasses.TSBDisposableBase
    {
        protected internal ArrayList FEntries;

        /// <summary>
        /// Matches on the list URL; with CreateIfNotExists an empty entry is appended for an unseen
        /// URL, otherwise null is returned.
        /// </summary>
        protected internal TElCTLManagerEntry FindCTLEntry(String Ctl, bool CreateIfNotExists)
        {
            int I;

            TElCTLManagerEntry Result = null;
            // Linear search, so the cost grows with the number of distinct list URLs seen.
            for (I = 0; I <= FEntries.Count - 1; I++)
            {
                if (SBStrUtils.__Global.StringEquals((FEntries[I] as TElCTLManagerEntry).CtlURL, Ctl))
                {
                    Result = FEntries[I] as TElCTLManagerEntry;
                    break;
                }
            }
            if ((Result == null) && CreateIfNotExists)
            {
                Result = new TElCTLManagerEntry();
                Result.Owner = this;
                Result.CtlURL = Ctl;
                FEntries.Add(Result);
            }
            return Result;
        }



        /// <summary>
        /// Initializes an instance of TElCTLManager.
        /// </summary>
        public TElCTLManager()
        {
            FEntries = new ArrayList();
        }

        /// <summary>
        /// Destroys a TElCTLManager object.
        /// </summary>
        public override void Destroy()
        {
            // Entries are cleared before the list itself is freed.
            ClearEntries();
            object entries = FEntries;
            SBUtils.__Global.FreeAndNil(ref entries);
            FEntries = entries as ArrayList;

            base.Destroy();
        }

        /// <summary>
        /// Clears the list of CTL entries.
        /// </summary>
        public void ClearEntries()
        {
            // Entries are only dropped from the list here, not disposed.
            FEntries.Clear();
        }

        /// <summary>
        /// Scans the list of CTL entries and tries to find a suitable CA certificate.
        /// </summary>
        /// <param name="CTLs">The list of CTLs to scan.</param>
        /// <param name="Cert">The certificate to find a CA for.</param>
        /// <param name="List">The list of trusted roots to scan (for cross-certified CTLs).</param>
        /// <param name="Validator">The validator to use for CTL certificate validation.</param>
        /// <param name="PinnedTrusted">The certificate storage containing pinned trusted certificates.</param>
        /// <returns>True if a CA has been successfully found, otherwise - false.</returns>
        public bool FindCACertificate(TElStringList CTLs, TElX509Certificate Cert, ArrayList List,
            TElX509CertificateValidator Validator, TElMemoryCertStorage PinnedTrusted)
        {
            int I;
            bool Result = false; 
            TElCTLManagerEntry Entry;

            // Lists are tried in the given order and the first one that yields a CA wins; an empty
            // CTLs list returns false.
            for (I = 0; I <= CTLs.Count - 1; I++)
            {
                // Each URL named here gets a stored entry even when no CA is found, so later calls
                // reuse it.
                Entry = FindCTLEntry(CTLs[I], true);
                Result = Entry.FindCACertificate(Cert, List, Validator, PinnedTrusted);
                if (Result) 
                    break;
            }

            return Result;
        }
    }
}
