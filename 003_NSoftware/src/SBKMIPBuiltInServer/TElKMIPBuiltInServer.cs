/*
 * Manages keys, certificates and opaque objects held in a universal certificate storage for a KMIP
 * server. It finds objects by unique identifier or by any attribute value, filters them for
 * list-style queries, and moves them between lifecycle states according to their activation and
 * deactivation dates. Attribute values are handled as byte arrays, so helper pairs convert
 * integers, dates and booleans to and from those bytes. Attribute names carry a ":index" suffix so
 * one attribute can occur several times. An object is always addressed by a kind code plus an
 * index, and the kind selects which of the storage's three lists the index refers to.
 */
using System;
using SBKMIPServer;
using SBKMIPConstants;
using SBLists;
using SBKMIPAttributes;
using SBCustomFSAdapter;
using SBUniversalCertStorage;
using SBCryptoProvBuiltIn;
using SBX509;
using SBX509Ex;
using SBStringList;
using SBKMIPMessageEncoding;
using SBKMIPEncodingCommon;
using SBUtils;
using SBStrUtils;
using SBDumper;
using static SBUtils.__Global;
using static SBStrUtils.__Global;
using static SBDumper.__Global;
using static SBKMIPAttributes.__Global;
using static SBKMIPBuiltInServer.__Global;

namespace SBKMIPBuiltInServer
{
    public partial class TElKMIPBuiltInServer : TElKMIPBaseServer
    {
        protected internal Int64 FConnectionId;
        protected internal string FFileName;
        /// <summary>
        /// Fallback adapter returned by CurrentFSAdapter while no custom adapter is assigned.
        /// </summary>
        protected internal TElCustomFileSystemAdapter FDefaultFSAdapter;
        /// <summary>
        /// Caller-assigned adapter; while it is null, CurrentFSAdapter returns FDefaultFSAdapter
        /// instead.
        /// </summary>
        protected internal TElCustomFileSystemAdapter FFileSystemAdapter;
        /// <summary>
        /// Backing store for all three object kinds; certificates, keys and opaque objects sit in
        /// separate indexed lists, chosen by ObjectKind in RemoveObject, FindObject and
        /// ObjectCount.
        /// </summary>
        protected internal TElUniversalCertStorage FStorage;
        protected internal TElBuiltInCryptoProvider FCryptoProv;
        /// <summary>
        /// Private copy owned by this server: SetCACertificate clones the caller's certificate into
        /// it and frees the old copy on replacement.
        /// </summary>
        protected internal TElX509CertificateEx FCACertificate;
        protected internal TElKMIPSavingEncryptList FSavingEncryptList;
        protected internal TElKMIPSavingSignList FSavingSignList;
        protected internal TElKMIPSavingHashList FSavingHashList;
        protected internal TSBKMIPBuiltInAuthenticationValidateEvent FOnAuthenticationValidate;
        protected internal TSBKMIPBuiltInRequestEvent FOnRequest;
        protected internal TSBKMIPBuiltInDestroyActionEvent FOnDestroyAction;
        protected internal TSBKMIPBuiltInBeforeGenerateKeyEvent FOnBeforeGenerateKey;
        protected internal TSBKMIPBuiltInBeforeGenerateCertificateEvent FOnBeforeGenerateCertificate;
        protected internal TSBKMIPBuiltInAfterGenerateKeyEvent FOnAfterGenerateKey;
        protected internal TSBKMIPBuiltInAfterGenerateCertificateEvent FOnAfterGenerateCertificate;


        /// <summary>
        /// Picks the assigned adapter if there is one and the default otherwise, so callers need
        /// not test FFileSystemAdapter themselves.
        /// </summary>
        protected internal TElCustomFileSystemAdapter CurrentFSAdapter()
        {
            TElCustomFileSystemAdapter result;
            if (FFileSystemAdapter == null)
            {
                result = FDefaultFSAdapter;
            }
            else
            {
                result = FFileSystemAdapter;
            };
            return result;
        }

