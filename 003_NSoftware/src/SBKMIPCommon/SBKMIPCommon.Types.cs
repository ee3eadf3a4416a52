/*
 * Models the private-key object and its key block, converting them to and from a tree of tagged
 * nodes whose shape matches the KMIP private key and key block structures. The private-key object
 * only wraps one key block and passes saving, loading, copying and validity checks through to it.
 * The key block holds a format type, a compression type, an algorithm, a length, an optional key
 * value and optional wrapping data. Before saving and after loading, both classes require IsSet to
 * hold, otherwise they throw. Key values are built through a factory that picks the concrete
 * subclass, either from an existing value or from the format type and the value node.
 */
using System;

using SBBaseClasses;
using SBKMIPConstants;
using SBKMIPEncodingCommon;
using SBUtils;
using static SBUtils.__Global;
using static SBKMIPEncodingCommon.__Global;
using static SBKMIPCommon.__Global;

namespace SBKMIPCommon
{
    /// <summary>
    /// Owns exactly one key block, created in the constructor and freed in Destroy, so KeyBlock is
    /// never null during the object's life.
    /// </summary>
    public class TElKMIPPrivateKeyObject : TElKMIPObject
    {
        protected internal TElKMIPKeyBlock FKeyBlock;

        /// <summary>
        /// Resets the key block in place rather than replacing it, so references obtained earlier
        /// through KeyBlock stay valid.
        /// </summary>
        protected internal void Clear()
        {
            FKeyBlock.Clear();
        }

        //Constructors/Destructors

        public TElKMIPPrivateKeyObject()
        {
            FKeyBlock = new TElKMIPKeyBlock();
        }

        /// <summary>
        /// Sets the format through the KeyFormatType property, so values outside 1 to 21 throw from
        /// the key block's range check.
        /// </summary>
        public TElKMIPPrivateKeyObject(int KeyFormatType) : this()
        {
            FKeyBlock.KeyFormatType = KeyFormatType;
        }

        // Public Properties

        public TElKMIPKeyBlock KeyBlock
        {
            get
            {
                return FKeyBlock;
            }
        }
        public override void Destroy()
        {
            object obj;

            // FreeAndNil takes an untyped object by reference, so the field is copied into a local
            // and the result is written back.
            obj = FKeyBlock;
            FreeAndNil(ref obj);
            FKeyBlock = (TElKMIPKeyBlock)obj;

            base.Destroy();
        }

        /// <summary>
        /// The whole validity rule lives in the key block: a format type must be set, and any key
        /// value must itself be set.
        /// </summary>
        public override bool IsSet()
        {
            bool result = false;
            result = FKeyBlock.IsSet();
            return result;
        }

        public override void SaveToNode(TElKMIPNode ANode)
        {
            if (!IsSet())
                throw new EElKMIPError("Invalid Object");

            // The node becomes a structure holding one child, a freshly added node that the key
            // block fills with its own tag and fields.
            ANode.TagName = SB_KMIP_TAG_PRIVATE_KEY;
            ANode.TagType = (int)(uint)EElKMIPItemType.Structure;

            FKeyBlock.SaveToNode(ANode[ANode.AddChildNode(null)]);
        }

        public override void LoadFromNode(TElKMIPNode ANode)
        {
            TElKMIPPrivateKeyObject obj1 = this;

            int i, count;
            if (CompareContent(ANode.TagName, SB_KMIP_TAG_PRIVATE_KEY))
            {
                obj1.Clear();

                // Upper bound is inclusive, so a node with no children gives -1 and the loop does
                // nothing.
                count = ANode.ChildNodesCount - 1;
                for (i = 0; i <= count; i++)
                {
                    // Children other than key blocks are skipped. Each key block load clears
                    // first, so with several key block children the last one wins.
                    if (CompareContent(ANode[i].TagName, SB_KMIP_TAG_KEY_BLOCK))
                        FKeyBlock.LoadFromNode(ANode[i]);
                }

                // A private key node with no key block child fails here, because the cleared block
                // has no format type.
                if (!IsSet())
                    throw new EElKMIPError("Invalid Object");
            }
            else
                throw new EElKMIPError("Wrong Tag Name");
        }

