using System;
using System.Collections;
using SBConstants;
using SBASN1;
using SBASN1Tree;
using SBUtils;

namespace SBCertValidator
{
    using SBX509;
    using SBLists;

    /// <summary>
    /// This class implements a CA certificate list, used by the TElX509CertificateValidator.
    /// </summary>
    public class TElX509CACertificateList : SBBaseClasses.TSBDisposableBase
    {
        /// <summary>
        /// Holds TElX509CACertificateListEntry objects owned by this list; Remove and Clear dispose
        /// them.
        /// </summary>
        protected ArrayList FEntries;

        protected TElX509CACertificateListEntry GetEntry(int Index)
        {
            return (FEntries[Index] as TElX509CACertificateListEntry);
        }

        protected int GetCount()
        {
            return FEntries.Count;
        }

        /// <summary>
        /// Initializes a TElX509CACertificateList instance.
        /// </summary>
        public TElX509CACertificateList()
        {
            FEntries = new ArrayList();
        }

        /// <summary>
        /// Destroys a TElX509CACertificateList object.
        /// </summary>
        public override void Destroy()
        {
            Clear();
            object entries = FEntries;
            SBUtils.__Global.FreeAndNil(ref entries);
            FEntries = entries as ArrayList;

            base.Destroy();
        }

        /// <summary>
        /// Adds a X509 certificate to the list.
        /// </summary>
        /// <param name="Certificate">The certificate to add. This certificate will be cloned while adding.</param>
        /// <param name="Trusted">Determines whether the added certificate should be directly trusted, or not.</param>
        /// <param name="CheckIfExists">Specifies whether the list should be explicitly checked for the certificate presence, 
        /// before adding.</param>
        /// <returns>The index of the added certificate.</returns>
        public int Add(TElX509Certificate Certificate, bool Trusted, bool CheckIfExists)
        {
            int I;
            int Result = -1;

            // Without the check the same certificate may be stored more than once.
            if (CheckIfExists)
            {
                for (I = 0; I <= Count - 1; I++)
                {
                    if (this[I].Certificate.SameCertificate(Certificate))
                    {
                        Result = I;
                        // An existing entry can be raised to trusted but never lowered; Trusted
                        // false keeps its current state.
                        if (Trusted) this[I].FTrusted = true;
                        break;
                    }
                }
            }
            // Returns the index of the existing entry or of the new one, so callers get a valid
            // index either way.
            if (Result < 0)
                Result = FEntries.Add(new TElX509CACertificateListEntry(Certificate, Trusted));

            return Result;
        }

        /// <summary>
        /// Removes the certificate from the list.
        /// </summary>
        /// <param name="Index">The index of the certificate to remove.</param>
        public void Remove(int Index)
        {
            (FEntries[Index] as TElX509CACertificateListEntry).Dispose();
            // Index is not range checked here; an invalid index throws from the list.
            FEntries.RemoveAt(Index);
        }

        /// <summary>
        /// Removes all certificates from the list.
        /// </summary>
        public void Clear()
        {
            // Every entry is disposed before the list is emptied, so no entry may be used after
            // Clear.
            for (int I = 0; I <= FEntries.Count - 1; I++)
                (FEntries[I] as TElX509CACertificateListEntry).Dispose();
            FEntries.Clear();
        }

        /// <summary>
        /// The list entries (Read-only).
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Entries")]
        public TElX509CACertificateListEntry this[int Index]
        {
            get
            {
                return GetEntry(Index);
            }
        }

        /// <summary>
        /// The list entries count (Read-only).
        /// </summary>
        public int Count
        {
            get
            {
                return GetCount();
            }
        }
    }
}
