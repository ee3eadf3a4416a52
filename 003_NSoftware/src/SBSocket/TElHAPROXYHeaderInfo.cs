/*
 * Parses a proxy header at the start of a byte buffer in one of two forms: a text line (version 1)
 * ending in CR LF, or a binary block (version 2) with a length field. Parse returns 0 when the
 * buffer is too short to decide or to hold the whole header, -1 when the bytes are not a valid
 * header, and otherwise the header length in bytes. On success the addresses, ports, command,
 * family and protocol, any unread body bytes and a copy of the whole header are kept in fields
 * exposed read-only.
 */
namespace SBSocket
{
    using global::System;
    using global::SBUtils;
    using global::System.Net;
    using global::System.Net.Sockets;
    using global::SBSharedResource;
    using global::SBStringUtils;
    using global::SBTypes;
    
    public class TElHAPROXYHeaderInfo : TElCustomProxyHeaderInfo
    {
        /// <summary>
        /// These hold the ASCII text of each address for version 1 and the raw binary address bytes
        /// for version 2.
        /// </summary>
        protected internal byte[] FDestAddress;
        protected internal byte[] FRawHeaderExtra;
        protected internal int FDestPort;
        protected internal byte FAddressFamily;
        protected internal byte FCommand;
        protected internal byte FProtocolType;
        protected internal byte FProtocolVersion;

        /// <summary>
        /// Extends the base release to the two arrays this class adds.
        /// </summary>
        protected internal override void ReleaseFields()
        {
            base.ReleaseFields();
            SBUtils.__Global.ReleaseArrays(ref FDestAddress, ref FRawHeaderExtra);
        }