        /// <summary>
        /// Deep-copies the source's key block into this object's existing block, so the two objects
        /// share no key value or wrapping data afterwards.
        /// </summary>
        public override void Assign(TElKMIPObject Source)
        {
            if (!(Source is TElKMIPPrivateKeyObject))
                throw new EElKMIPError("Invalid type cast");

            FKeyBlock.Assign(((TElKMIPPrivateKeyObject)Source).KeyBlock);
        }
    }

    public class TElKMIPKeyBlock : TSBDisposableBase
    {
        protected internal int FKeyFormatType;
        protected internal int FKeyCompressionType;
        /// <summary>
        /// Owned. It is released by Clear, Destroy and SetKeyValue, and it may be null, which IsSet
        /// accepts.
        /// </summary>
        protected internal TElKMIPKeyValue FKeyValue;
        protected internal int FCryptographicAlgorithm;
        protected internal int FCryptographicLength;
        /// <summary>
        /// Owned and optional. When null, it is left out of the saved node.
        /// </summary>
        protected internal TElKMIPKeyWrappingData FKeyWrappingData;

        protected internal void SetKeyFormatType(int Value)
        {
            // The accepted range is 1 to 21. Anything else, including values used for Undefined
            // that are outside this range, throws rather than being stored.
            if ((Value >= 1) && (Value <= 21))
                FKeyFormatType = Value;
            else
                throw new EElKMIPError("Unknown Key Format Type");
        }

