/*
 * Turns the storage service's XML listing responses into container and blob lists, and reads blob
 * content over HTTP for TElWinAzureDataStorage. ProcessContainerList and ProcessBlobList each
 * parse an EnumerationResults document from a stream, fill the caller's list, and hand back a
 * continuation marker and a count. DSRawReadBlock works out the container, blob and shared access
 * signature. It can send a HEAD request to bound the range by a size kept in metadata, then runs a
 * GET through a proxy stream and copies x-ms-meta- and content headers back into the caller's
 * parameters or object. Each HTTP call sits between PrepareHTTPRequest and FinalizeHTTPRequest and
 * uses shared state: FHTTPClient, FAzHeaders, FAccountName, FUsePadding and
 * FContentLengthMetadataID. DSRawReadObject reuses DSRawReadBlock for a whole-blob read, while
 * DSRawWriteBlock only throws.
 */
using System;
using System.IO;
using System.Text;

using SBUtils;

namespace SBWinAzureDataStorage
{
    public partial class TElWinAzureDataStorage : SBDataStorage.TElCustomDataStorage
    {
        #region Protected methods

        /// <summary>
        /// Parses a container listing from Stream and appends one entry per Container element to
        /// List. For each entry it takes the Name and Url texts and the Last-Modified and Etag
        /// texts under Properties. List is not cleared here, so entries from earlier calls stay in
        /// front of the new ones.
        /// </summary>
        protected internal void ProcessContainerList(Stream Stream, TElWinAzureDataStorageContainerList List, ref string NextMarker, ref int ContainersReturned)
        {
            // The raw response is dumped only at trace level, and only when a dumper exists, is
            // not switched off and the stream is not null.
            if (
                    (SBDumper.__Global.Dumper != null) &&
                    (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlOff) &&
                    (Stream != null)
                )
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "ProcessContainerList", "Stream:");
                SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "ProcessContainerList", Stream);
            }

            // Both out values are reset before parsing starts. If the XML is rejected and an
            // exception escapes, the caller still sees 0 and an empty marker rather than stale
            // values.
            ContainersReturned = 0;
            NextMarker = "";

            // Doc and Metadata are created outside the try and freed in its finally, so both are
            // released on every exit path, including the unexpected-root throw.
            SBXMLCore.TElXMLDOMDocument Doc = new SBXMLCore.TElXMLDOMDocument();
            SBXMLCore.TElXMLDOMNode Node, Node2, Node3;
            SBXMLCore.TElXMLDOMNodeList NodeList;
            string Name, Address, LastModified, ETag;
            SBStringList.TElStringList Metadata = new SBStringList.TElStringList();

            LastModified = null;
            ETag = null;

            try
            {
                // The whole stream is parsed as XML with "utf-8" given as the encoding name before
                // any element is inspected.
                Doc.LoadFromStream(Stream, false, SBXMLCore.TSBXMLNodeLoad.xlEncoding, "utf-8", false);
                // CompareStr returns 0 on equality. Any root element other than EnumerationResults
                // raises error 129035 before List is touched.
                if (SBUtils.__Global.CompareStr(Doc.DocumentElement.LocalName, "EnumerationResults") != 0)
                    throw new EElWinAzureDataStorageError(129035, "Unexpected message");

                // A response without a Containers element is not an error: no entries are added,
                // and NextMarker is still read below.
                Node = Doc.DocumentElement.FindNode("Containers");
                if (Node != null)
                {
                    NodeList = Node.ChildNodes;
                    if (NodeList != null)
                    {
                        for (int i = 0; i < NodeList.Length; i++)
                        {
                            // Node is reused for each child. Children whose name is not exactly
                            // "Container" are skipped and are not counted.
                            Node = NodeList[i];
                            if (SBUtils.__Global.CompareStr(Node.NodeName, "Container") == 0)
                            {
                                Node2 = Node.FindNode("Name");
                                Name = __Global.GetNodeText(Node2);
                                Node2 = Node.FindNode("Url");
                                Address = __Global.GetNodeText(Node2);

                                Node2 = Node.FindNode("Properties");
                                if (Node2 != null)
                                {
                                    Node3 = Node2.FindNode("Last-Modified");
                                    LastModified = __Global.GetNodeText(Node3);

                                    Node3 = Node2.FindNode("Etag");
                                    ETag = __Global.GetNodeText(Node3);
                                }

                                Node2 = Node.FindNode("Metadata");

                                // The Last-Modified text is an HTTP date string, converted to a
                                // date value by HTTPTimeToDateTime before the entry is added.
                                List.AddContainer(Name, Address, SBHTTPSCommon.TElHTTPUtils.HTTPTimeToDateTime(LastModified), ETag, Metadata);
                                // Counts only the Container elements that produced an entry in
                                // List.
                                ContainersReturned++;
                            }
                        }
                    }
                }

                // NextMarker is taken from the root's NextMarker child. Unlike ProcessBlobList,
                // there is no null check here, so a missing element yields whatever GetNodeText
                // returns for a null node.
                Node = Doc.DocumentElement.FindNode("NextMarker");
                NextMarker = __Global.GetNodeText(Node);

            }
            finally
            {
                { object _o_ = Doc; SBUtils.__Global.FreeAndNil(ref _o_); Doc = (SBXMLCore.TElXMLDOMDocument)_o_; }
                { object _o_ = Metadata; SBUtils.__Global.FreeAndNil(ref _o_); Metadata = (SBStringList.TElStringList)_o_; }
            }

            // Logging runs after Doc is freed and covers the whole List, including any entries the
            // caller put there before this call.
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlOff)
            {
                if (List != null)
                {
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "ProcessContainerList", "List:");
                    for (int i = 0; i < List.Count; i++)
                    {
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "ProcessContainerList", "Name: " + List[i].Name);
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "ProcessContainerList", "Address: " + List[i].Address);
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "ProcessContainerList", "LastModified: " + SBUtils.__Global.DateTimeToString(List[i].LastModified));
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "ProcessContainerList", "ETag: " + List[i].ETag);
                    }
                }
                
                // The marker and count are logged even when List is null.
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "ProcessContainerList", "NextMarker: " + NextMarker);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "ProcessContainerList", "ContainersReturned: " + SBStrUtils.__Global.IntToStr(ContainersReturned));
            }
        }


        /// <summary>
        /// Parses a blob listing from Stream. Each Blob element becomes a
        /// TElWinAzureDataStorageObject in List, carrying its properties and metadata. Each
        /// BlobPrefix name goes to PrefixList when a PrefixList is supplied. KeysReturned counts
        /// every child of the Blobs element. Both lists are appended to, not cleared.
        /// </summary>
        protected internal void ProcessBlobList(string ContainerName, Stream Stream, SBDataStorage.TElDataStorageObjectList List, SBStringList.TElStringList PrefixList, ref string NextMarker, ref int KeysReturned)
        {
            // ContainerName is logged at debug level, and the raw stream is logged only at trace
            // level, and only when it is not null.
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlOff)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "ProcessBlobList", "ContainerName: " + ContainerName);
                if (Stream != null)
                {
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "ProcessBlobList", "Stream:");
                    SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "ProcessBlobList", Stream);
                }
            }

            // Only KeysReturned is reset up front. NextMarker is first assigned after parsing, so
            // if the XML is rejected, the caller's value is left as it was.
            KeysReturned = 0;

            SBXMLCore.TElXMLDOMDocument Doc = new SBXMLCore.TElXMLDOMDocument();
            SBXMLCore.TElXMLDOMNode Node, BlobNode, Node2, Node3;
            SBXMLCore.TElXMLDOMNodeList NodeList, MetadataNodeList;
            string Name, Address;
            long Size, SequenceNumber;
            bool Locked;
            string LastModified, ETag, ContentType, ContentEncoding, ContentLanguage, ContentMD5;
            // One scratch list serves every blob in the response. It is cleared before each blob
            // and then assigned into that blob's own FMetadata.
            SBStringList.TElStringList Metadata = new SBStringList.TElStringList();
            string s, s1, s2;
            TElWinAzureDataStorageObject Obj;

            LastModified = null;
            ETag = null;
            ContentType = null;
            ContentEncoding = null;
            ContentLanguage = null;
            ContentMD5 = null;

            try
            {
                Doc.LoadFromStream(Stream, false, SBXMLCore.TSBXMLNodeLoad.xlEncoding, "utf-8", false);
                if (SBUtils.__Global.CompareStr(Doc.DocumentElement.LocalName, "EnumerationResults") != 0)
                    throw new EElWinAzureDataStorageError(129035, "Unexpected message");

                Node = Doc.DocumentElement.FindNode("Blobs");
                if (Node != null)
                {
                    NodeList = Node.ChildNodes;
                    if (NodeList != null)
                    {
                        for (int i = 0; i < NodeList.Length; i++)
                        {
                            Node = NodeList[i];
                            // Children are sorted by exact element name: "Blob" builds an object,
                            // "BlobPrefix" feeds PrefixList, and any other name only bumps the
                            // counter.
                            if (SBUtils.__Global.CompareStr(Node.NodeName, "Blob") == 0)
                            {
                                BlobNode = Node.FindNode("Name");
                                Name = __Global.GetNodeText(BlobNode);
                                BlobNode = Node.FindNode("Url");
                                Address = __Global.GetNodeText(BlobNode);

                                BlobNode = Node.FindNode("Properties");
                                // These defaults apply to a blob with no Properties element: size
                                // -1, sequence number 0, not locked.
                                Size = -1;
                                SequenceNumber = 0;
                                Locked = false;
                                if (BlobNode != null)
                                {
                                    //retrieving standard properties
                                    Node2 = BlobNode.FindNode("Last-Modified");
                                    LastModified = __Global.GetNodeText(Node2);

                                    Node2 = BlobNode.FindNode("Etag");
                                    ETag = __Global.GetNodeText(Node2);

                                    Node2 = BlobNode.FindNode("Content-Length");
                                    // Content-Length is parsed as a 64-bit number. Missing or
                                    // non-numeric text gives -1, the same value used for an
                                    // unknown size.
                                    Size = SBStrUtils.__Global.StrToInt64Def(__Global.GetNodeText(Node2), -1);

                                    Node2 = BlobNode.FindNode("Content-Type");
                                    ContentType = __Global.GetNodeText(Node2);

                                    Node2 = BlobNode.FindNode("Content-Encoding");
                                    ContentEncoding = __Global.GetNodeText(Node2);

                                    Node2 = BlobNode.FindNode("Content-Language");
                                    ContentLanguage = __Global.GetNodeText(Node2);

                                    Node2 = BlobNode.FindNode("Content-MD5");
                                    ContentMD5 = __Global.GetNodeText(Node2);

                                    Node2 = BlobNode.FindNode("x-ms-blob-sequence-number");
                                    // The sequence number goes through the int parser with a
                                    // default of -1, so inside Properties a missing or unparseable
                                    // value becomes -1 rather than the 0 set above. The int result
                                    // is widened into the long field.
                                    SequenceNumber = SBStrUtils.__Global.StrToIntDef(__Global.GetNodeText(Node2), -1);

                                    Node2 = BlobNode.FindNode("LeaseStatus");
                                    // Locked is true only for the exact text "locked". Any other
                                    // lease status, or a missing one, leaves it false.
                                    Locked = SBUtils.__Global.CompareStr(__Global.GetNodeText(Node2), "locked") == 0;
                                }

                                // Clearing per blob keeps one blob's metadata from being carried
                                // into the next blob's object.
                                Metadata.Clear();
                                Node2 = Node.FindNode("Metadata");
                                if (Node2 != null)
                                {
                                    MetadataNodeList = Node2.ChildNodes;
                                    if (MetadataNodeList != null)
                                    {
                                        for (int j = 0; j < MetadataNodeList.Length; j++)
                                        {
                                            Node3 = MetadataNodeList[j];
                                            // Each child of Metadata becomes one "name=value"
                                            // line: the element name is the key and its text is
                                            // the value. For example, <Color>blue</Color> gives
                                            // "Color=blue".
                                            s = Node3.NodeName;
                                            s1 = __Global.GetNodeText(Node3);
                                            Metadata.Add(s + "=" + s1);
                                        }
                                    }
                                }

                                // The object is built for this storage with the container and blob
                                // name. Its fields are then filled directly from the parsed
                                // values.
                                Obj = new TElWinAzureDataStorageObject(this, ContainerName, Name);
                                // Last-Modified arrives as an HTTP date string and is converted
                                // the same way as for containers.
                                Obj.FLastModified = SBHTTPSCommon.TElHTTPUtils.HTTPTimeToDateTime(LastModified);
                                Obj.FETag = ETag;
                                Obj.FSize = Size;
                                Obj.FLocked = Locked;
                                Obj.FContentType = ContentType;
                                Obj.FContentEncoding = ContentEncoding;
                                Obj.FContentLanguage = ContentLanguage;
                                Obj.FContentMD5 = ContentMD5;
                                Obj.FSequenceNumber = SequenceNumber;
                                Obj.FMetadata.Assign(Metadata);

                                Obj.FName = Name;

                                Obj.AddToList(List);
                            }
                            else if (SBUtils.__Global.CompareStr(Node.NodeName, "BlobPrefix") == 0 && PrefixList != null)
                            {
                                // A BlobPrefix whose Name is null or empty is not added. When
                                // PrefixList is null, this branch is never entered, yet the
                                // element is still counted below.
                                BlobNode = Node.FindNode("Name");
                                s2 = __Global.GetNodeText(BlobNode);
                                if (s2 != null && s2.Length > 0)
                                    PrefixList.Add(s2);
                            }

                            // Runs for every child node of Blobs, whatever branch was taken. A
                            // response with 3 Blob and 2 BlobPrefix children gives KeysReturned 5
                            // even when PrefixList is null.
                            KeysReturned++;
                        }
                    }
                }

                // The marker defaults to empty and is replaced only when the root has a NextMarker
                // element.
                NextMarker = "";

                Node = Doc.DocumentElement.FindNode("NextMarker");
                if (Node != null)
                    NextMarker = __Global.GetNodeText(Node);
            }
            finally
            {
                { object _o_ = Doc; SBUtils.__Global.FreeAndNil(ref _o_); Doc = (SBXMLCore.TElXMLDOMDocument)_o_; }
                { object _o_ = Metadata; SBUtils.__Global.FreeAndNil(ref _o_); Metadata = (SBStringList.TElStringList)_o_; }

            }

            // Logs each object's name, Secured flag and RawSize for the whole List, then the
            // collected prefixes, the marker and the count.
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlOff)
            {
                if (List != null)
                {
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "ProcessBlobList", "List:");
                    for (int i = 0; i < List.Count; i++)
                    {
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "ProcessBlobList", "Name: " + List[i].Name);
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "ProcessBlobList", "Secured: " + SBUtils.__Global.SBBoolToStr(List[i].Secured));
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "ProcessBlobList", "RawSize: " + SBStrUtils.__Global.IntToStr(List[i].RawSize));
                    }
                }

                if (PrefixList != null)
                {
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "ProcessBlobList", "PrefixList:");
                    for (int i = 0; i < PrefixList.Count; i++)
                    {
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "ProcessBlobList", PrefixList[i]);
                    }
                }

                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "ProcessBlobList", "NextMarker: " + NextMarker);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "ProcessBlobList", "KeysReturned: " + SBStrUtils.__Global.IntToStr(KeysReturned));
            }
        }


        /// <summary>
        /// Answers true for exactly eight features: object read and write, block read and write,
        /// metadata get and set, copy and delete. Every other feature gives false.
        /// </summary>
        protected internal override bool DSIsFeatureSupported(SBDataStorage.TSBDSDataStorageFeature Feat)
        {
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlOff)
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "DSIsFeatureSupported", "Feat: " + SBStrUtils.__Global.IntToStr((int)Feat));
            bool result;


            result = Feat == SBDataStorage.TSBDSDataStorageFeature.dsfObjectRead ||
                    Feat == SBDataStorage.TSBDSDataStorageFeature.dsfObjectWrite ||
                    Feat == SBDataStorage.TSBDSDataStorageFeature.dsfBlockRead ||
                    Feat == SBDataStorage.TSBDSDataStorageFeature.dsfBlockWrite ||
                    Feat == SBDataStorage.TSBDSDataStorageFeature.dsfMetadataGet ||
                    Feat == SBDataStorage.TSBDSDataStorageFeature.dsfMetadataSet ||
                    Feat == SBDataStorage.TSBDSDataStorageFeature.dsfCopy ||
                    Feat == SBDataStorage.TSBDSDataStorageFeature.dsfDelete;

            return result;
        }

        /// <summary>
        /// Throws error 129026 on every call, whatever the arguments. Written and Stream are left
        /// untouched.
        /// </summary>
        protected internal override void DSRawWriteBlock(Stream Stream, long Count, long Offset, byte[] SecMetadata, bool OverwriteMetadata, ref long Written, 
            SBDataStorage.TElCustomDataStorageObject Obj, object Data, SBDataStorage.TSBDataStorageProgressFunc ProgressFunc)
        {
            throw new EElWinAzureDataStorageError(129026, "Unsupported operation");
        }

        /// <summary>
        /// Reads a byte range of a blob into Stream. Offset -1 means from the start and Size -1
        /// means to the end. Read receives the byte count, taken from Content-Range when the
        /// response has one and from Stream.Length otherwise. Response metadata and content headers
        /// are written back into Data when it is a TElWinAzureObjectReadParams, and into Obj
        /// otherwise.
        /// </summary>
        protected internal override void DSRawReadBlock(long Offset, long Size, Stream Stream, ref long Read, SBDataStorage.TElCustomDataStorageObject Obj, object Data, 
            SBDataStorage.TSBDataStorageProgressFunc ProgressFunc)
        {
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlOff)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "DSRawReadBlock", "Offset: " + SBStrUtils.__Global.IntToStr(Offset));
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "DSRawReadBlock", "Size: " + SBStrUtils.__Global.IntToStr(Size));
                if (Stream != null)
                {
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "DSRawReadBlock", "Stream:");
                    SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "DSRawReadBlock", Stream);
                }
            }

            // The read operation is marked as started before any argument is checked. The matching
            // DSFinishOperation at the end runs only if nothing throws first.
            DSStartOperation(SBDataStorage.TSBDataStorageOperation.dsoRead);

            string Prefix;
            int HttpResult;
            string ContainerName, BlobName, s, Header, Value, SAS;

            SBStringList.TElStringList AdditionalHeaders;
            int i;
            TElWinAzureObjectReadParams Params;
            long BlobSize;
            // When Data is a TElWinAzureObjectReadParams, it alone supplies the container, the
            // blob name and the shared access signature. Otherwise Obj must be a
            // TElWinAzureDataStorageObject, or error 129030 is raised, and no signature is used.
            Params = Data as TElWinAzureObjectReadParams;
            if (Params != null)
            {
                ContainerName = Params.ContainerName;
                BlobName = Params.Name;
                SAS = Params.SharedAccessSignature;
            }
            else
            {
                if (!(Obj is TElWinAzureDataStorageObject))
                    throw new EElWinAzureDataStorageError(129030, "Bad parameters");
                ContainerName = (Obj as TElWinAzureDataStorageObject).ContainerName;
                BlobName = (Obj as TElWinAzureDataStorageObject).Name;
                SAS = "";
            }

            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlOff)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "DSRawReadBlock", "ContainerName: " + ContainerName);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "DSRawReadBlock", "BlobName: " + BlobName);
                // The signature itself is never written to the dump: an empty one logs as empty,
                // and any other value logs as "***".
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "DSRawReadBlock", "SAS: " + (string.IsNullOrEmpty(SAS) ? "" : "***"));
            }


            // With padding on, the logical size is read from metadata instead of the blob length.
            // A HEAD request fetches the headers, and the x-ms-meta- entry named
            // FContentLengthMetadataID gives BlobSize, which then bounds the requested range.
            if (FUsePadding)
            {
                // PrepareHTTPRequest must come before the client call. FinalizeHTTPRequest is in a
                // finally block so it runs even when Head throws.
                PrepareHTTPRequest("HEAD", FAccountName, ContainerName, BlobName, null, "", "", 0, null, SAS, "", null);
                Prefix = GetHTTPPrefix();
                try
                {
                    HttpResult = FHTTPClient.Head(Prefix + GetResourceURL(true, FAccountName, ContainerName, BlobName, null, SAS, false));
                }
                finally
                {
                    FinalizeHTTPRequest();
                }

                // The HEAD request must return exactly 200. Any other code raises error 129029,
                // carrying the status and the server's reason phrase.
                if (HttpResult != 200)
                    throw new EElWinAzureDataStorageError(129029, HttpResult, "HTTP request failed with code {0}, message is {1}", HttpResult, FHTTPClient.ServerReasonPhrase);

                BlobSize = 0;

                // Each x-ms-meta- entry loses its 10-character prefix and is split at ':'. For
                // example, "x-ms-meta-size: 1234" becomes Header "size" and Value "1234". If
                // "size" equals FContentLengthMetadataID, BlobSize becomes 1234 and the scan
                // stops. If no entry matches or the value does not parse, BlobSize stays 0.
                for (i = 0; i < FAzHeaders.Count; i++)
                {
                    if (SBStrUtils.__Global.StringStartsWith(FAzHeaders[i], "x-ms-meta-"))
                    {
                        s = SBStrUtils.__Global.StringSubstring(FAzHeaders[i], 10);
                        if (SBStrUtils.__Global.StringSplitPV(s, out Header, out Value, ':'))
                        {
                            Header = SBStrUtils.__Global.StringTrim(Header);
                            Value = SBStrUtils.__Global.StringTrim(Value);
                            if (SBUtils.__Global.CompareStr(Header, FContentLengthMetadataID) == 0)
                            {
                                BlobSize = SBStrUtils.__Global.StrToInt64Def(Value, 0);
                                break;
                            }
                        }
                    }
                }

                // Clamps the range to the logical size. With BlobSize 1000, Offset -1 and Size -1
                // become 0 and 1000. Offset 900 with Size 200 becomes Size min(200, 100) = 100.
                // After this, neither value is -1, so a range header is always sent in padding
                // mode.
                if (Offset == -1)
                    Offset = 0;
                if (Size == -1)
                    Size = BlobSize - Offset;
                else
                    Size = SBUtils.__Global.Min(Size, BlobSize - Offset);
            }

            // Proxy wraps Stream with the expected Size and ProgressFunc, and is handed to
            // PrepareHTTPRequest for the GET. It is freed in the outer finally after the request
            // completes or fails.
            Stream Proxy = CreateProxyStream(Stream, Size, false, ProgressFunc);
            try
            {
                // The header list is needed only while the request is prepared. It is freed as
                // soon as PrepareHTTPRequest returns, before the GET is sent.
                AdditionalHeaders = new SBStringList.TElStringList();
                try
                {
                    // Caller-supplied headers are added first, ahead of the range and condition
                    // headers built below.
                    if (Params != null && Params.Headers != null)
                    {
                        for (i = 0; i < Params.Headers.Count; i++)
                        {
                            AdditionalHeaders.Add(Params.Headers[i]);
                        }
                    }

                    // Builds the x-ms-range value. Offset 100 with Size 50 gives "bytes=100-149",
                    // and Offset -1 with Size 50 gives "bytes=0-49". Offset 100 with Size -1 or 0
                    // gives the open-ended "bytes=100-". When both are -1, no range header is sent
                    // and the whole blob is requested.
                    if (Offset != -1 || Size != -1)
                    {
                        s = "bytes=";
                        if (Offset == -1)
                            Offset = 0;
                        s = s + SBStrUtils.__Global.IntToStr(Offset) + "-";
                        if (Size != -1 && Size != 0)
                            s = s + SBStrUtils.__Global.IntToStr(Offset + Size - 1);
                        AdditionalHeaders.Add("x-ms-range:" + s);
                    }

                    // At most one access condition is added. Date conditions format
                    // Params.DateTime with DateTimeToXMLString, and ETag conditions send
                    // Params.ETag as given.
                    if (Params != null && Params.Condition == TSBWinAzureObjectAccessCondition.msoaIfModifiedSince)
                    {
                        s = SBXMLUtils.__Global.DateTimeToXMLString(Params.DateTime);
                        AdditionalHeaders.Add("If-Modified-Since: " + s);
                    }
                    else if (Params != null && Params.Condition == TSBWinAzureObjectAccessCondition.msoaIfUnmodifiedSince)
                    {
                        s = SBXMLUtils.__Global.DateTimeToXMLString(Params.DateTime);
                        AdditionalHeaders.Add("If-Unmodified-Since: " + s);
                    }
                    else if (Params != null && Params.Condition == TSBWinAzureObjectAccessCondition.msoaIfMatch)
                    {
                        AdditionalHeaders.Add("If-Match: " + Params.ETag);
                    }
                    else if (Params != null && Params.Condition == TSBWinAzureObjectAccessCondition.msoaIfNoneMatch)
                    {
                        AdditionalHeaders.Add("If-None-Match: " + Params.ETag);
                    }

                    PrepareHTTPRequest("GET", FAccountName, ContainerName, BlobName, null, "", "", 0, AdditionalHeaders, SAS, "", Proxy);
                }
                finally
                {
                    { object _o_ = AdditionalHeaders; SBUtils.__Global.FreeAndNil(ref _o_); AdditionalHeaders = (SBStringList.TElStringList)_o_; }
                    
                }

                // Progress is reported with -1 and 0 before the GET is sent.
                ReportProgress(ProgressFunc, SBDataStorage.TSBDataStorageOperation.dsoRead, -1, 0);
                Prefix = GetHTTPPrefix();
                try
                {
                    // The GET uses the same resource URL form as the HEAD, including the signature
                    // when one is present.
                    HttpResult = FHTTPClient.Get(Prefix + GetResourceURL(true, FAccountName, ContainerName, BlobName, null, SAS, false));
                }
                finally
                {
                    FinalizeHTTPRequest();
                }
            }
            finally
            {
                { object _o_ = Proxy; SBUtils.__Global.FreeAndNil(ref _o_); Proxy = (Stream)_o_; }
            }


            // Both 200 and 206 are accepted, so full and partial responses both succeed. Any other
            // code raises error 129029, after the proxy has already been freed.
            if (HttpResult != 200 && HttpResult != 206)
                throw new EElWinAzureDataStorageError(129029, HttpResult, "HTTP request failed with code {0}, message is {1}", HttpResult, FHTTPClient.ServerReasonPhrase);

            // An empty body produces one extra progress report with 0 and 0.
            if (FHTTPClient.ContentLength == 0)
                ReportProgress(ProgressFunc, SBDataStorage.TSBDataStorageOperation.dsoRead, 0, 0);

            // Read starts as the full length of the destination stream, including anything it held
            // before this call. A Content-Range header below replaces it.
            Read = Stream.Length;

            // The response's x-ms-meta- headers are parsed as in the HEAD scan and turned into
            // "name=value" lines. For example, "x-ms-meta-Color: blue" becomes "Color=blue".
            SBStringList.TElStringList MetadataCopy = new SBStringList.TElStringList();
            try
            {
                for (i = 0; i < FAzHeaders.Count; i++)
                {
                    if (SBStrUtils.__Global.StringStartsWith(FAzHeaders[i], "x-ms-meta-"))
                    {
                        s = SBStrUtils.__Global.StringSubstring(FAzHeaders[i], 10);
                        if (SBStrUtils.__Global.StringSplitPV(s, out Header, out Value, ':'))
                        {
                            Header = SBStrUtils.__Global.StringTrim(Header);
                            Value = SBStrUtils.__Global.StringTrim(Value);
                            MetadataCopy.Add(Header + "=" + Value);
                        }
                    }
                }

                // Params takes precedence: its Metadata list is cleared and refilled. Obj's
                // metadata is replaced only when Params is null or has no Metadata list.
                if (Params != null && Params.Metadata != null)
                {
                    Params.Metadata.Clear();
                    Params.Metadata.Assign(MetadataCopy);
                }
                else if (Obj != null && (Obj as TElWinAzureDataStorageObject).Metadata != null)
                {
                    (Obj as TElWinAzureDataStorageObject).Metadata.Clear();
                    (Obj as TElWinAzureDataStorageObject).Metadata.Assign(MetadataCopy);
                }
            }
            finally
            {
                { object _o_ = MetadataCopy; SBUtils.__Global.FreeAndNil(ref _o_); MetadataCopy =(SBStringList.TElStringList)_o_; }

            }

            // Each content property starts empty, so a header missing from this response clears
            // any value stored from an earlier read.
            string NewContentType, NewContentEncoding, NewContentLanguage, NewContentMD5, NewETag;
            NewContentType = "";
            NewContentEncoding = "";
            NewContentLanguage = "";
            NewContentMD5 = "";
            NewETag = "";
            // Response headers without a ':' are skipped. The rest are trimmed on both sides
            // before their names are compared.
            for (i = 0; i < FHTTPClient.ResponseHeaders.Count; i++)
            {
                if (SBStrUtils.__Global.StringSplitPV(FHTTPClient.ResponseHeaders[i], out Header, out Value, ':'))
                {
                    Header = SBStrUtils.__Global.StringTrim(Header);
                    Value = SBStrUtils.__Global.StringTrim(Value);
                }
                else
                    continue;

                if (SBUtils.__Global.CompareStr(Header, "Content-Range") == 0)
                {
                    long First, Last;
                    int SlashPos;

                    // Parses a header of the form "bytes First-Last/Total". "bytes 100-149/1000"
                    // yields First 100 and Last 149, so Read becomes 50. The unit before the
                    // space is skipped; the parse then relies on the first '-' separating First
                    // from Last. The bounds are read as long values.
                    SlashPos = SBStrUtils.__Global.StringIndexOf(Value, ' ');
                    Value = SBStrUtils.__Global.StringSubstring(Value, SlashPos + 1);
                    SlashPos = SBStrUtils.__Global.StringIndexOf(Value, '-');
                    s = SBStrUtils.__Global.StringSubstring(Value, 0, SlashPos - 0);
                    First = SBStrUtils.__Global.StrToInt64Def(s, -1);
                    Value = SBStrUtils.__Global.StringSubstring(Value, SlashPos + 1, Value.Length - SlashPos);

                    SlashPos = SBStrUtils.__Global.StringIndexOf(Value, '/');
                    s = SBStrUtils.__Global.StringSubstring(Value, 0, SlashPos - 0);
                    Last = SBStrUtils.__Global.StrToInt64Def(s, -1);
                    Value = SBStrUtils.__Global.StringSubstring(Value, SlashPos + 1, Value.Length - SlashPos);

                    Read = Last - First + 1;
                }
                else if (SBUtils.__Global.CompareStr(Header, "Content-Type") == 0)
                    NewContentType = Value;
                else if (SBUtils.__Global.CompareStr(Header, "Content-Encoding") == 0)
                    NewContentEncoding = Value;
                else if (SBUtils.__Global.CompareStr(Header, "Content-Language") == 0)
                    NewContentLanguage = Value;
                else if (SBUtils.__Global.CompareStr(Header, "Content-MD5") == 0)
                    NewContentMD5 = Value;
                else if (SBUtils.__Global.CompareStr(Header, "ETag") == 0)
                    NewETag = Value;

            }

            // The collected content type, encoding, language, MD5 and ETag go into Params when it
            // was supplied, and into Obj's fields otherwise.
            if (Params != null)
            {
                Params.ObjContentType = NewContentType;
                Params.ObjContentEncoding = NewContentEncoding;
                Params.ObjContentLanguage = NewContentLanguage;
                Params.ObjContentMD5 = NewContentMD5;
                Params.ObjETag = NewETag;
            }
            else if (Obj != null)
            {
                (Obj as TElWinAzureDataStorageObject).FContentType = NewContentType;
                (Obj as TElWinAzureDataStorageObject).FContentEncoding = NewContentEncoding;
                (Obj as TElWinAzureDataStorageObject).FContentLanguage = NewContentLanguage;
                (Obj as TElWinAzureDataStorageObject).FContentMD5 = NewContentMD5;
                (Obj as TElWinAzureDataStorageObject).FETag = NewETag;
            }

            // Reached only when every step above succeeded, closing the operation opened by
            // DSStartOperation.
            DSFinishOperation(SBDataStorage.TSBDataStorageOperation.dsoRead);

            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlOff)
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "DSRawReadBlock", "Read: " + SBStrUtils.__Global.IntToStr(Read));
        }

        /// <summary>
        /// Reads the whole blob by calling DSRawReadBlock with Offset and Size both -1. In padding
        /// mode, that call still limits the read to the logical size kept in metadata.
        /// </summary>
        protected internal override void DSRawReadObject(Stream Stream, SBDataStorage.TElCustomDataStorageObject Obj, object Data , 
            SBDataStorage.TSBDataStorageProgressFunc ProgressFunc)
        {
            // Receives the byte count from DSRawReadBlock, which is not passed on to the caller.
            long Dummy = 0;

            DSRawReadBlock(-1, -1, Stream, ref Dummy, Obj, Data, ProgressFunc);
        }
        #endregion Protected methods
    }
}
