/*
 * Reads, edits and writes a certificate revocation list kept as ASN.1 DER bytes. LoadFromBuffer
 * decodes Base64 input if it finds any and stores the bytes in FCRLBinary. It then parses them in
 * one of two ways: with a tree parser (LoadFromBufferLegacy, ParseCertList,
 * ParseRevokedCertificates), or with a stream walker whose path handlers fill the same fields.
 * Both parsers keep FCRLBinary and record where the TBS part lies in FTBSOffset and FTBSLen.
 * Revoked entries live in FItems as TElRevocationItem objects that this list frees. Add, Remove
 * and IndexOf match certificates by issuer name and serial number, and SaveCertList writes the
 * fields back into an ASN.1 tag.
 */
using System;
using System.Collections;
using System.IO;

namespace SBCRL
{
    [SBTypes.PopulateAsyncMethods(true)]
    public class TElCertificateRevocationList : TElAbstractCRL
    {
        protected internal bool fxg;
        /// <summary>
        /// Revocation entries in list order; each element is a TElRevocationItem owned by this
        /// object and freed by ClearList, Remove and Destroy. ClearList tolerates null slots, while
        /// GetSerialNumbers and GetRevocationDates reject them with code 8716.
        /// </summary>
        protected internal SBLists.ArrayList FItems;
        /// <summary>
        /// Error code shared by the stream-walk handlers. LoadFromBufferStreamWalk resets it to 0
        /// before walking, and when it is non-zero afterwards it is returned instead of the
        /// processor's outcome.
        /// </summary>
        protected internal int FAsyncLoadResult;
        /// <summary>
        /// Reusable scratch buffer for the OID of the extension currently being walked. The
        /// constructor sizes it to 32 bytes and it only grows, so FAsyncExtOIDLen, not its Length,
        /// gives the count of valid bytes.
        /// </summary>
        protected internal byte[] FAsyncExtOID;
        protected internal int FAsyncExtOIDLen;
        /// <summary>
        /// Criticality of the extension being walked; reset at each extension sequence and set only
        /// when a BOOLEAN element is present.
        /// </summary>
        protected internal bool FAsyncExtCritical;

        /// <summary>
        /// Parses a TBS SEQUENCE tree in field order, with index pointing at the next unread child.
        /// The order is: optional version INTEGER, signature algorithm, issuer name, thisUpdate,
        /// optional nextUpdate, optional revoked list, optional extensions. Returns 0 or an error
        /// code, with 8705 for structural mismatches. Fields are stored as they are read, so a
        /// failed parse can leave earlier fields already updated.
        /// </summary>
        protected internal int ParseCertList(SBASN1Tree.TElASN1ConstrainedTag Tag)
        {
            // The result starts as the structural error code and only becomes 0 once thisUpdate
            // has been read; everything after that is optional.
            int result = 8705;
            if (Tag.TagId != 48)
            {
                return result;
            }

            if (Tag.Count < 1)
            {
                return result;
            }

            int index = 0;
            // A primitive first child can only be the version. A constructed first child means the
            // version was omitted, so index stays 0 and the algorithm is read from child 0.
            if (!Tag.GetField(index).IsConstrained)
            {
                bool invalidVersion;
                if (Tag.GetField(index).TagId != 2)
                {
                    invalidVersion = true;
                }
                else
                {
                    byte[] content = ((SBASN1Tree.TElASN1SimpleTag)Tag.GetField(index)).Content;
                    int length = content != null ? content.Length : 0;
                    // The version content must be a single byte equal to 1 or 2, and either value
                    // sets FVersion to 2. For example, content 01 passes while 00 or a two-byte
                    // value fails. Null content gives length 0 and fails before content[0] is
                    // read.
                    invalidVersion = length != 1 || (content[0] != 2 && content[0] != 1);
                }

                if (invalidVersion)
                {
                    return result;
                }

                FVersion = 2;
                index++;
            }

            // Frees any algorithm left from an earlier load before replacing it. FreeAndNil takes
            // an object reference, which is why the value makes a round trip through a local.
            if (FSignatureAlgorithm != null)
            {
                object algorithm = FSignatureAlgorithm;
                SBUtils.__Global.FreeAndNil(ref algorithm);
                FSignatureAlgorithm = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)algorithm;
            }

            try
            {
                FSignatureAlgorithm = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateFromTag((SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(index));
            }
            catch (Exception ex)
            {
                // DefaultExceptionHandler decides whether the exception propagates. When it
                // returns false, the failure becomes code 8706 instead.
                if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, InternalObjectID))
                {
                    throw;
                }

                return 8706;
            }

            // From here until thisUpdate, every missing or mistyped field is a structural error.
            result = 8705;
            index++;
            if (index >= Tag.Count)
            {
                return result;
            }

            if (!Tag.GetField(index).IsConstrained)
            {
                return result;
            }

            if (!FIssuer.LoadFromTag((SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(index), false))
            {
                return result;
            }

            index++;
            if (index >= Tag.Count)
            {
                return result;
            }

            if (Tag.GetField(index).IsConstrained)
            {
                return result;
            }

            // thisUpdate may be UTCTime (tag 23) or GeneralizedTime (tag 24); any other primitive
            // tag fails.
            if (Tag.GetField(index).TagId == 23)
            {
                FThisUpdate = SBUtils.__Global.UTCTimeToDateTime(SBUtils.__Global.StringOfBytes(((SBASN1Tree.TElASN1SimpleTag)Tag.GetField(index)).Content), false);
            }
            else if (Tag.GetField(index).TagId == 24)
            {
                FThisUpdate = SBUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes(((SBASN1Tree.TElASN1SimpleTag)Tag.GetField(index)).Content));
            }
            else
            {
                return result;
            }

            index++;
            // thisUpdate is the last mandatory field, so from here the result is 0 and running out
            // of children counts as success.
            result = 0;
            if (index >= Tag.Count)
            {
                // DateTime.MinValue marks an absent nextUpdate; SaveCertList checks the same value
                // to leave the field out.
                FNextUpdate = DateTime.MinValue;
                return result;
            }

            // A primitive child here is read as nextUpdate. A constructed child means nextUpdate
            // is absent, so the same index is tried as the revoked list.
            if (!Tag.GetField(index).IsConstrained)
            {
                if (Tag.GetField(index).TagId == 23)
                {
                    FNextUpdate = SBUtils.__Global.UTCTimeToDateTime(SBUtils.__Global.StringOfBytes(((SBASN1Tree.TElASN1SimpleTag)Tag.GetField(index)).Content), false);
                }
                else if (Tag.GetField(index).TagId == 24)
                {
                    FNextUpdate = SBUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes(((SBASN1Tree.TElASN1SimpleTag)Tag.GetField(index)).Content));
                }
                else
                {
                    return result;
                }