        protected internal void SetKeyValue(TElKMIPKeyValue Value)
        {
            TElKMIPKeyBlock obj1 = this;

            object obj;
            TElKMIPKeyValueFactory f;

            // The old value is freed before the copy is attempted, so a failed copy does not bring
            // the previous key value back.
            if (FKeyValue != null)
            {
                obj = FKeyValue;
                FreeAndNil(ref obj);
                FKeyValue = (TElKMIPKeyValue)obj;
            }

            if (Value != null)
            {
                f = new TElKMIPKeyValueFactory();
                try
                {
                    // The factory picks the concrete key value subclass that matches Value, and
                    // Assign then copies its contents into that new instance.
                    FKeyValue = f.CreateInstance(Value);
                    FKeyValue.Assign(Value);
                }
                catch (Exception E)
                {
                    // Logs only when a dumper exists and is not switched off. The exception is
                    // rethrown in every case, so callers still see the failure.
                    if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff))
                    {
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlError, obj1.InternalObjectID, "KMIPCommon", "SBKMIPCommon", "TElKMIPKeyBlock", "SetKeyValue", E.Message);
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlError, obj1.InternalObjectID, "KMIPCommon", "SBKMIPCommon", "TElKMIPKeyBlock", "SetKeyValue", "Key value with an error:");
                        DumperKMIPKeyValue(SBDumper.TSBDumperDetailLevel.ddlError, obj1.InternalObjectID, "KMIPCommon", "SBKMIPCommon", "TElKMIPKeyBlock", "SetKeyValue", Value);
                    }
                    throw;
                }
                finally
                {
                    // The factory is only needed during creation and is freed on both the success
                    // and the failure path.
                    obj = f;
                    FreeAndNil(ref obj);
                    f = (TElKMIPKeyValueFactory)obj;
                }
            }
        }

        protected internal void SetKeyCompressionType(int Value)
        {
            // The accepted range is 1 to 4. The None default set by Clear is never written through
            // this setter.
            if ((Value >= 1) && (Value <= 4))
                FKeyCompressionType = Value;
            else
                throw new EElKMIPError("Unknown Key Compression Type");
        }

        protected internal void SetCryptographicAlgorithm(int Value)
        {
            if ((Value >= 1) && (Value <= 27))
                FCryptographicAlgorithm = Value;
            else
                throw new EElKMIPError("Unknown Cryptographic Algorithm");
        }

        /// <summary>
        /// No range check is applied. Zero or negative lengths are stored but left out by
        /// SaveToNode, which writes the length only when it is above 0.
        /// </summary>
        protected internal void SetCryptographicLength(int Value)
        {
            FCryptographicLength = Value;
        }

        protected internal void SetKeyWrappingData(TElKMIPKeyWrappingData Value)
        {
            if (FKeyWrappingData != null)
            {

                object obj;
                obj = FKeyWrappingData;
                FreeAndNil(ref obj);
                FKeyWrappingData = (TElKMIPKeyWrappingData)obj;

            }

            if (Value != null)
            {
                // Stores a copy of Value rather than Value itself, so the caller keeps ownership
                // of the object it passed in.
                FKeyWrappingData = new TElKMIPKeyWrappingData();
                FKeyWrappingData.Assign(Value);
            }
        }

        /// <summary>
        /// Frees both owned objects and returns every field to its default, after which IsSet is
        /// false because the format type is Undefined.
        /// </summary>
        protected internal void Clear()
        {
            object obj;

            if (FKeyValue != null)
            {
                obj = FKeyValue;
                FreeAndNil(ref obj);
                FKeyValue = (TElKMIPKeyValue)obj;
            }
            if (FKeyWrappingData != null)
            {
                obj = FKeyWrappingData;
                FreeAndNil(ref obj);
                FKeyWrappingData = (TElKMIPKeyWrappingData)obj;
            }

            FKeyFormatType = (int)EKeyFormatType.Undefined;
            FKeyCompressionType = (int)EKeyCompressionType.None;
            FCryptographicAlgorithm = (int)ECryptographicAlgorithm.Undefined;
            FCryptographicLength = 0;
        }

        //Constructors/Destructors

        public TElKMIPKeyBlock()
        {
            TElKMIPKeyBlock obj = this;
            // Both references are set to null before Clear, because Clear frees whatever they
            // hold.
            FKeyValue = null;
            FKeyWrappingData = null;
            obj.Clear();
        }

        public TElKMIPKeyBlock(int KeyFormatType) : this()
        {
            TElKMIPKeyBlock self = this;
            self.SetKeyFormatType(KeyFormatType);
        }

        // Public Properties

        public int KeyFormatType
        {
            get
            {
                return FKeyFormatType;
            }
            set
            {
                TElKMIPKeyBlock self = this;
                self.SetKeyFormatType(value);
            }
        }
        public int KeyCompressionType
        {
            get
            {
                return FKeyCompressionType;
            }
            set
            {
                TElKMIPKeyBlock self = this;
                self.SetKeyCompressionType(value);
            }
        }
        public TElKMIPKeyValue KeyValue
        {
            get
            {
                return FKeyValue;
            }
            set
            {
                TElKMIPKeyBlock self = this;
                self.SetKeyValue(value);
            }
        }
        public int CryptographicAlgorithm
        {
            get
            {
                return FCryptographicAlgorithm;
            }
            set
            {
                TElKMIPKeyBlock self = this;
                self.SetCryptographicAlgorithm(value);
            }
        }
        public int CryptographicLength
        {
            get
            {
                return FCryptographicLength;
            }
            set
            {
                TElKMIPKeyBlock self = this;
                self.SetCryptographicLength(value);
            }
        }
        public TElKMIPKeyWrappingData KeyWrappingData
        {
            get
            {
                return FKeyWrappingData;
            }
            set
            {
                TElKMIPKeyBlock self = this;
                self.SetKeyWrappingData(value);
            }
        }
        /// <summary>
        /// Releases the owned key value and wrapping data before the base class teardown.
        /// </summary>
        public override void Destroy()
        {
            object obj;

            if (FKeyValue != null)
            {
                obj = FKeyValue;
                FreeAndNil(ref obj);
                FKeyValue = (TElKMIPKeyValue)obj;
            }
            if (FKeyWrappingData != null)
            {
                obj = FKeyWrappingData;
                FreeAndNil(ref obj);
                FKeyWrappingData = (TElKMIPKeyWrappingData)obj;
            }

            base.Destroy();
        }

        public bool IsSet()
        {
            // Example: format type 2 with no key value gives true. The same format type with a key
            // value that is not set gives false.
            bool result = (FKeyFormatType > (int)EKeyFormatType.Undefined) && ((FKeyValue == null) || ((FKeyValue != null) && FKeyValue.IsSet()));
            return result;
        }

        public void SaveToNode(TElKMIPNode ANode)
        {
            TElKMIPKeyBlock f = this;

            // Throws before anything is written, so an invalid block never leaves a half-filled
            // node.
            if (!f.IsSet())
                throw new EElKMIPError("Invalid Key Block");

            ANode.TagName = SB_KMIP_TAG_KEY_BLOCK;
            ANode.TagType = (int)(uint)EElKMIPItemType.Structure;

            // Children are written in a fixed order: format type, compression, key value,
            // algorithm, length, wrapping data. Optional fields are left out while they hold their
            // defaults.
            ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_KEY_FORMAT_TYPE, (int)(uint)EElKMIPItemType.Enumeration, FKeyFormatType, null));
            if (FKeyCompressionType > (int)EKeyCompressionType.None)
                ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_KEY_COMPRESSION_TYPE, (int)(uint)EElKMIPItemType.Enumeration, FKeyCompressionType, null));
            // The key value writes its own tag into the added child node.
            if (FKeyValue != null)
                FKeyValue.SaveToNode(ANode[ANode.AddChildNode(null)]);
            if (FCryptographicAlgorithm > (int)ECryptographicAlgorithm.Undefined)
                ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_CRYPTOGRAPHIC_ALGORITHM, (int)(uint)EElKMIPItemType.Enumeration, FCryptographicAlgorithm, null));
            if (FCryptographicLength > 0)
                ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_CRYPTOGRAPHIC_LENGTH, (int)(uint)EElKMIPItemType.Integer, FCryptographicLength, null));
            if (FKeyWrappingData != null)
                FKeyWrappingData.SaveToNode(ANode[ANode.AddChildNode(null)]);

        }

        /// <summary>
        /// Reads children in any order. A structured key value is parsed only after the loop,
        /// because choosing its class needs the format type, which may appear after it.
        /// </summary>
        public void LoadFromNode(TElKMIPNode ANode)
        {
            TElKMIPKeyBlock self = this;

            int i, count;
            int ValueNodeIdx = -1;
            int keyFormatType, keyCompressionType, cryptographicAlgorithm;
            TElKMIPKeyValueFactory f = null;
            if (CompareContent(ANode.TagName, SB_KMIP_TAG_KEY_BLOCK))
            {
                // Starts from defaults, so fields that are missing from the node do not keep
                // values from before the load.
                self.Clear();

                count = ANode.ChildNodesCount - 1;
                for (i = 0; i <= count; i++)
                {
                    if (CompareContent(ANode[i].TagName, SB_KMIP_TAG_KEY_FORMAT_TYPE))
                    {
                        keyFormatType = ANode[i].ValueAsInteger;
                        // This repeats the setter's range check, so an out-of-range value from the
                        // node throws here with the same message.
                        if ((keyFormatType >= 1) && (keyFormatType <= 21))
                            self.SetKeyFormatType(keyFormatType);
                        else
                            throw new EElKMIPError("Unknown Key Format Type");
                    }
                    else
                        if (CompareContent(ANode[i].TagName, SB_KMIP_TAG_KEY_COMPRESSION_TYPE))
                    {
                        keyCompressionType = ANode[i].ValueAsInteger;
                        if ((keyCompressionType >= 1) && (keyCompressionType <= 4))
                            self.SetKeyCompressionType(keyCompressionType);
                        else
                            throw new EElKMIPError("Unknown Key Compression Type");
                    }
                    else
                            if (CompareContent(ANode[i].TagName, SB_KMIP_TAG_KEY_VALUE))
                    {
                        // A byte-string key value is taken as wrapped key material and stored at
                        // once, with no need for the format type.
                        if (EElKMIPItemType.ByteString == (EElKMIPItemType)ANode[i].TagType)
                        {
                            FKeyValue = new TElKMIPWrappedKeyValue(ANode[i].ValueAsByteArray);
                        }
                        else
                            ValueNodeIdx = i;
                    }
                    else
                                if (CompareContent(ANode[i].TagName, SB_KMIP_TAG_CRYPTOGRAPHIC_ALGORITHM))
                    {
                        cryptographicAlgorithm = ANode[i].ValueAsInteger;
                        if ((cryptographicAlgorithm >= 1) && (cryptographicAlgorithm <= 27))
                            self.SetCryptographicAlgorithm(cryptographicAlgorithm);
                        else
                            throw new EElKMIPError("Unknown Cryptographic Algorithm");
                    }
                    else
                                    if (CompareContent(ANode[i].TagName, SB_KMIP_TAG_CRYPTOGRAPHIC_LENGTH))
                    {
                        self.SetCryptographicLength(ANode[i].ValueAsInteger);
                    }
                    else
                                        if (CompareContent(ANode[i].TagName, SB_KMIP_TAG_KEY_WRAPPING_DATA))
                    {
                        // A new wrapping-data object is created and loaded straight from the child
                        // node.
                        FKeyWrappingData = new TElKMIPKeyWrappingData();
                        FKeyWrappingData.LoadFromNode(ANode[i]);
                    };
                }

                // A structured key value with no format type in the node is never parsed, and the
                // IsSet check below then rejects the block.
                if ((ValueNodeIdx > -1) && (FKeyFormatType > (int)EKeyFormatType.Undefined))
                {
                    f = new TElKMIPKeyValueFactory();
                    try
                    {
                        // The factory chooses the key value subclass from the format type and the
                        // node, and that instance then reads its own fields.
                        FKeyValue = f.CreateInstance(FKeyFormatType, ANode[ValueNodeIdx]);
                        FKeyValue.LoadFromNode(ANode[ValueNodeIdx]);
                    }
                    catch (Exception E)
                    {
                        if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff))
                        {
                            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlError, self.InternalObjectID, "KMIPCommon", "SBKMIPCommon", "TElKMIPKeyBlock", "LoadFromNode", E.Message);
                            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlError, self.InternalObjectID, "KMIPCommon", "SBKMIPCommon", "TElKMIPKeyBlock", "LoadFromNode", "Node with an error:");
                            // The whole key block node is dumped, not just the value child, so the
                            // context around the failing value is logged.
                            DumperKMIPNode(SBDumper.TSBDumperDetailLevel.ddlError, self.InternalObjectID, "KMIPCommon", "SBKMIPCommon", "TElKMIPKeyBlock", "LoadFromNode", ANode);
                        }
                        throw;
                    }
                    finally
                    {
                        object obj;
                        obj = f;
                        FreeAndNil(ref obj);
                        f = (TElKMIPKeyValueFactory)obj;
                    };
                };

                // Catches blocks whose format type was missing or whose parsed key value reports
                // itself unset.
                if (!self.IsSet())
                    throw new EElKMIPError("Invalid Key Block");

            }
            else
                throw new EElKMIPError("Wrong Tag Name");
        }

        /// <summary>
        /// Integer fields are copied straight into the backing fields, so the setters' range checks
        /// do not run. The key value and wrapping data go through their setters, which make
        /// independent copies.
        /// </summary>
        public void Assign(TElKMIPKeyBlock Source)
        {
            TElKMIPKeyBlock self = this;
            self.Clear();

            FKeyFormatType = Source.KeyFormatType;
            FKeyCompressionType = Source.KeyCompressionType;
            FCryptographicAlgorithm = Source.CryptographicAlgorithm;
            FCryptographicLength = Source.CryptographicLength;
            self.SetKeyValue(Source.KeyValue);
            self.SetKeyWrappingData(Source.KeyWrappingData);
        }
    }
}