        /// <summary>
        /// The adapter is kept by reference; assigning null makes CurrentFSAdapter fall back to
        /// FDefaultFSAdapter again.
        /// </summary>
        protected internal void SetFileSystemAdapter(TElCustomFileSystemAdapter Value)
        {
            FFileSystemAdapter = Value;
        }

        protected internal void SetCACertificate(TElX509CertificateEx Value)
        {
            // Passing the instance already held must return early; otherwise that certificate
            // would be freed and then cloned from itself.
            if (FCACertificate == Value)
                return;
            // FreeAndNil works on an object ref, so the nulled value is copied back into the typed
            // field.
            object OldCertificate = FCACertificate;
            FreeAndNil(ref OldCertificate);
            FCACertificate = (TElX509CertificateEx)OldCertificate;
            // A null Value leaves the server with no CA certificate.
            if (Value == null)
                return;
            // Stores a clone rather than Value itself, so the caller keeps ownership of the
            // instance it passed in.
            FCACertificate = new TElX509CertificateEx(null);
            Value.Clone(FCACertificate, true);
        }

        protected internal byte[] SetIntegerValue(int Value)
        {
            // Integers are kept as four bytes; AttributeValueAsByteArray uses this same helper, so
            // stored and requested integers can be compared byte for byte.
            byte[] result = GetBytes32((uint)(Value));
            return result;
        }

        protected internal byte[] SetDateTimeValue(DateTime Value)
        {
            // Dates are kept as an 8-byte Unix time, which GetDateTimeValue reads back as a
            // big-endian 64-bit integer.
            byte[] result = GetBytes64(DateTimeToUnixTime(Value));
            return result;
        }

        /// <summary>
        /// Inverse of SetDateTimeValue.
        /// </summary>
        protected internal DateTime GetDateTimeValue(byte[] Value)
        {
            DateTime result;
            int LengthResult;
            if (Value != null)
            {
                LengthResult = Value.Length;
            }
            else
            {
                LengthResult = 0;
            };
            // Only a value of exactly 8 bytes is accepted; null, empty or any other length raises
            // EElKMIPError, which AutoStateChange catches so that an unreadable date changes
            // nothing.
            if (LengthResult == 8)
            {
                result = UnixTimeToDateTime(GetInt64BEFromByteArray(Value, 0));
            }
            else
            {
                throw new EElKMIPError("Invalid DateTime value");
            };
            return result;
        }

        protected internal byte[] SetBooleanValue(bool Value)
        {
            byte[] result;
            if (Value)
            {
                // Booleans are a single byte: 1 for true, 0 for false.
                result = BytesOfString("\x1");
            }
            else
            {
                result = BytesOfString("\x0");
            };
            return result;
        }

        protected internal bool GetBooleanValue(byte[] Value)
        {
            bool result;
            // True only for exactly the single byte 1; an empty value, the byte 0 or any longer
            // value reads as false.
            if (CompareContent(Value, BytesOfString("\x1")))
            {
                result = true;
            }
            else
            {
                result = false;
            };
            return result;
        }

        protected internal string StorageAttributeName(string Name, int Index = 0)
        {
            // Key under which the Index-th occurrence of an attribute is stored; for example
            // ("Name", 2) gives "Name:2", and single-valued attributes use index 0.
            string result = Name + ":" + IntToStr(Index);
            return result;
        }

        protected internal string KMIPAttributeName(string Name, ref int Index)
        {
            string result;
            // Reverses StorageAttributeName by splitting at the first colon, so "Name:2" yields
            // "Name" with Index 2.
            int p = StringIndexOf(Name, ':');
            // A name without a colon is taken whole, with Index 0.
            if (p == -1)
            {
                result = Name;
                Index = 0;
            }
            else
            {
                result = StringSubstring(Name, 0, p - 0);
                // A suffix that is not a number, as in "Name:x", falls back to Index 0 instead of
                // failing.
                Index = StrToIntDef(StringRemove(Name, 0, p + 1), 0);
            };
            return result;
        }