                index++;
            }

            if (index >= Tag.Count)
            {
                return result;
            }

            // The revoked list is a constructed SEQUENCE. Its parse result becomes the return
            // value, and any error stops the parse before extensions.
            if (Tag.GetField(index).IsConstrained && Tag.GetField(index).TagId == 48)
            {
                result = ParseRevokedCertificates((SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(index));
                index++;
            }

            if (index >= Tag.Count || result != 0)
            {
                return result;
            }

            // Extensions come wrapped in the constructed context tag 160 and need FVersion 2, as
            // set by a version field; otherwise the code is 8709.
            if (Tag.GetField(index).IsConstrained && Tag.GetField(index).TagId == 160)
            {
                if (FVersion != 2)
                {
                    return 8709;
                }

                result = FExtensions.LoadFromTag((SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(index));
            }
            else
            {
                return result;
            }

            return result;
        }

        /// <summary>
        /// Appends one TElRevocationItem to FItems for each entry SEQUENCE, which holds a serial
        /// INTEGER, a revocation time and optional extensions. Returns 8705 at the first malformed
        /// entry, keeping the entries parsed before it in FItems, and 0 otherwise.
        /// </summary>
        protected internal int ParseRevokedCertificates(SBASN1Tree.TElASN1ConstrainedTag Tag)
        {
            SBASN1Tree.TElASN1ConstrainedTag entry;
            byte[] serialNumber;
            DateTime revocationDate = DateTime.MinValue;
            TElRevocationItem item;
            int result = 8705;
            if (Tag.TagId != 48)
            {
                return result;
            }

            // Reserves room for every entry plus 1024 spare slots, so items added later do not
            // force the list to grow at once.
            FItems.Capacity = Tag.Count + 1024;
            int count = Tag.Count;
            for (int i = 0; i < count; i++)
            {
                if (!Tag.GetField(i).IsConstrained || Tag.GetField(i).TagId != 48)
                {
                    return result;
                }

                entry = (SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(i);
                // Each entry needs at least a serial number and a revocation date.
                if (entry.Count < 2)
                {
                    return result;
                }

                if (entry.GetField(0).IsConstrained || entry.GetField(0).TagId != 2)
                {
                    return result;
                }

                serialNumber = ((SBASN1Tree.TElASN1SimpleTag)entry.GetField(0)).Content;
                // The revocation date, like thisUpdate, is UTCTime (23) or GeneralizedTime (24).
                if (!entry.GetField(1).IsConstrained && entry.GetField(1).TagId == 23)
                {
                    revocationDate = SBUtils.__Global.UTCTimeToDateTime(SBUtils.__Global.StringOfBytes(((SBASN1Tree.TElASN1SimpleTag)entry.GetField(1)).Content), false);
                }
                else if (!entry.GetField(1).IsConstrained && entry.GetField(1).TagId == 24)
                {
                    revocationDate = SBUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes(((SBASN1Tree.TElASN1SimpleTag)entry.GetField(1)).Content));
                }
                else
                {
                    return result;
                }

                // A third element means entry extensions, which need a version 2 list. For
                // example, a list without a version field whose entry has three elements yields
                // 8709.
                if (entry.Count == 3 && FVersion != 2)
                {
                    return 8709;
                }

                item = new TElRevocationItem(this);
                // Entry extensions are parsed now only when delayed loading is off or legacy mode
                // is on; otherwise they are left unparsed. An entry with exactly two elements has
                // no extensions and is marked as loaded.
                if (entry.Count == 3 && (!FUseDelayedLoad || FUseLegacyLoadMode))
                {
                    result = item.Extensions.LoadFromTag((SBASN1Tree.TElASN1ConstrainedTag)entry.GetField(2));
                }
                else if (entry.Count == 2)
                {
                    item.Extensions.FLoaded = true;
                }

                item.SerialNumber = serialNumber;
                item.RevocationDate = revocationDate;
                FItems.Add(item);
            }

            return 0;
        }

        /// <summary>
        /// Writes this list into Tag as a TBS SEQUENCE, in the order ParseCertList reads it.
        /// FSignatureAlgorithm must be set, since it is written without a null check. The version
        /// INTEGER is always written as 1, which both parsers accept and read back as FVersion 2.
        /// Optional parts are written only when present: nextUpdate when not MinValue, the revoked
        /// list when FItems is non-empty, and extensions when any are included.
        /// </summary>
        protected internal void SaveCertList(SBASN1Tree.TElASN1ConstrainedTag Tag, SBX509.TElX509Certificate Certificate)
        {
            Tag.TagId = 48;
            SBASN1Tree.TElASN1SimpleTag simpleTag = (SBASN1Tree.TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
            simpleTag.TagId = 2;
            SBASN1Tree.TElASN1ConstrainedTag constrainedTag;
            byte[] content = SBUtils.__Global.GetByteArrayFromByte((byte)1);
            simpleTag.Content = content;
            SBUtils.__Global.ReleaseArray(ref content);
            constrainedTag = (SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
            FSignatureAlgorithm.SaveToTag(constrainedTag);
            constrainedTag = (SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
            FIssuer.SaveToTag(constrainedTag);
            simpleTag = (SBASN1Tree.TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
            // Times before 2050 are written as UTCTime (tag 23) and later ones as GeneralizedTime
            // (tag 24). For example, a thisUpdate in 2049 gives tag 23 and one in 2050 gives tag
            // 24.
            if (FThisUpdate.Year < 2050)
            {
                simpleTag.TagId = 23;
                content = SBUtils.__Global.BytesOfString(SBUtils.__Global.DateTimeToUTCTime(FThisUpdate, false));
                simpleTag.Content = content;
                SBUtils.__Global.ReleaseArray(ref content);
            }
            else
            {
                simpleTag.TagId = 24;
                content = SBUtils.__Global.BytesOfString(SBUtils.__Global.DateTimeToGeneralizedTime(FThisUpdate));
                simpleTag.Content = content;
                SBUtils.__Global.ReleaseArray(ref content);
            }

            if (FNextUpdate != DateTime.MinValue)
            {
                simpleTag = (SBASN1Tree.TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
                if (FNextUpdate.Year < 2050)
                {
                    simpleTag.TagId = 23;
                    content = SBUtils.__Global.BytesOfString(SBUtils.__Global.DateTimeToUTCTime(FNextUpdate, false));
                    simpleTag.Content = content;
                    SBUtils.__Global.ReleaseArray(ref content);
                }
                else
                {
                    simpleTag.TagId = 24;
                    content = SBUtils.__Global.BytesOfString(SBUtils.__Global.DateTimeToGeneralizedTime(FNextUpdate));
                    simpleTag.Content = content;
                    SBUtils.__Global.ReleaseArray(ref content);
                }
            }

            // An empty list leaves out the revoked SEQUENCE entirely, which ParseCertList accepts
            // because the field is optional.
            if (FItems.Count > 0)
            {
                constrainedTag = (SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
                SaveRevokedCertificates(constrainedTag);
            }

            // Extensions are nested as a SEQUENCE inside a constructed tag 160, the shape that
            // ParseCertList and HandleSPTBSExtensions look for.
            if (FExtensions.Included != 0 || FExtensions.OtherCount > 0)
            {
                constrainedTag = (SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
                constrainedTag.TagId = 160;
                constrainedTag = (SBASN1Tree.TElASN1ConstrainedTag)constrainedTag.GetField(constrainedTag.AddField(true));
                FExtensions.SaveToTag(constrainedTag);
            }
        }

        /// <summary>
        /// Writes one SEQUENCE per item, in the layout ParseRevokedCertificates reads: serial
        /// INTEGER, revocation time and, when the item has any extensions, an extensions tag. The
        /// caller supplies the constrained tag, and it is retagged as a SEQUENCE here.
        /// </summary>
        protected internal void SaveRevokedCertificates(SBASN1Tree.TElASN1ConstrainedTag Tag)
        {
            Tag.TagId = 48;
            SBASN1Tree.TElASN1ConstrainedTag entry;
            SBASN1Tree.TElASN1ConstrainedTag extensionsTag;
            SBASN1Tree.TElASN1SimpleTag simpleTag;
            byte[] content;
            int count = FItems.Count;
            for (int i = 0; i < count; i++)
            {
                // Items are assumed non-null here, unlike in ClearList.
                TElRevocationItem item = FItems[i] as TElRevocationItem;
                entry = (SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
                entry.TagId = 48;
                simpleTag = (SBASN1Tree.TElASN1SimpleTag)entry.GetField(entry.AddField(false));
                simpleTag.TagId = 2;
                simpleTag.Content = item.SerialNumber;
                simpleTag = (SBASN1Tree.TElASN1SimpleTag)entry.GetField(entry.AddField(false));
                DateTime revocationDate = item.RevocationDate;
                // Uses the same 2050 cut-over between UTCTime and GeneralizedTime as SaveCertList.
                if (revocationDate.Year < 2050)
                {
                    simpleTag.TagId = 23;
                    content = SBUtils.__Global.BytesOfString(SBUtils.__Global.DateTimeToUTCTime(item.RevocationDate, false));
                    simpleTag.Content = content;
                    SBUtils.__Global.ReleaseArray(ref content);
                }
                else
                {
                    simpleTag.TagId = 24;
                    content = SBUtils.__Global.BytesOfString(SBUtils.__Global.DateTimeToGeneralizedTime(item.RevocationDate));
                    simpleTag.Content = content;
                    SBUtils.__Global.ReleaseArray(ref content);
                }

                if (item.Extensions.Included != 0 || item.Extensions.OtherCount > 0)
                {
                    extensionsTag = (SBASN1Tree.TElASN1ConstrainedTag)entry.GetField(entry.AddField(true));
                    item.Extensions.SaveToTag(extensionsTag);
                }
            }
        }

        /// <summary>
        /// Frees and removes items from the end, so no element has to shift. It then drops the
        /// loaded binary and the TBS location, leaving no parsed data. Null slots are removed
        /// without calling Free.
        /// </summary>
        protected internal void ClearList()
        {
            while (FItems.Count > 0)
            {
                if (FItems[FItems.Count - 1] != null)
                {
                    (FItems[FItems.Count - 1] as TElRevocationItem).Free();
                }

                FItems.RemoveAt(FItems.Count - 1);
            }

            SBUtils.__Global.SetLength(ref FCRLBinary, 0);
            FTBSOffset = 0;
            FTBSLen = 0;
        }

        protected internal int GetCount()
        {
            return FItems.Count;
        }

        /// <summary>
        /// Appends without checking for duplicates and always reports success; the item then
        /// belongs to this list.
        /// </summary>
        protected internal override bool AddItemToList(TElRevocationItem Item)
        {
            FItems.Add(Item);
            return true;
        }

        /// <summary>
        /// Runs when the walker reaches the TBS SEQUENCE and records the offset and size of the
        /// whole tag within FCRLBinary. These offsets hold because LoadFromBuffer walks FCRLBinary
        /// from index 0. Continue lets the walker descend into the fields.
        /// </summary>
        protected internal void HandleSPTBSCertList(object Sender, SBASN1Tree.TElASN1TagPath Path, SBASN1Tree.TElASN1TagInfo TagInfo, ref SBASN1Tree.TSBASN1TagPathAction Action)
        {
            FTBSOffset = (int)TagInfo.Offset;
            FTBSLen = (int)TagInfo.Size;
            Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
        }

        protected internal void HandleSPTBSVersion(object Sender, SBASN1Tree.TElASN1TagPath Path, SBASN1Tree.TElASN1TagInfo TagInfo, ref SBASN1Tree.TSBASN1TagPathAction Action)
        {
            // Applies the same rule as ParseCertList: exactly one content byte of 1 or 2, and both
            // give FVersion 2. Anything else stops the walk.
            if (TagInfo.ContentSize != 1L || (FCRLBinary[(int)TagInfo.ContentOffset] != 2 && FCRLBinary[(int)TagInfo.ContentOffset] != 1))
            {
                Action = SBASN1Tree.TSBASN1TagPathAction.tpaTerminate;
            }
            else
            {
                FVersion = 2;
                Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
            }
        }

        /// <summary>
        /// Handles the algorithm SEQUENCE at child 1, or at child 0 when the version is absent. The
        /// known paths assume a version at child 0, so when the algorithm is at index 0 every path
        /// below the TBS SEQUENCE moves one position earlier. For example, issuer 2,2 becomes 1,1
        /// and thisUpdate 3,3 becomes 2,2. The algorithm is then built from its bytes and the
        /// walker skips its children.
        /// </summary>
        protected internal void HandleSPTBSSignatureAlgorithm(object Sender, SBASN1Tree.TElASN1TagPath Path, SBASN1Tree.TElASN1TagInfo TagInfo, ref SBASN1Tree.TSBASN1TagPathAction Action)
        {
            if (TagInfo.Index == 0)
            {
                SBASN1Tree.TElASN1SmartStreamProcessor processor = Sender as SBASN1Tree.TElASN1SmartStreamProcessor;
                int pathCount = processor.PathCount;
                for (int i = 0; i < pathCount; i++)
                {
                    SBASN1Tree.TElASN1TagPath knownPath = processor[i];
                    // Only paths of at least three elements that start with the two outer
                    // SEQUENCEs are shifted, and only when their third element has a MinIndex of 1
                    // or more. The index-0 algorithm path therefore stays as it is.
                    if (knownPath.ElementCount >= 3 && knownPath[0].Equals(48, true, 0, 0) && knownPath[1].Equals(48, true, 0, 0) && knownPath[2].MinIndex >= 1)
                    {
                        knownPath[2].MinIndex = knownPath[2].MinIndex - 1;
                        knownPath[2].MaxIndex = knownPath[2].MaxIndex - 1;
                    }
                }
            }

            if (FSignatureAlgorithm != null)
            {
                object algorithm = FSignatureAlgorithm;
                SBUtils.__Global.FreeAndNil(ref algorithm);
                FSignatureAlgorithm = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)algorithm;
            }

            try
            {
                FSignatureAlgorithm = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateFromBuffer(FCRLBinary, (int)TagInfo.Offset, (int)TagInfo.Size);
                Action = SBASN1Tree.TSBASN1TagPathAction.tpaSkip;
            }
            catch (Exception ex)
            {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, InternalObjectID))
                {
                    throw;
                }

                // A bad algorithm stores code 8706 for LoadFromBufferStreamWalk and stops the
                // walk.
                FAsyncLoadResult = 8706;
                Action = SBASN1Tree.TSBASN1TagPathAction.tpaTerminate;
            }
        }

        /// <summary>
        /// Loads the issuer from the bytes of the whole tag. On success the walker skips the
        /// children, since FIssuer already holds them.
        /// </summary>
        protected internal void HandleSPTBSIssuer(object Sender, SBASN1Tree.TElASN1TagPath Path, SBASN1Tree.TElASN1TagInfo TagInfo, ref SBASN1Tree.TSBASN1TagPathAction Action)
        {
            if (FIssuer.LoadFromBuffer(FCRLBinary, (int)TagInfo.Offset, (int)TagInfo.Size, false))
            {
                Action = SBASN1Tree.TSBASN1TagPathAction.tpaSkip;
            }
            else
            {
                Action = SBASN1Tree.TSBASN1TagPathAction.tpaTerminate;
            }
        }

        /// <summary>
        /// Decodes thisUpdate from the content bytes according to the tag, UTCTime (23) or
        /// GeneralizedTime (24); any other tag stops the walk.
        /// </summary>
        protected internal void HandleSPTBSThisUpdate(object Sender, SBASN1Tree.TElASN1TagPath Path, SBASN1Tree.TElASN1TagInfo TagInfo, ref SBASN1Tree.TSBASN1TagPathAction Action)
        {
            string timeString = SBUtils.__Global.StringOfBytes(FCRLBinary, (int)TagInfo.ContentOffset, (int)TagInfo.ContentSize);
            Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
            if (TagInfo.TagID == 23)
            {
                FThisUpdate = SBUtils.__Global.UTCTimeToDateTime(timeString, false);
            }
            else if (TagInfo.TagID == 24)
            {
                FThisUpdate = SBUtils.__Global.GeneralizedTimeToDateTime(timeString);
            }
            else
            {
                Action = SBASN1Tree.TSBASN1TagPathAction.tpaTerminate;
            }
        }

        /// <summary>
        /// Counterpart of HandleSPTBSThisUpdate for nextUpdate, registered at child 4; after a
        /// missing version has been handled, that becomes child 3.
        /// </summary>
        protected internal void HandleSPTBSNextUpdate(object Sender, SBASN1Tree.TElASN1TagPath Path, SBASN1Tree.TElASN1TagInfo TagInfo, ref SBASN1Tree.TSBASN1TagPathAction Action)
        {
            string timeString = SBUtils.__Global.StringOfBytes(FCRLBinary, (int)TagInfo.ContentOffset, (int)TagInfo.ContentSize);
            Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
            if (TagInfo.TagID == 23)
            {
                FNextUpdate = SBUtils.__Global.UTCTimeToDateTime(timeString, false);
            }
            else if (TagInfo.TagID == 24)
            {
                FNextUpdate = SBUtils.__Global.GeneralizedTimeToDateTime(timeString);
            }
            else
            {
                Action = SBASN1Tree.TSBASN1TagPathAction.tpaTerminate;
            }
        }

        /// <summary>
        /// Runs when a constructed SEQUENCE fills the nextUpdate slot, which means nextUpdate is
        /// absent and this SEQUENCE is the revoked list. It sets FNextUpdate to MinValue and moves
        /// every TBS path at or after this index one position earlier. With a version present the
        /// tag is at index 4: the revoked list path 5,5 becomes 4,4, the extensions range 5..6
        /// becomes 4..5 and nextUpdate 4,4 becomes 3,3, while issuer 2,2 is untouched.
        /// </summary>
        protected internal void HandleSPTBSCertListSeqNoNextUpdate(object Sender, SBASN1Tree.TElASN1TagPath Path, SBASN1Tree.TElASN1TagInfo TagInfo, ref SBASN1Tree.TSBASN1TagPathAction Action)
        {
            FNextUpdate = DateTime.MinValue;
            SBASN1Tree.TElASN1SmartStreamProcessor processor = Sender as SBASN1Tree.TElASN1SmartStreamProcessor;
            int pathCount = processor.PathCount;
            for (int i = 0; i < pathCount; i++)
            {
                SBASN1Tree.TElASN1TagPath knownPath = processor[i];
                if (knownPath.ElementCount >= 3 && knownPath[0].Equals(48, true, 0, 0) && knownPath[1].Equals(48, true, 0, 0) && knownPath[2].MinIndex >= TagInfo.Index)
                {
                    knownPath[2].MinIndex = knownPath[2].MinIndex - 1;
                    knownPath[2].MaxIndex = knownPath[2].MaxIndex - 1;
                }
            }
        }

        /// <summary>
        /// Starts a new revoked entry; the serial, date and extension handlers that follow fill in
        /// the last item of FItems.
        /// </summary>
        protected internal void HandleSPTBSEntrySeq(object Sender, SBASN1Tree.TElASN1TagPath Path, SBASN1Tree.TElASN1TagInfo TagInfo, ref SBASN1Tree.TSBASN1TagPathAction Action)
        {
            FItems.Add(new TElRevocationItem(this));
        }

        protected internal void HandleSPTBSEntrySerial(object Sender, SBASN1Tree.TElASN1TagPath Path, SBASN1Tree.TElASN1TagInfo TagInfo, ref SBASN1Tree.TSBASN1TagPathAction Action)
        {
            // Ignores entry data that arrives before any item has been created.
            if (FItems.Count == 0)
            {
                return;
            }

            (FItems[FItems.Count - 1] as TElRevocationItem).FSerialNumber = SBUtils.__Global.CloneArray(FCRLBinary, (int)TagInfo.ContentOffset, (int)TagInfo.ContentSize);
            Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
        }

        protected internal void HandleSPTBSEntryRevDate(object Sender, SBASN1Tree.TElASN1TagPath Path, SBASN1Tree.TElASN1TagInfo TagInfo, ref SBASN1Tree.TSBASN1TagPathAction Action)
        {
            if (FItems.Count == 0)
            {
                return;
            }

            DateTime revocationDate;
            string timeString = SBUtils.__Global.StringOfBytes(FCRLBinary, (int)TagInfo.ContentOffset, (int)TagInfo.ContentSize);
            Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
            if (TagInfo.TagID == 23)
            {
                revocationDate = SBUtils.__Global.UTCTimeToDateTime(timeString, false);
            }
            else if (TagInfo.TagID == 24)
            {
                revocationDate = SBUtils.__Global.GeneralizedTimeToDateTime(timeString);
            }
            else
            {
                Action = SBASN1Tree.TSBASN1TagPathAction.tpaTerminate;
                return;
            }

            (FItems[FItems.Count - 1] as TElRevocationItem).FRevocationDate = revocationDate;
        }

        /// <summary>
        /// With delayed loading, only the offset and size of the entry's extensions tag are stored
        /// on the item, and the walker skips its contents. Otherwise the walk descends, and the
        /// per-extension handlers, which are registered only in that mode, build the extensions.
        /// </summary>
        protected internal void HandleSPTBSEntryExtensions(object Sender, SBASN1Tree.TElASN1TagPath Path, SBASN1Tree.TElASN1TagInfo TagInfo, ref SBASN1Tree.TSBASN1TagPathAction Action)
        {
            if (FItems.Count == 0)
            {
                return;
            }

            if (FUseDelayedLoad)
            {
                (FItems[FItems.Count - 1] as TElRevocationItem).FExtensionsOffset = TagInfo.Offset;
                (FItems[FItems.Count - 1] as TElRevocationItem).FExtensionsLength = (int)TagInfo.Size;
                Action = SBASN1Tree.TSBASN1TagPathAction.tpaSkip;
            }
            else
            {
                Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
            }
        }

        /// <summary>
        /// Starts each extension by clearing the OID length and criticality, so values from the
        /// previous extension do not carry over when the BOOLEAN is omitted.
        /// </summary>
        protected internal void HandleSPTBSEntryExtensionsExtSeq(object Sender, SBASN1Tree.TElASN1TagPath Path, SBASN1Tree.TElASN1TagInfo TagInfo, ref SBASN1Tree.TSBASN1TagPathAction Action)
        {
            FAsyncExtOIDLen = 0;
            FAsyncExtCritical = false;
        }

        /// <summary>
        /// Copies the OID content into FAsyncExtOID, growing the buffer only when the OID is
        /// longer. For example, with the initial 32-byte buffer a 9-byte OID is copied in place and
        /// FAsyncExtOIDLen becomes 9.
        /// </summary>
        protected internal void HandleSPTBSEntryExtensionsExtOID(object Sender, SBASN1Tree.TElASN1TagPath Path, SBASN1Tree.TElASN1TagInfo TagInfo, ref SBASN1Tree.TSBASN1TagPathAction Action)
        {
            int currentLength = FAsyncExtOID != null ? FAsyncExtOID.Length : 0;
            if (TagInfo.ContentSize > currentLength)
            {
                SBUtils.__Global.SetLength(ref FAsyncExtOID, (int)TagInfo.ContentSize);
            }

            FAsyncExtOIDLen = (int)TagInfo.ContentSize;
            SBUtils.__Global.SBMove(FCRLBinary, (int)TagInfo.ContentOffset, FAsyncExtOID, 0, FAsyncExtOIDLen);
        }

        protected internal void HandleSPTBSEntryExtensionsExtCritical(object Sender, SBASN1Tree.TElASN1TagPath Path, SBASN1Tree.TElASN1TagInfo TagInfo, ref SBASN1Tree.TSBASN1TagPathAction Action)
        {
            // The optional BOOLEAN sits at child 1. Any non-zero first content byte counts as
            // true, and empty content counts as false.
            FAsyncExtCritical = TagInfo.ContentSize > 0L && FCRLBinary[(int)TagInfo.ContentOffset] != 0;
        }

        /// <summary>
        /// Adds the extension to the last item, using the OID and criticality gathered by the
        /// handlers before it. The value path accepts child 1 or 2, so it matches with or without
        /// the BOOLEAN.
        /// </summary>
        protected internal void HandleSPTBSEntryExtensionsExtValue(object Sender, SBASN1Tree.TElASN1TagPath Path, SBASN1Tree.TElASN1TagInfo TagInfo, ref SBASN1Tree.TSBASN1TagPathAction Action)
        {
            (FItems[FItems.Count - 1] as TElRevocationItem).Extensions.AddExtension(FAsyncExtOID, 0, FAsyncExtOIDLen, FAsyncExtCritical, FCRLBinary, (int)TagInfo.ContentOffset, (int)TagInfo.ContentSize);
        }

        /// <summary>
        /// Parses the extensions tag 160, found at child 5 or 6 depending on whether a revoked list
        /// precedes it. A list whose FVersion is not 2 yields 8705. Otherwise the tag's bytes are
        /// loaded into a temporary tree, which must hold exactly one constructed 160 tag, and
        /// FExtensions loads from it. The temporary tree is freed in every case. The walk skips on
        /// success and stops on any error.
        /// </summary>
        protected internal void HandleSPTBSExtensions(object Sender, SBASN1Tree.TElASN1TagPath Path, SBASN1Tree.TElASN1TagInfo TagInfo, ref SBASN1Tree.TSBASN1TagPathAction Action)
        {
            if (FVersion != 2)
            {
                FAsyncLoadResult = 8705;
            }
            else
            {
                SBASN1Tree.TElASN1ConstrainedTag extensionsTag = new SBASN1Tree.TElASN1ConstrainedTag();
                try
                {
                    if (extensionsTag.LoadFromBuffer(FCRLBinary, (int)TagInfo.Offset, (int)TagInfo.Size))
                    {
                        if (extensionsTag.Count == 1 && extensionsTag.GetField(0).CheckType(160, true))
                        {
                            FAsyncLoadResult = FExtensions.LoadFromTag((SBASN1Tree.TElASN1ConstrainedTag)extensionsTag.GetField(0));
                        }
                        else
                        {
                            FAsyncLoadResult = 8705;
                        }
                    }
                    else
                    {
                        FAsyncLoadResult = 8705;
                    }
                }
                finally
                {
                    object tagObject = extensionsTag;
                    SBUtils.__Global.FreeAndNil(ref tagObject);
                    extensionsTag = (SBASN1Tree.TElASN1ConstrainedTag)tagObject;
                }
            }

            if (FAsyncLoadResult == 0)
            {
                Action = SBASN1Tree.TSBASN1TagPathAction.tpaSkip;
            }
            else
            {
                Action = SBASN1Tree.TSBASN1TagPathAction.tpaTerminate;
            }
        }

        /// <summary>
        /// Runs for the outer algorithm after the TBS part, so it relies on
        /// HandleSPTBSSignatureAlgorithm having set FSignatureAlgorithm earlier in the walk. A
        /// mismatch or a parse failure stores 8708 and stops the walk, and the temporary algorithm
        /// is freed either way.
        /// </summary>
        protected internal void HandleSPSignatureAlgorithm(object Sender, SBASN1Tree.TElASN1TagPath Path, SBASN1Tree.TElASN1TagInfo TagInfo, ref SBASN1Tree.TSBASN1TagPathAction Action)
        {
            try
            {
                SBAlgorithmIdentifier.TElAlgorithmIdentifier algorithm = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateFromBuffer(FCRLBinary, (int)TagInfo.Offset, (int)TagInfo.Size);
                try
                {
                    if (!algorithm.Equals(FSignatureAlgorithm))
                    {
                        FAsyncLoadResult = 8708;
                    }
                }
                finally
                {
                    object algorithmObject = algorithm;
                    SBUtils.__Global.FreeAndNil(ref algorithmObject);
                    algorithm = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)algorithmObject;
                }
            }
            catch (Exception ex)
            {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, InternalObjectID))
                {
                    throw;
                }

                FAsyncLoadResult = 8708;
            }

            // Also stops on an error stored by an earlier handler, since FAsyncLoadResult is not
            // cleared here.
            if (FAsyncLoadResult == 0)
            {
                Action = SBASN1Tree.TSBASN1TagPathAction.tpaSkip;
            }
            else
            {
                Action = SBASN1Tree.TSBASN1TagPathAction.tpaTerminate;
            }
        }

        /// <summary>
        /// Stores the BIT STRING content as the signature. The first content byte of a DER BIT
        /// STRING counts unused bits, and it is removed only when zero. For example, content 00 AB
        /// CD becomes AB CD, while 05 AB is kept whole.
        /// </summary>
        protected internal void HandleSPSignature(object Sender, SBASN1Tree.TElASN1TagPath Path, SBASN1Tree.TElASN1TagInfo TagInfo, ref SBASN1Tree.TSBASN1TagPathAction Action)
        {
            FSignature = SBUtils.__Global.CloneArray(FCRLBinary, (int)TagInfo.ContentOffset, (int)TagInfo.ContentSize);
            int length = FSignature != null ? FSignature.Length : 0;
            if (length > 0 && FSignature[0] == 0)
            {
                FSignature = SBUtils.__Global.CloneArray(FSignature, 1, length - 1);
            }

            Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
        }

        /// <summary>
        /// Throws EElCRLError with code 8705 and the tag's full path instead of returning a code.
        /// </summary>
        protected internal void HandleSPUnknownPath(object Sender, SBASN1Tree.TElASN1TagPath Path, SBASN1Tree.TElASN1TagInfo TagInfo, ref SBASN1Tree.TSBASN1TagPathAction Action)
        {
            throw new EElCRLError(8705, "A tag with unexpected path detected: " + TagInfo.SaveToStringFullPath());
        }

        /// <summary>
        /// Builds a full ASN.1 tree from the buffer and checks the outer shape. There must be one
        /// top-level SEQUENCE with exactly three children: the TBS SEQUENCE, the signature
        /// algorithm and a BIT STRING (tag 3). The TBS part goes through ParseCertList, and the
        /// outer algorithm must then equal the one inside it. The tree is freed on every path.
        /// </summary>
        protected internal int LoadFromBufferLegacy(byte[] Buffer, int StartIndex, int Size)
        {
            SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
            SBASN1Tree.TElASN1ConstrainedTag root = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
            try
            {
                int loadedSize = root.LoadFromBufferSingle(Buffer, StartIndex, Size, FUseDelayedLoad);
                // LoadFromBufferSingle reports -1 when it cannot read a top-level element.
                if (loadedSize == -1)
                {
                    return 8705;
                }

                if (root.Count != 1)
                {
                    return 8705;
                }

                if (!root.GetField(0).IsConstrained || root.GetField(0).TagId != 48)
                {
                    return 8705;
                }

                SBASN1Tree.TElASN1ConstrainedTag certList = (SBASN1Tree.TElASN1ConstrainedTag)root.GetField(0);
                if (certList.Count != 3)
                {
                    return 8705;
                }

                if (!certList.GetField(0).IsConstrained)
                {
                    return 8705;
                }

                int result = ParseCertList((SBASN1Tree.TElASN1ConstrainedTag)certList.GetField(0));
                if (result != 0)
                {
                    return result;
                }

                // The TBS location is taken from the parsed tag, filling the same fields as the
                // stream walker's HandleSPTBSCertList.
                FTBSOffset = (int)certList.GetField(0).TagOffset;
                FTBSLen = (int)certList.GetField(0).TagSize;
                if (!certList.GetField(1).IsConstrained)
                {
                    return 8708;
                }

                SBAlgorithmIdentifier.TElAlgorithmIdentifier algorithm;
                try
                {
                    algorithm = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateFromTag((SBASN1Tree.TElASN1ConstrainedTag)certList.GetField(1));
                }
                catch (Exception ex)
                {
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, InternalObjectID))
                    {
                        throw;
                    }

                    return 8708;
                }

                // The temporary algorithm is freed before its comparison result is acted on, so
                // the early return below does not skip the free.
                bool algorithmMatches = algorithm.Equals(FSignatureAlgorithm);
                object algorithmObject = algorithm;
                SBUtils.__Global.FreeAndNil(ref algorithmObject);
                algorithm = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)algorithmObject;
                if (!algorithmMatches)
                {
                    return 8708;
                }

                if (certList.GetField(2).IsConstrained || certList.GetField(2).TagId != 3)
                {
                    return 8705;
                }

                FSignature = ((SBASN1Tree.TElASN1SimpleTag)certList.GetField(2)).Content;
                int signatureLength = FSignature != null ? FSignature.Length : 0;
                // Removes a leading zero byte the same way as HandleSPSignature.
                if (signatureLength > 0 && FSignature[0] == 0)
                {
                    FSignature = SBUtils.__Global.CloneArray(FSignature, 1, signatureLength - 1);
                }

                // Keeps exactly loadedSize bytes. When called from LoadFromBuffer, Buffer is
                // FCRLBinary itself, so any bytes after the top-level element are dropped.
                FCRLBinary = SBUtils.__Global.CloneArray(Buffer, StartIndex, loadedSize);
                return 0;
            }
            finally
            {
                object rootObject = root;
                SBUtils.__Global.FreeAndNil(ref rootObject);
                root = (SBASN1Tree.TElASN1ConstrainedTag)rootObject;
            }
        }

        /// <summary>
        /// Walks the buffer with a stream processor instead of building a tree. Each known path
        /// gives, at every level, a tag, a constructed flag and a child index range, the MinIndex
        /// and MaxIndex the handlers shift. A handler runs when its path is met, and unknown paths
        /// are not tolerated. The indexes assume a version at child 0 and a nextUpdate at child 4;
        /// the algorithm and no-nextUpdate handlers shift them when those fields are missing. The
        /// finally block reports any code stored in FAsyncLoadResult.
        /// </summary>
        protected internal int LoadFromBufferStreamWalk(byte[] Buffer, int StartIndex, int Size)
        {
            SBASN1Tree.TElASN1SmartStreamProcessor processor;
            int result = 8705;
            FAsyncLoadResult = 0;
            SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
            processor = new SBASN1Tree.TElASN1SmartStreamProcessor();
            try
            {
                processor.TolerateUnknownPaths = false;
                // The outer SEQUENCE has no handler; registering it lets the walk enter the
                // certificate list.
                processor.AddKnownPath("SEQUENCE,true,0,0");
                processor.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0", new SBASN1Tree.TSBASN1TagPathHandler(HandleSPTBSCertList));
                processor.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:INTEGER,false,0,0", new SBASN1Tree.TSBASN1TagPathHandler(HandleSPTBSVersion));
                // The algorithm is registered at index 1 and at index 0, so a list without a
                // version is also recognised.
                processor.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:SEQUENCE,true,1,1", new SBASN1Tree.TSBASN1TagPathHandler(HandleSPTBSSignatureAlgorithm));
                processor.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:SEQUENCE,true,0,0", new SBASN1Tree.TSBASN1TagPathHandler(HandleSPTBSSignatureAlgorithm));
                processor.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:SEQUENCE,true,2,2", new SBASN1Tree.TSBASN1TagPathHandler(HandleSPTBSIssuer));
                processor.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:UTCTIME,false,3,3", new SBASN1Tree.TSBASN1TagPathHandler(HandleSPTBSThisUpdate));
                processor.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:GENERALIZEDTIME,false,3,3", new SBASN1Tree.TSBASN1TagPathHandler(HandleSPTBSThisUpdate));
                processor.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:UTCTIME,false,4,4", new SBASN1Tree.TSBASN1TagPathHandler(HandleSPTBSNextUpdate));
                processor.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:GENERALIZEDTIME,false,4,4", new SBASN1Tree.TSBASN1TagPathHandler(HandleSPTBSNextUpdate));
                // A constructed SEQUENCE in the nextUpdate slot means nextUpdate is missing and
                // that SEQUENCE is the revoked list.
                processor.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:SEQUENCE,true,4,4", new SBASN1Tree.TSBASN1TagPathHandler(HandleSPTBSCertListSeqNoNextUpdate));
                // The revoked list itself needs no handler; each of its entries, at any index up
                // to int.MaxValue, creates an item.
                processor.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:SEQUENCE,true,5,5");
                processor.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:SEQUENCE,true,5,5:SEQUENCE,true,0,2147483647", new SBASN1Tree.TSBASN1TagPathHandler(HandleSPTBSEntrySeq));
                processor.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:SEQUENCE,true,5,5:SEQUENCE,true,0,2147483647:INTEGER,false,0,0", new SBASN1Tree.TSBASN1TagPathHandler(HandleSPTBSEntrySerial));
                processor.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:SEQUENCE,true,5,5:SEQUENCE,true,0,2147483647:UTCTIME,false,1,1", new SBASN1Tree.TSBASN1TagPathHandler(HandleSPTBSEntryRevDate));
                processor.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:SEQUENCE,true,5,5:SEQUENCE,true,0,2147483647:GENERALIZEDTIME,false,1,1", new SBASN1Tree.TSBASN1TagPathHandler(HandleSPTBSEntryRevDate));
                processor.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:SEQUENCE,true,5,5:SEQUENCE,true,0,2147483647:SEQUENCE,true,2,2", new SBASN1Tree.TSBASN1TagPathHandler(HandleSPTBSEntryExtensions));
                // Per-extension paths are added only for eager loading. With delayed loading,
                // HandleSPTBSEntryExtensions skips the extensions tag, so these paths would not be
                // reached.
                if (!FUseDelayedLoad)
                {
                    processor.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:SEQUENCE,true,5,5:SEQUENCE,true,0,2147483647:SEQUENCE,true,2,2:SEQUENCE,true,0,2147483647", new SBASN1Tree.TSBASN1TagPathHandler(HandleSPTBSEntryExtensionsExtSeq));
                    processor.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:SEQUENCE,true,5,5:SEQUENCE,true,0,2147483647:SEQUENCE,true,2,2:SEQUENCE,true,0,2147483647:OBJECT,false,0,0", new SBASN1Tree.TSBASN1TagPathHandler(HandleSPTBSEntryExtensionsExtOID));
                    processor.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:SEQUENCE,true,5,5:SEQUENCE,true,0,2147483647:SEQUENCE,true,2,2:SEQUENCE,true,0,2147483647:BOOLEAN,false,1,1", new SBASN1Tree.TSBASN1TagPathHandler(HandleSPTBSEntryExtensionsExtCritical));
                    processor.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:SEQUENCE,true,5,5:SEQUENCE,true,0,2147483647:SEQUENCE,true,2,2:SEQUENCE,true,0,2147483647:OCTET STRING,false,1,2", new SBASN1Tree.TSBASN1TagPathHandler(HandleSPTBSEntryExtensionsExtValue));
                }

                // Before any shifting, extensions sit at child 5 when there is no revoked list and
                // at child 6 when there is one.
                processor.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:160,true,5,6", new SBASN1Tree.TSBASN1TagPathHandler(HandleSPTBSExtensions));
                processor.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,1,1", new SBASN1Tree.TSBASN1TagPathHandler(HandleSPSignatureAlgorithm));
                processor.AddKnownPath("SEQUENCE,true,0,0:BIT STRING,false,2,2", new SBASN1Tree.TSBASN1TagPathHandler(HandleSPSignature));
                // ProcessBuffer returns -1 on failure. Any other value counts as success unless a
                // handler stored an error code.
                if (processor.ProcessBuffer(Buffer, StartIndex, Size, true) != -1)
                {
                    result = 0;
                }
            }
            finally
            {
                if (FAsyncLoadResult != 0)
                {
                    result = FAsyncLoadResult;
                }

                object processorObject = processor;
                SBUtils.__Global.FreeAndNil(ref processorObject);
                processor = (SBASN1Tree.TElASN1SmartStreamProcessor)processorObject;
            }

            return result;
        }

        /// <summary>
        /// Returns the stored item itself rather than a new one; no range check is made here.
        /// </summary>
        public TElRevocationItem GetItems(int Index)
        {
            return FItems[Index] as TElRevocationItem;
        }

        /// <summary>
        /// Throws code 8716 for a null slot; otherwise returns the serial array held by the item.
        /// </summary>
        public byte[] GetSerialNumbers(int Index)
        {
            if (FItems[Index] == null)
            {
                throw new EElCRLError(8716, "Internal error");
            }

            return (FItems[Index] as TElRevocationItem).FSerialNumber;
        }

        public DateTime GetRevocationDates(int Index)
        {
            if (FItems[Index] == null)
            {
                throw new EElCRLError(8716, "Internal error");
            }

            return (FItems[Index] as TElRevocationItem).FRevocationDate;
        }

        /// <summary>
        /// By default delayed loading is on and legacy mode is off, so LoadFromBuffer uses the
        /// stream walk and leaves entry extensions unparsed. The 32-byte OID buffer is allocated up
        /// front for the extension handlers.
        /// </summary>
        public TElCertificateRevocationList(SBBaseClasses.Component Owner)
        {
            FSignatureAlgorithm = null;
            FItems = new SBLists.ArrayList();
            FTBSOffset = 0;
            FTBSLen = 0;
            FUseDelayedLoad = true;
            FUseLegacyLoadMode = false;
            SBUtils.__Global.SetLength(ref FAsyncExtOID, 32);
            FAsyncExtOIDLen = 0;
            FAsyncExtCritical = false;
            fxg = false;
        }

        public TElCertificateRevocationList() : this((SBBaseClasses.Component)null)
        {
        }

        /// <summary>
        /// Frees the items through ClearList before freeing the list itself, then the signature
        /// algorithm, and only then calls the base Destroy.
        /// </summary>
        public override void Destroy()
        {
            ClearList();
            object itemsObject = FItems;
            SBUtils.__Global.FreeAndNil(ref itemsObject);
            FItems = (SBLists.ArrayList)itemsObject;
            if (FSignatureAlgorithm != null)
            {
                object algorithmObject = FSignatureAlgorithm;
                SBUtils.__Global.FreeAndNil(ref algorithmObject);
                FSignatureAlgorithm = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)algorithmObject;
            }

            base.Destroy();
        }

        /// <summary>
        /// Opens the file read-only while letting others read it, and delegates to the stream
        /// overload. Errors, such as a missing file, go through DefaultExceptionHandler; when it
        /// does not rethrow, 0 is returned.
        /// </summary>
        public static int DetectCRLFileFormat(string FileName)
        {
            int result = 0;
            try
            {
                System.IO.FileStream stream = new System.IO.FileStream(FileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
                try
                {
                    result = DetectCRLFileFormat((System.IO.Stream)stream);
                }
                finally
                {
                    stream.Close();
                }
            }
            catch (Exception ex)
            {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
                {
                    throw;
                }
            }

            return result;
        }

        /// <summary>
        /// Reads everything from the current position to the end, then restores the position, so
        /// the caller's stream is left where it was. It uses Position and Length, which need a
        /// seekable stream.
        /// </summary>
        public static int DetectCRLFileFormat(System.IO.Stream Stream)
        {
            byte[] buffer = null;
            int position = (int)Stream.Position;
            int count = (int)(Stream.Length - Stream.Position);
            SBUtils.__Global.SetLength(ref buffer, count);
            Stream.Read(buffer, 0, count);
            Stream.Position = position;
            int result = DetectCRLFileFormat(buffer);
            SBUtils.__Global.ReleaseArray(ref buffer);
            return result;
        }

        /// <summary>
        /// Tries the buffer as a list in two ways. First LoadFromBuffer, which also accepts Base64
        /// text, returns 1 when CRLSize ends up above 0. Then PEM loading with an empty second
        /// argument returns 2 on a positive CRLSize or code 7426. Other PEM codes are raised and
        /// caught like errors from the first attempt, so 0 is returned when neither attempt
        /// succeeds. The temporary list is freed in every case.
        /// </summary>
        public static int DetectCRLFileFormat(byte[] Buffer)
        {
            int result = 0;
            TElCertificateRevocationList crl = new TElCertificateRevocationList((SBBaseClasses.Component)null);
            try
            {
                try
                {
                    try
                    {
                        crl.LoadFromBuffer(Buffer, 0, Buffer != null ? Buffer.Length : 0);
                        if (crl.CRLSize > 0)
                        {
                            return 1;
                        }
                    }
                    catch (Exception ex)
                    {
                        if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
                        {
                            throw;
                        }
                    }

                    try
                    {
                        int pemResult = crl.LoadFromBufferPEM(Buffer, "");
                        if (pemResult != 0 && pemResult != 7426)
                        {
                            SBPEM.__Global.RaisePEMError(pemResult);
                        }

                        if (pemResult == 7426 || crl.CRLSize > 0)
                        {
                            return 2;
                        }
                    }
                    catch (Exception ex)
                    {
                        if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
                        {
                            throw;
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
                    {
                        throw;
                    }
                }
            }
            finally
            {
                object crlObject = crl;
                SBUtils.__Global.FreeAndNil(ref crlObject);
                crl = (TElCertificateRevocationList)crlObject;
            }

            return result;
        }

        /// <summary>
        /// Adds the certificate as revoked at the current UTC time and returns its new index, or
        /// -1. For each attribute OID of this list's issuer, the certificate's issuer must hold the
        /// same value under that OID; an issuer of two attributes needs both values present. A
        /// certificate whose serial is already listed is refused too, which keeps serials unique.
        /// </summary>
        public int Add(SBX509.TElX509Certificate Certificate)
        {
            SBLists.TElByteArrayList values = new SBLists.TElByteArrayList();
            try
            {
                int issuerCount = FIssuer.Count;
                for (int i = 0; i < issuerCount; i++)
                {
                    Certificate.IssuerRDN.GetValuesByOID(FIssuer.get_OIDs(i), values);
                    if (values.IndexOf(FIssuer[i]) < 0)
                    {
                        return -1;
                    }
                }
            }
            finally
            {
                object valuesObject = values;
                SBUtils.__Global.FreeAndNil(ref valuesObject);
                values = (SBLists.TElByteArrayList)valuesObject;
            }

            int itemCount = FItems.Count;
            for (int i = 0; i < itemCount; i++)
            {
                if (SBX509.__Global.SerialNumberCorresponds(Certificate, (FItems[i] as TElRevocationItem).FSerialNumber))
                {
                    return -1;
                }
            }

            TElRevocationItem item = new TElRevocationItem(this);
            item.FSerialNumber = SBX509.__Global.GetOriginalSerialNumber(Certificate);
            item.FRevocationDate = DateTime.Now.ToUniversalTime();
            return FItems.Add(item);
        }

        /// <summary>
        /// Adds a raw serial with the current UTC time, refusing a serial with the same byte
        /// content by returning -1. Unlike Add(Certificate), it makes no issuer check.
        /// </summary>
        public int Add(byte[] SerialNumber)
        {
            int itemCount = FItems.Count;
            for (int i = 0; i < itemCount; i++)
            {
                if (SBUtils.__Global.CompareContent((FItems[i] as TElRevocationItem).FSerialNumber, SerialNumber))
                {
                    return -1;
                }
            }

            TElRevocationItem item = new TElRevocationItem(this);
            item.FSerialNumber = SBUtils.__Global.CloneArray(SerialNumber);
            item.FRevocationDate = DateTime.Now.ToUniversalTime();
            return FItems.Add(item);
        }

        /// <summary>
        /// Copies by reparsing the source's FCRLBinary rather than its fields, under this object's
        /// own UseDelayedLoad and UseLegacyLoadMode, then copies Location. Add and Remove change
        /// only FItems, so entries added or removed on the source after its load are not carried
        /// over. A parse failure throws EElCRLError.
        /// </summary>
        public override void Assign(TElAbstractCRL Source)
        {
            TElCertificateRevocationList source = (object)Source as TElCertificateRevocationList;
            byte[] binary = source.FCRLBinary;
            int length = binary != null ? binary.Length : 0;
            if (LoadFromBuffer(binary, 0, length) != 0)
            {
                throw new EElCRLError("Invalid CRL");
            }

            Location = source.Location;
        }

        /// <summary>
        /// Creates a fresh list and assigns this one into it. If Assign throws, the new object is
        /// freed before the exception is rethrown.
        /// </summary>
        public override TElAbstractCRL Clone()
        {
            TElAbstractCRL result = new TElCertificateRevocationList((SBBaseClasses.Component)null);
            try
            {
                result.Assign(this);
            }
            catch (Exception)
            {
                object resultObject = result;
                SBUtils.__Global.FreeAndNil(ref resultObject);
                result = (TElAbstractCRL)resultObject;
                throw;
            }

            return result;
        }

        /// <summary>
        /// Applies the same issuer test as Add, then frees and removes the first item whose serial
        /// matches the certificate. Returns false on an issuer mismatch or when no serial matches.
        /// </summary>
        public bool Remove(SBX509.TElX509Certificate Certificate)
        {
            SBLists.TElByteArrayList values = new SBLists.TElByteArrayList();
            try
            {
                int issuerCount = FIssuer.Count;
                for (int i = 0; i < issuerCount; i++)
                {
                    Certificate.IssuerRDN.GetValuesByOID(FIssuer.get_OIDs(i), values);
                    if (values.IndexOf(FIssuer[i]) < 0)
                    {
                        return false;
                    }
                }
            }
            finally
            {
                object valuesObject = values;
                SBUtils.__Global.FreeAndNil(ref valuesObject);
                values = (SBLists.TElByteArrayList)valuesObject;
            }

            int itemCount = FItems.Count;
            for (int i = 0; i < itemCount; i++)
            {
                if (SBX509.__Global.SerialNumberCorresponds(Certificate, (FItems[i] as TElRevocationItem).FSerialNumber))
                {
                    (FItems[i] as TElRevocationItem).Free();
                    FItems.RemoveAt(i);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Frees and removes the item at Index; an out-of-range index returns false instead of
        /// throwing.
        /// </summary>
        public bool Remove(int Index)
        {
            if (Index >= 0 && Index < FItems.Count)
            {
                (FItems[Index] as TElRevocationItem).Free();
                FItems.RemoveAt(Index);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Built on IndexOf, so the issuer check applies here as well.
        /// </summary>
        public override bool IsPresent(SBX509.TElX509Certificate Certificate)
        {
            return IndexOf(Certificate) >= 0;
        }

        /// <summary>
        /// Returns a new item assigned from the matching entry, not held by this list, or null when
        /// the certificate is not listed.
        /// </summary>
        public override TElRevocationItem GetCertItem(SBX509.TElX509Certificate Certificate)
        {
            int index = IndexOf(Certificate);
            TElRevocationItem result;
            if (index > -1)
            {
                result = new TElRevocationItem(this);
                result.Assign(FItems[index] as TElRevocationItem);
            }
            else
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Returns the index of the first entry whose serial matches the certificate, or -1. The
        /// issuer check runs first, so a certificate from another issuer gets -1 even if its serial
        /// is listed.
        /// </summary>
        public int IndexOf(SBX509.TElX509Certificate Certificate)
        {
            int result = -1;
            SBLists.TElByteArrayList values = new SBLists.TElByteArrayList();
            try
            {
                int issuerCount = FIssuer.Count;
                for (int i = 0; i < issuerCount; i++)
                {
                    Certificate.IssuerRDN.GetValuesByOID(FIssuer.get_OIDs(i), values);
                    if (values.IndexOf(FIssuer[i]) < 0)
                    {
                        return result;
                    }
                }
            }
            finally
            {
                object valuesObject = values;
                SBUtils.__Global.FreeAndNil(ref valuesObject);
                values = (SBLists.TElByteArrayList)valuesObject;
            }

            int itemCount = FItems.Count;
            for (int i = 0; i < itemCount; i++)
            {
                if (SBX509.__Global.SerialNumberCorresponds(Certificate, (FItems[i] as TElRevocationItem).FSerialNumber))
                {
                    result = i;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Also discards the loaded binary, so a later Assign from this object has no bytes to
        /// reparse.
        /// </summary>
        public void Clear()
        {
            ClearList();
        }

        /// <summary>
        /// Resets the version, binary, TBS location and items, then loads a list from Buffer. Input
        /// that passes either Base64 check is decoded into FCRLBinary, which is first sized to the
        /// input and then trimmed to the decoded length; other input is copied as it is. The chosen
        /// parser always reads FCRLBinary from index 0, which is why handlers can index it directly
        /// with tag offsets.
        /// </summary>
        public override int LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
        {
            int binarySize;
            int result = 8705;
            // Resetting FVersion stops a version from a previous load from allowing extensions in
            // this one.
            FVersion = 0;
            SBUtils.__Global.SetLength(ref FCRLBinary, 0);
            FTBSOffset = 0;
            FTBSLen = 0;
            binarySize = 0;
            ClearList();
            if (SBPEM.__Global.IsBase64UnicodeSequence(Buffer, StartIndex, Size))
            {
                // Decoded Base64 is never longer than its text, so Size bytes is enough room
                // before trimming.
                binarySize = Size;
                SBUtils.__Global.SetLength(ref FCRLBinary, binarySize);
                SBEncoding.__Global.Base64UnicodeDecode(Buffer, StartIndex, Size, ref FCRLBinary, 0, ref binarySize);
                SBUtils.__Global.SetLength(ref FCRLBinary, binarySize);
            }
            else if (SBPEM.__Global.IsBase64Sequence(Buffer, StartIndex, Size))
            {
                binarySize = Size;
                SBUtils.__Global.SetLength(ref FCRLBinary, binarySize);
                SBEncoding.__Global.Base64Decode(Buffer, StartIndex, Size, ref FCRLBinary, 0, ref binarySize);
                SBUtils.__Global.SetLength(ref FCRLBinary, binarySize);
            }
            else
            {
                FCRLBinary = SBUtils.__Global.CloneArray(Buffer, StartIndex, Size);
                binarySize = Size;
            }

            try
            {
                if (FUseLegacyLoadMode)
                {
                    result = LoadFromBufferLegacy(FCRLBinary, 0, binarySize);
                }
                else
                {
                    result = LoadFromBufferStreamWalk(FCRLBinary, 0, binarySize);
                }
            }
            finally
            {
                // On failure the binary is released; on success it is kept for Assign and for the
                // TBS offsets.
                if (result != 0)
                {
                    SBUtils.__Global.ReleaseArray(ref FCRLBinary);
                }
            }

            return result;
        }

        /// <summary>
        /// Count 0 means read to the end of the stream, and any other Count is capped at the bytes
        /// remaining; Count 500 with 200 bytes left reads 200. The buffer is trimmed to what Read
        /// returned before loading.
        /// </summary>
        public override int LoadFromStream(System.IO.Stream Stream, int Count = 0)
        {
            byte[] buffer = null;
            if (Count == 0)
            {
                Count = (int)(Stream.Length - Stream.Position);
            }
            else
            {
                Count = (int)SBUtils.__Global.Min((long)Count, Stream.Length - Stream.Position);
            }

            SBUtils.__Global.SetLength(ref buffer, Count);
            int bytesRead = Stream.Read(buffer, 0, Count);
            SBUtils.__Global.SetLength(ref buffer, bytesRead);
            int result = LoadFromBuffer(buffer, 0, bytesRead);
            SBUtils.__Global.ReleaseArray(ref buffer);
            return result;
        }

        [System.Runtime.CompilerServices.IndexerName("Items")]
        public TElRevocationItem this[int Index]
        {
            get
            {
                return GetItems(Index);
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        public byte[] get_SerialNumbers(int Index)
        {
            return GetSerialNumbers(Index);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public DateTime get_RevocationDates(int Index)
        {
            return GetRevocationDates(Index);
        }

        public int Count
        {
            get
            {
                return GetCount();
            }
        }

        /// <summary>
        /// Read only during a load, by the stream walker's path set, HandleSPTBSEntryExtensions and
        /// ParseRevokedCertificates, so a change affects only later loads.
        /// </summary>
        public bool UseDelayedLoad
        {
            get
            {
                return FUseDelayedLoad;
            }

            set
            {
                FUseDelayedLoad = value;
            }
        }

        /// <summary>
        /// Makes LoadFromBuffer use LoadFromBufferLegacy instead of the stream walk, and makes
        /// ParseRevokedCertificates parse entry extensions immediately.
        /// </summary>
        public bool UseLegacyLoadMode
        {
            get
            {
                return FUseLegacyLoadMode;
            }

            set
            {
                FUseLegacyLoadMode = value;
            }
        }
    }
}