        protected internal override int Parse(byte[] Buffer)
        {
            int _result;

            // 1. v.1 ?
            // 2. v.2 ?
            // 3. ? -> -1

            this.FProtocolVersion = 0;
            // Scalars are zeroed and the arrays released before any test, so a result of 0 or -1
            // does not come back with the previous call's ports and flags.
            this.FCommand = 0;
            this.FProtocolType = 0;
            this.FAddressFamily = 0;
            this.FDestPort = 0;
            this.FSourcePort = 0;

            SBUtils.__Global.ReleaseArrays(ref FDestAddress, ref FSourceAddress, ref FRawHeaderExtra, ref FCompleteRawHeader);

            // Fewer than 15 bytes gives 0, the same result as an incomplete header, before either
            // signature is compared.
            if ((Buffer == null ? 0 : Buffer.Length) < 15)
            {
                _result = 0;
                return _result;
            }

            if (SBUtils.__Global.CompareContent(Buffer, 0, __Global.HAPROXY_HEADER_V1.Length(), __Global.HAPROXY_HEADER_V1))
            {
                int actLength;
                int pos;
                int beginPos;

                FProtocolVersion = 1;

                // _result starts just after the signature and the loop moves it to the CR of the
                // first CR LF pair, while actLength stays as the parse position.
                _result = __Global.HAPROXY_HEADER_V1.Length();
                actLength = _result;

                while (((Buffer == null ? 0 : Buffer.Length) > (_result + 1)) && ((Buffer[_result] != 13) || (Buffer[_result + 1] != 10)))
                {
                    _result++;
                }

                // With no CR LF in the buffer yet, the line may still be incomplete, so the result
                // is 0.
                if (((Buffer == null ? 0 : Buffer.Length) <= (_result + 1)) || (Buffer[_result] != 13) || (Buffer[_result + 1] != 10))
                {
                    _result = 0;
                    return _result;
                }

                // The protocol name sets type and family: 1 and 1 for the TCP4 constant, 1 and 2
                // for TCP6, 0 and 0 for UNKNOWN; any other name gives -1.
                if (SBUtils.__Global.CompareContent(Buffer, actLength, __Global.HAPROXY_PROTOCOL_TCP4.Length(), __Global.HAPROXY_PROTOCOL_TCP4))
                {
                    FProtocolType = 1;
                    FAddressFamily = 1;
                    actLength = actLength + __Global.HAPROXY_PROTOCOL_TCP4.Length();
                }
                else
                {
                    if (SBUtils.__Global.CompareContent(Buffer, actLength, __Global.HAPROXY_PROTOCOL_TCP6.Length(), __Global.HAPROXY_PROTOCOL_TCP6))
                    {
                        FProtocolType = 1;
                        FAddressFamily = 2;
                        actLength = actLength + __Global.HAPROXY_PROTOCOL_TCP6.Length();
                    }
                    else
                    {
                        if (SBUtils.__Global.CompareContent(Buffer, actLength, __Global.HAPROXY_PROTOCOL_UNKNOWN.Length(), __Global.HAPROXY_PROTOCOL_UNKNOWN))
                        {
                            FProtocolType = 0;
                            FAddressFamily = 0;
                            actLength = actLength + __Global.HAPROXY_PROTOCOL_UNKNOWN.Length();
                        }
                        else
                        {
                            _result = -1;
                            return _result;
                        }
                    }
                }

                // For UNKNOWN the rest of the line is not read; only the header length is
                // returned.
                if (FProtocolType != 0)
                {
                    // Fields are separated by single 0x20 spaces and must all lie before the CR at
                    // _result.
                    if ((actLength >= _result) || (Buffer[actLength] != 0x20))
                    {
                        _result = -1;
                        return _result;
                    }

                    actLength++;
                    beginPos = actLength;
                    pos = actLength;

                    while ((pos < _result) && (Buffer[pos] != 0x20))
                    {
                        pos++;
                    }

                    if (pos >= _result)
                    {
                        _result = -1;
                        return _result;
                    }

                    FSourceAddress = SBUtils.__Global.CloneArray(Buffer, actLength, pos - actLength);

                    pos++;
                    actLength = pos;

                    while ((pos < _result) && (Buffer[pos] != 0x20))
                    {
                        pos++;
                    }

                    if (pos >= _result)
                    {
                        _result = -1;
                        return _result;
                    }
                    
                    FDestAddress = SBUtils.__Global.CloneArray(Buffer, actLength, pos - actLength);

                    actLength = pos + 1;
                    pos = 0;

                    // Ports are read digit by digit in decimal: "443" gives 4, then 44, then 443;
                    // a non-digit or a value above 65535 gives -1.
                    while ((actLength < _result) && (Buffer[actLength] != 0x20))
                    {
                        if ((Buffer[actLength] < 0x30) || (Buffer[actLength] > 0x39))
                        {
                            _result = -1;
                            return _result;
                        }

                        pos = pos * 10 + (Buffer[actLength] - 0x30);
                        actLength++;

                        if (pos > 65535)
                        {
                            _result = -1;
                            return _result;
                        }
                    }

                    if (actLength >= _result)
                    {
                        _result = -1;
                        return _result;
                    }

                    FSourcePort = pos;
                    actLength++;
                    pos = 0;

                    // The destination port runs up to the CR, so any byte there other than a digit
                    // makes the header invalid.
                    while (actLength < _result)
                    {
                        if ((Buffer[actLength] < 0x30) || (Buffer[actLength] > 0x39))
                        {
                            _result = -1;
                            return _result;
                        }

                        pos = pos * 10 + (Buffer[actLength] - 0x30);
                        actLength++;

                        if (pos > 65535)
                        {
                            _result = -1;
                            return _result;
                        }
                    }
                    
                    FDestPort = pos;
                }

                // Adding 2 counts the CR LF, so with the CR at index 50 the result is 52 and the
                // copy covers bytes 0 to 51.
                _result = _result + 2;
                FCompleteRawHeader = SBUtils.__Global.CloneArray(Buffer, 0, _result);
            }
            else
            {
                if (SBUtils.__Global.CompareContent(Buffer, 0, __Global.HAPROXY_HEADER_V2.Length(), __Global.HAPROXY_HEADER_V2))
                {
                    int actLength;
                    int length;

                    actLength = __Global.HAPROXY_HEADER_V2.Length();
                    // The byte after the signature holds the version in its high nibble, which
                    // must be 2, and the command in its low nibble, which may be 0 or 1.
                    FProtocolVersion = (byte)((Buffer[actLength] & (byte)0xF0) >> 4);

                    if (FProtocolVersion != 2)
                    {
                        _result = -1;
                        return _result;
                    }

                    FCommand = (byte)(Buffer[actLength] & 0xF);
                    actLength++;

                    // The next byte holds the family (0 to 3) in its high nibble and the protocol
                    // (0 to 2) in its low nibble.
                    FAddressFamily = (byte)((Buffer[actLength] & (byte)0xF0) >> 4);
                    FProtocolType = (byte)(Buffer[actLength] & 0xF);
                    
                    if ((FCommand > 1) || (FAddressFamily > 0x3) || (FProtocolType > 2))
                    {
                        _result = -1;
                        return _result;
                    }

                    actLength++;

                    // Two more bytes are needed for the big-endian body length; if they, or the
                    // whole body, are not yet in the buffer, the result is 0.
                    if ((Buffer == null ? 0 : Buffer.Length) <= (actLength + 1))
                    {
                        _result = 0;
                        return _result;
                    }

                    length = SBUtils.__Global.GetWordBEFromByteArray(Buffer, actLength);
                    actLength = actLength + 2;
                    
                    if (actLength + length > (Buffer == null ? 0 : Buffer.Length))
                    {
                        _result = 0;
                        return _result;
                    }

                    // The header ends after the length field plus the body, e.g. length bytes 0x00
                    // 0x0C add 12 body bytes.
                    _result = actLength + length;

                    // Addresses are read only for command 1; with command 0 the whole body goes to
                    // FRawHeaderExtra.
                    if (FCommand == 1)
                    {
                        // IPv4 needs 12 body bytes: two 4-byte addresses, then two 2-byte
                        // big-endian ports.
                        if ((FAddressFamily == 1) && (length >= 12))
                        {
                            FSourceAddress = SBUtils.__Global.CloneArray(Buffer, actLength, 4);
                            actLength = actLength + 4;
                            FDestAddress = SBUtils.__Global.CloneArray(Buffer, actLength, 4);
                            actLength = actLength + 4;
                            FSourcePort = SBUtils.__Global.GetWordBEFromByteArray(Buffer, actLength);
                            actLength = actLength + 2;
                            FDestPort = SBUtils.__Global.GetWordBEFromByteArray(Buffer, actLength);
                            actLength = actLength + 2;
                        }
                        else
                        {
                            // IPv6 needs 36 bytes: two 16-byte addresses and two ports.
                            if ((FAddressFamily == 2) && (length >= 36))
                            {
                                FSourceAddress = SBUtils.__Global.CloneArray(Buffer, actLength, 16);
                                actLength = actLength + 16;
                                FDestAddress = SBUtils.__Global.CloneArray(Buffer, actLength, 16);
                                actLength = actLength + 16;
                                FSourcePort = SBUtils.__Global.GetWordBEFromByteArray(Buffer, actLength);
                                actLength = actLength + 2;
                                FDestPort = SBUtils.__Global.GetWordBEFromByteArray(Buffer, actLength);
                                actLength = actLength + 2;
                            }
                            else
                            {
                                // Family 3 has two 108-byte address fields and no ports, 216 bytes
                                // in all.
                                if ((FAddressFamily == 3) && (length >= 216))
                                {
                                    FSourceAddress = SBUtils.__Global.CloneArray(Buffer, actLength, 108);
                                    actLength = actLength + 108;
                                    FDestAddress = SBUtils.__Global.CloneArray(Buffer, actLength, 108);
                                    actLength = actLength + 108;
                                }
                            }
                        }
                    }

                    // Body bytes that the address block did not consume, including the whole body
                    // when it is shorter than its family needs, are kept as extra data.
                    if (actLength < _result)
                    {
                        FRawHeaderExtra = SBUtils.__Global.CloneArray(Buffer, actLength, _result - actLength);
                    }
                    
                    FCompleteRawHeader = SBUtils.__Global.CloneArray(Buffer, 0, _result);
                }
                else
                {
                    // A buffer of 15 bytes or more that matches neither signature gives -1.
                    _result = -1;
                    return _result;
                }
            }

            return _result;
        }