        protected internal void RemoveObject(short ObjectKind, int Index)
        {
            
            // The debug dump runs only when a dumper is attached and its level is non-zero; it
            // does not affect the result.
            if ((Dumper != null) && (Dumper.Level != 0))
            {
                Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "RemoveObject", "Object Kind: " + IntToStr(ObjectKind));
                Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "RemoveObject", "Index: " + IntToStr(Index));
            };
            // The index means something only within the list chosen by ObjectKind; any kind other
            // than certificate or key is removed from the generic object list.
            switch (ObjectKind)
            {
                case (short)((short)(TElKMIPObjectKinds.okCertificate)):
                    FStorage.Remove(Index);
                    break;
                case (short)((short)(TElKMIPObjectKinds.okKey)):
                    FStorage.RemoveKey(Index);
                    break;
                default:
                    FStorage.RemoveObject(Index);
                    break;
            };
        }

        /// <summary>
        /// Returns the index of the object whose unique identifier matches and writes its kind into
        /// ObjectKind, so the pair can be passed to RemoveObject or the attribute accessors.
        /// </summary>
        protected internal int FindObject(string UniqueIdentifier, ref short ObjectKind)
        {
            
            if ((Dumper != null) && (Dumper.Level != 0))
            {
                Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "FindObject", "UniqueIdentifier: " + UniqueIdentifier);
            };
            // Only the first occurrence, stored as "Unique Identifier:0", is matched.
            byte[] AttrName = BytesOfString(this.StorageAttributeName("Unique Identifier", 0));
            // Searches keys first, then certificates, then generic objects, and stops at the first
            // list that reports a hit.
            int result = FStorage.FindKeyByAttribute(AttrName, BytesOfString(UniqueIdentifier), 0);
            if (result == -1)
            {
                result = FStorage.FindCertByAttribute(AttrName, BytesOfString(UniqueIdentifier), 0);;
                if (result == -1)
                {
                    // Whatever this last search returns, a miss included, is reported with
                    // ObjectKind set to opaque object.
                    result = FStorage.FindObjectByAttribute(AttrName, BytesOfString(UniqueIdentifier), 0);;
                    ObjectKind = (short)TElKMIPObjectKinds.okOpaqueObject;
                }
                else
                {
                    ObjectKind = (short)TElKMIPObjectKinds.okCertificate;
                }
            }
            else
            {
                ObjectKind = (short)TElKMIPObjectKinds.okKey;
            }
            
            if ((Dumper != null) && (Dumper.Level != 0))
            {
                Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "FindObject", "Object Kind: " + IntToStr(ObjectKind));
                Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "FindObject", "Result: " + IntToStr(result));
            };
            return result;
        }

        protected internal int FindObjectByMultipleAttribute(TElKMIPAttribute Attribute, ref short ObjectKind, ref int AttributeIndex)
        {
            
            if ((Dumper != null) && (Dumper.Level != 0))
            {
                Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "FindObjectByMultipleAttribute", "Input attribute:");
                DumperKMIPAttribute(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "FindObjectByMultipleAttribute", Attribute);;
            };
            // Stays -1 when no object of any kind has an attribute with this name and value.
            int result = -1;
            TElStringList NameList = new TElStringList();
            int i;
            int k;
            string Attr;
            try
            {
                // Seeding the kind with opaque object makes the switch below step to key first, so
                // the kinds are scanned in the order key, certificate, opaque object.
                ObjectKind = (short)TElKMIPObjectKinds.okOpaqueObject;
                while (true)
                {
                    switch (ObjectKind)
                    {
                        case (short)((short)(TElKMIPObjectKinds.okOpaqueObject)):
                            ObjectKind = (short)(TElKMIPObjectKinds.okKey);
                            break;
                        case (short)((short)(TElKMIPObjectKinds.okKey)):
                            ObjectKind = (short)(TElKMIPObjectKinds.okCertificate);
                            break;
                        case (short)((short)(TElKMIPObjectKinds.okCertificate)):
                            ObjectKind = (short)(TElKMIPObjectKinds.okOpaqueObject);
                            break;
                    };
                    // Each do-while here first skips an empty range with the i <= bound test and
                    // then counts up to bound+1; the same loop shape recurs throughout the class.
                    int iBound = this.ObjectCount(ObjectKind) - 1;
                    i = 0;
                    if (i <= iBound)
                    {
                        iBound++;
                        do
                        {
                            // NameList is reused for every object and is filled with the stored
                            // names of object i of the current kind.
                            this.GetAttributeNames(ObjectKind, i, NameList);
                            int kBound = NameList.Count - 1;
                            k = 0;
                            if (k <= kBound)
                            {
                                kBound++;
                                do
                                {
                                    // Parses each stored name and its occurrence, so Name:0 and
                                    // Name:1 are compared separately; after a match,
                                    // AttributeIndex holds the occurrence that matched.
                                    Attr = this.KMIPAttributeName(NameList[k], ref AttributeIndex);
                                    // The requested attribute is encoded by
                                    // AttributeValueAsByteArray so it can be compared byte for
                                    // byte with the stored value.
                                    if (StringEquals(Attr, Attribute.Name) && CompareContent(this.GetAttributeValue(ObjectKind, i, Attr, AttributeIndex), this.AttributeValueAsByteArray(Attribute)))
                                    {
                                        result = i;
                                        // This break leaves only the name loop; the result check
                                        // below then leaves the object loop.
                                        break;
                                    };
                                    k++;
                                }
                                while(!(k == kBound));
                            };
                            if (result != -1)
                            {
                                break;
                            };
                            i++;
                        }
                        while(!(i == iBound));
                    };
                    // Stops on a match, or after the opaque-object pass, which is the last of the
                    // three kinds.
                    if (result != -1 || ObjectKind == (short)TElKMIPObjectKinds.okOpaqueObject)
                    {
                        break;
                    };
                }
            }
            finally
            {
                // NameList is freed even if a lookup throws.
                object NameListObj = NameList;
                FreeAndNil(ref NameListObj);
                NameList = (TElStringList)NameListObj;
            };
            
            if ((Dumper != null) && (Dumper.Level != 0))
            {
                Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "FindObjectByMultipleAttribute", "Object Kind: " + IntToStr(ObjectKind));
                Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "FindObjectByMultipleAttribute", "Attribute Index: " + IntToStr(AttributeIndex));
                Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "FindObjectByMultipleAttribute", "Result: " + IntToStr(result));
            };
            return result;
        }

        /// <summary>
        /// A name lookup is the multi-valued attribute search applied to a Name attribute,
        /// reporting the kind and the occurrence of the match.
        /// </summary>
        protected internal int FindObjectByName(TElKMIPNameAttribute NameAttribute, ref short ObjectKind, ref int AttributeIndex)
        {
            int result = this.FindObjectByMultipleAttribute(NameAttribute, ref ObjectKind, ref AttributeIndex);
            return result;
        }

        /// <summary>
        /// Overload for callers that need only the index; the kind and occurrence found are
        /// discarded.
        /// </summary>
        protected internal int FindObjectByName(TElKMIPNameAttribute NameAttribute)
        {
            short ObjectKind = 0;
            int AttributeIndex = 0;
            int result = this.FindObjectByMultipleAttribute(NameAttribute, ref ObjectKind, ref AttributeIndex);
            return result;
        }

        protected internal bool CheckObjectNames(TElKMIPAttributesList Attributes)
        {
            
            if ((Dumper != null) && (Dumper.Level != 0))
            {
                Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "CheckObjectNames", "Input attributes:");
                int iBound = Attributes.Count - 1;
                int i = 0;
                if (i <= iBound)
                {
                    iBound++;
                    do
                    {
                        DumperKMIPAttribute(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "CheckObjectNames", Attributes[i]);;
                        i++;
                    }
                    while(!(i == iBound));
                };
            };
            // Returns true when no Name attribute in the list is already used by a stored object;
            // a list with no Name attributes passes.
            bool result = true;
            // The start argument lets the loop walk every Name entry in turn: with Names at
            // positions 1 and 4, it visits 1, searches from 2 and finds 4, then searches from 5
            // and gets -1.
            int k = Attributes.GetItemIndexByName("Name", 0);
            while (k > -1 && result)
            {
                // The first name already present in storage ends the loop with false.
                if (this.FindObjectByName(Attributes[k] as TElKMIPNameAttribute) != -1)
                {
                    result = false;
                }
                else
                {
                    k = Attributes.GetItemIndexByName("Name", k + 1);
                };
            };
            
            if ((Dumper != null) && (Dumper.Level != 0))
            {
                Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "CheckObjectNames", "Result: " + SBBoolToStr(result));
            };
            return result;
        }

        /// <summary>
        /// Returns how many objects of ObjectKind pass the status, key-identifier, freshness and
        /// search filters, and writes their indexes into ResList in ascending order.
        /// </summary>
        protected internal int GetObjectList(short ObjectKind, short ObjectStatus, bool OnlyFreshObject, ArrayList SearchParams, ref int[] ResList)
        {
            int result;
            int j;
            int i;
            // One flag per object of the kind; the status pass sets the flags, and each later pass
            // can only clear them.
            bool[] FreshSelection = null;
            int TotalCount;
            TElStringList Names;
            string tmpStr;
            int AttributeIndex = 0;
            TElKMIPSearchParam Param;
            int ParamBound = 0;
            
            if ((Dumper != null) && (Dumper.Level != 0))
            {
                Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "GetObjectList", "Input parameters: ");
                Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "GetObjectList", "Object Kind: " + IntToStr(ObjectKind));
                Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "GetObjectList", "Object Status: " + IntToStr(ObjectStatus));
                Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "GetObjectList", "Only Fresh Object: " + SBBoolToStr(OnlyFreshObject));
                Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "GetObjectList", "Search Params:");
                int DumpBound = SearchParams.Count - 1;
                i = 0;
                if (i <= DumpBound)
                {
                    DumpBound++;
                    do
                    {
                        DumperKMIPSearchParam(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "GetObjectList", SearchParams[i] as TElKMIPSearchParam);
                        i++;
                    }
                    while(!(i == DumpBound));
                };
            };
            TotalCount = this.ObjectCount(ObjectKind);
            SetLength(ref FreshSelection, TotalCount);
            int StatusBound = TotalCount - 1;
            i = 0;
            if (i <= StatusBound)
            {
                StatusBound++;
                do
                {
                    // okAll selects every object, okCurrent those without an archive date and
                    // okObsolete only archived ones; any other status leaves the flag unset by
                    // this pass.
                    switch (ObjectStatus)
                    {
                        case (short)((short)(TElKMIPObjectStatus.okAll)):
                            FreshSelection[i] = true;
                            break;
                        case (short)((short)(TElKMIPObjectStatus.okCurrent)):
                            if (this.ObjectIsArchived(ObjectKind, i))
                            {
                                FreshSelection[i] = false;
                            }
                            else
                            {
                                FreshSelection[i] = true;
                            };
                            break;
                        case (short)((short)(TElKMIPObjectStatus.okObsolete)):
                            if (this.ObjectIsArchived(ObjectKind, i))
                            {
                                FreshSelection[i] = true;
                            }
                            else
                            {
                                FreshSelection[i] = false;
                            };
                            break;
                    };
                    i++;
                }
                while(!(i == StatusBound));
            };
            // Keys must also have a non-empty Unique Identifier to be listed.
            if (ObjectKind == (short)TElKMIPObjectKinds.okKey)
            {
                int KeyBound = TotalCount - 1;
                i = 0;
                if (i <= KeyBound)
                {
                    KeyBound++;
                    do
                    {
                        if (FreshSelection[i])
                        {
                            byte[] UniqueId = this.GetAttributeValue(ObjectKind, i, "Unique Identifier", 0);
                            FreshSelection[i] = (UniqueId != null) && (UniqueId.Length > 0);
                        };
                        i++;
                    }
                    while(!(i == KeyBound));
                };
            };
            if (OnlyFreshObject)
            {
                int FreshBound = TotalCount - 1;
                i = 0;
                if (i <= FreshBound)
                {
                    FreshBound++;
                    do
                    {
                        // With OnlyFreshObject set, an object stays selected only if its Fresh
                        // attribute is the single byte 1.
                        FreshSelection[i] = FreshSelection[i] && this.GetBooleanValue(this.GetAttributeValue(ObjectKind, i, "Fresh", 0));
                        i++;
                    }
                    while(!(i == FreshBound));
                };
            };
            int SearchBound = TotalCount - 1;
            i = 0;
            if (i <= SearchBound)
            {
                SearchBound++;
                do
                {
                    try
                    {
                        // Every search parameter must match; the inner check stops at the first
                        // parameter that clears the flag.
                        if (FreshSelection[i])
                        {
                            ParamBound = SearchParams.Count - 1;
                            j = 0;
                            if (j <= ParamBound)
                            {
                                ParamBound++;
                                do
                                {
                                    if (FreshSelection[i])
                                    {
                                        Param = SearchParams[j] as TElKMIPSearchParam;
                                        // A multi-valued parameter passes if any occurrence of the
                                        // named attribute satisfies it; the flag is cleared first,
                                        // so an object without that attribute fails.
                                        if (Param.Multiple)
                                        {
                                            Names = this.GetAttributeNames(ObjectKind, i);
                                            try
                                            {
                                                FreshSelection[i] = false;
                                                int NameBound = Names.Count - 1;
                                                int k = 0;
                                                if (k <= NameBound)
                                                {
                                                    NameBound++;
                                                    do
                                                    {
                                                        tmpStr = this.KMIPAttributeName(Names[k], ref AttributeIndex);
                                                        if (StringEquals(tmpStr, Param.Name))
                                                        {
                                                            // The result of gsv for this occurrence becomes the
                                                            // flag, and the first success ends the scan over
                                                            // names.
                                                            FreshSelection[i] = gsv(Param, this.GetAttributeValue(ObjectKind, i, tmpStr, AttributeIndex));
                                                            if (FreshSelection[i])
                                                            {
                                                                break;
                                                            }
                                                        };
                                                        k++;
                                                    }
                                                    while(!(k == NameBound));
                                                };
                                            }
                                            finally
                                            {
                                                object NamesObj = Names;
                                                FreeAndNil(ref NamesObj);
                                                Names = (TElStringList)NamesObj;
                                            }
                                        }
                                        else
                                        {
                                            // A single-valued parameter is tested against
                                            // occurrence 0 only.
                                            FreshSelection[i] = gsv(Param, this.GetAttributeValue(ObjectKind, i, Param.Name, 0));
                                        };
                                    }
                                    else
                                    {
                                        break;
                                    };
                                    j++;
                                }
                                while(!(j == ParamBound));
                            };
                        };
                    }
                    catch
                    {
                        // An exception while reading or testing one object's attributes drops that
                        // object instead of failing the whole query.
                        FreshSelection[i] = false;
                    }
                    
                    i++;
                }
                while(!(i == SearchBound));
            };
            // Packs the flags into index positions; for example, flags true, false, true, true
            // give ResList 0, 2, 3 and a count of 3, after which the array is cut to that count.
            SetLength(ref ResList, TotalCount);
            j = 0;
            int ResBound = TotalCount - 1;
            i = 0;
            if (i <= ResBound)
            {
                ResBound++;
                do
                {
                    if (FreshSelection[i])
                    {
                        ResList[j] = i;
                        j++;
                    };
                    i++;
                }
                while(!(i == ResBound));
            };
            SetLength(ref ResList, j);
            if ((Dumper != null) && (Dumper.Level != 0))
            {
                Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "GetObjectList", "Result: " + IntToStr(j));
                if (j > 0)
                {
                    // Builds text such as "ResList: 0, 2, 3" by joining every entry but the last
                    // with commas and then appending the last; j > 0 ensures that last entry
                    // exists.
                    tmpStr = "ResList: ";
                    if (ResList != null)
                    {
                        i = 0;
                        for (; i < ResList.Length - 1; i++)
                        {
                            tmpStr = tmpStr + IntToStr((int)(ResList[i])) + ", ";
                        };
                    };
                    tmpStr = tmpStr + IntToStr((int)(ResList[((ResList != null) ? ResList.Length : 0) - 1]));
                    Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "GetObjectList", tmpStr);
                };
            };
            // The returned count always equals the length of ResList.
            result = j;
            return result;
        }

        /// <summary>
        /// Number of objects in the storage list for this kind, which is also the valid index range
        /// used by every scan in this class.
        /// </summary>
        protected internal int ObjectCount(short ObjectKind)
        {
            
            if ((Dumper != null) && (Dumper.Level != 0))
            {
                Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "ObjectCount", "Object Kind: " + IntToStr(ObjectKind));
            };
            int result;
            // Unknown kinds count the generic object list, in line with RemoveObject.
            switch (ObjectKind)
            {
                case (short)((short)(TElKMIPObjectKinds.okCertificate)):
                    result = FStorage.Count;
                    break;
                case (short)((short)(TElKMIPObjectKinds.okKey)):
                    result = FStorage.KeyCount;
                    break;
                default:
                    result = FStorage.ObjectCount;
                    break;
            };
            
            if ((Dumper != null) && (Dumper.Level != 0))
            {
                Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "ObjectCount", "Result: " + IntToStr(result));
            };
            return result;
        }

        protected internal bool ObjectIsArchived(short ObjectKind, int Index)
        {
            bool result;
            if ((Dumper != null) && (Dumper.Level != 0))
            {
                Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "ObjectIsArchived", "Object Kind: " + IntToStr(ObjectKind));
                Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "ObjectIsArchived", "Index: " + IntToStr(Index));
            };
            // An object counts as archived when it has a non-empty Archive Date; if reading that
            // attribute throws, it is treated as not archived.
            try
            {
                byte[] ArchiveDate = this.GetAttributeValue(ObjectKind, Index, "Archive Date", 0);
                int LengthArchiveDate;
                if (ArchiveDate != null)
                {
                    LengthArchiveDate = ArchiveDate.Length;
                }
                else
                {
                    LengthArchiveDate = 0;
                };
                result = LengthArchiveDate > 0;
            }
            catch
            {
                result = false;
            }

            if ((Dumper != null) && (Dumper.Level != 0))
            {
                Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "ObjectIsArchived", "Result: " + SBBoolToStr(result));
            };
            return result;
        }

        protected internal void AutoStateChange(short ObjectKind)
        {
            
            if ((Dumper != null) && (Dumper.Level != 0))
            {
                Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "AutoStateChange", "Change state of objects with specified kind in storage");
                Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "AutoStateChange", "Object Kind: " + IntToStr(ObjectKind));
            };
            int ObjectState;
            byte[] Buf;
            DateTime Date;
            int iBound = this.ObjectCount(ObjectKind) - 1;
            int i = 0;
            if (i <= iBound)
            {
                iBound++;
                do
                {
                    try
                    {
                        // A State that cannot be read is treated as 0.
                        ObjectState = this.GetIntegerValue(this.GetAttributeValue(ObjectKind, i, "State", 0));
                    }
                    catch
                    {
                        ObjectState = 0;
                    }
                    
                    // A pre-active object whose Activation Date is not after the current time
                    // becomes active; an unreadable date leaves its state unchanged.
                    if (ObjectState == (int)(TElKMIPObjectState.osPreActive))
                    {
                        Buf = this.GetAttributeValue(ObjectKind, i, "Activation Date", 0);
                        int LengthBuf;
                        if (Buf != null)
                        {
                            LengthBuf = Buf.Length;
                        }
                        else
                        {
                            LengthBuf = 0;
                        };
                        if (LengthBuf > 0)
                        {
                            try
                            {
                                Date = this.GetDateTimeValue(Buf);
                                if (!DateTimeAfter(Date, DateTimeNow()))
                                {
                                    this.SetAttributeValue(ObjectKind, i, "State", this.SetIntegerValue((int)(TElKMIPObjectState.osActive)));
                                    // Updating the local copy lets the same pass check the
                                    // Deactivation Date, so an object whose two dates have both
                                    // passed goes from pre-active to deactivated in one call.
                                    ObjectState = (int)(TElKMIPObjectState.osActive);
                                };;
                            }
                            catch
                            {
                            }
                        };;
                    };
                    if (ObjectState == (int)(TElKMIPObjectState.osActive))
                    {
                        Buf = this.GetAttributeValue(ObjectKind, i, "Deactivation Date", 0);
                        int LengthBuf;
                        if (Buf != null)
                        {
                            LengthBuf = Buf.Length;
                        }
                        else
                        {
                            LengthBuf = 0;
                        };
                        if (LengthBuf > 0)
                        {
                            try
                            {
                                Date = this.GetDateTimeValue(Buf);
                                // A Deactivation Date that is not after the current time
                                // deactivates the object; read errors are ignored and the state is
                                // left as it was.
                                if (!DateTimeAfter(Date, DateTimeNow()))
                                {
                                    this.SetAttributeValue(ObjectKind, i, "State", this.SetIntegerValue((int)(TElKMIPObjectState.osDeactive)));
                                };;
                            }
                            catch
                            {
                            }
                        };;
                    };
                    i++;
                }
                while(!(i == iBound));
            };
        }

        /// <summary>
        /// Runs the date-driven transitions for keys, certificates and opaque objects in turn.
        /// </summary>
        protected internal void AutoStateChange()
        {
            this.AutoStateChange((short)(TElKMIPObjectKinds.okKey));
            this.AutoStateChange((short)(TElKMIPObjectKinds.okCertificate));
            this.AutoStateChange((short)(TElKMIPObjectKinds.okOpaqueObject));
        }

        /// <summary>
        /// Produces the byte form against which stored attribute values are compared when searching
        /// by attribute.
        /// </summary>
        protected internal byte[] AttributeValueAsByteArray(TElKMIPAttribute Attribute)
        {
            
            if ((Dumper != null) && (Dumper.Level != 0))
            {
                Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "AttributeValueAsByteArray", "Input attribute:");
                DumperKMIPAttribute(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "AttributeValueAsByteArray", Attribute);;
            };
            TElKMIPTTLVEncoder Encoder;
            TElKMIPNode Node;
            byte[] result = null;
            // Typed attributes use the same helpers as stored values: strings become their bytes,
            // integers 4 bytes, dates an 8-byte Unix time and booleans one byte.
            if (Attribute is TElKMIPStringAttribute)
            {
                result = BytesOfString((Attribute as TElKMIPStringAttribute).Value);
            }
            else if (Attribute is TElKMIPIntegerAttribute)
            {
                result = this.SetIntegerValue((Attribute as TElKMIPIntegerAttribute).Value);
            }
            else if (Attribute is TElKMIPDateTimeAttribute)
            {
                result = this.SetDateTimeValue((Attribute as TElKMIPDateTimeAttribute).Value);
            }
            else if (Attribute is TElKMIPBooleanAttribute)
            {
                result = this.SetBooleanValue((Attribute as TElKMIPBooleanAttribute).Value);
            }
            else if (Attribute is TElKMIPCommonAttribute)
            {
                result = BytesOfString((Attribute as TElKMIPCommonAttribute).Value);
            }
            else
            {
                // Any other attribute type is written to a node and TTLV-encoded, so structured
                // attributes compare by their full encoded bytes.
                Node = new TElKMIPNode();
                Encoder = new TElKMIPTTLVEncoder();
                try
                {
                    Attribute.SaveToNode(Node, false);
                    Encoder.Encode(Node, ref result);
                }
                finally
                {
                    // The node and the encoder are freed even when encoding throws.
                    object FreeObj = Node;
                    FreeAndNil(ref FreeObj);
                    Node = (TElKMIPNode)FreeObj;
                    FreeObj = Encoder;
                    FreeAndNil(ref FreeObj);
                    Encoder = (TElKMIPTTLVEncoder)FreeObj;
                };
            };
            if ((Dumper != null) && (Dumper.Level != 0))
            {
                Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "AttributeValueAsByteArray", "Result:");
                Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "AttributeValueAsByteArray", result, 0, (result != null) ? result.Length : 0);
            };
            return result;
        }
    }
}