        /// <summary>
        /// Both added arrays start empty, like those of the base class.
        /// </summary>
        public TElHAPROXYHeaderInfo()
            : base()
        {
            this.FDestAddress = SBUtils.__Global.EmptyArray();
            this.FRawHeaderExtra = SBUtils.__Global.EmptyArray();
        }

        /// <summary>
        /// For version 1 this is 1 for TCP4, 2 for TCP6 and 0 for UNKNOWN; for version 2 it is the
        /// raw high nibble.
        /// </summary>
        public byte AddressFamily
        {
            get { return FAddressFamily; }
        }

        /// <summary>
        /// Always 0 after a version 1 header, which has no command field.
        /// </summary>
        public byte Command
        {
            get { return FCommand; }
        }

        public int DestinationPort
        {
            get { return FDestPort; }
        }

        public byte[] DestinationAddress
        {
            get { return FDestAddress; }
        }

        public byte ProtocolType
        {
            get { return FProtocolType; }
        }

        public byte ProtocolVersion
        {
            get { return FProtocolVersion; }
        }

        public byte[] RawHeaderExtra
        {
            get { return FRawHeaderExtra; }
        }

        /// <summary>
        /// Lets callers get the type and a new instance through the static Instance, which
        /// GetMetaClass returns.
        /// </summary>
        public new class MetaClass : TElCustomProxyHeaderInfo.MetaClass
        {

            public static readonly MetaClass Instance;

            protected MetaClass() { }


            static MetaClass()
            {
                Instance = new MetaClass();
            }


            public override Type ActualType()
            {
                return typeof(TElHAPROXYHeaderInfo);
            }


            public override object @new()
            {
                return new TElHAPROXYHeaderInfo();
            }
        }

        public override TElCustomProxyHeaderInfo.MetaClass GetMetaClass()
        {
            return TElHAPROXYHeaderInfo.MetaClass.Instance;
        }
    }
}
