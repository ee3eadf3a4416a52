/*
 * Stream extensions for framing protocol messages held in a MemoryStream. A message starts either
 * with an XML declaration (V1_2, body at offset 0) or with a four-byte length prefix (V1_3, body
 * at offset 4). The completeness and validity checks build on the prefix that GetIRPMessageLength
 * reads, and every method swallows exceptions and returns a fallback value.
 */
using System.IO;
using System.Text;
using System.Xml;

namespace IRP.Infrastructure
{
    static class SerializerExtension
    {
        private const short HEADERLENGTH = 4;
        private const uint MAX_LENGTH = 0xFFFFFFFF;
        private const short POS_IRPV1_2 = 0;
        private const short POS_IRPV1_3 = 4;

        /// <summary>
        /// Any deserialization failure returns default(T), which is null for reference types.
        /// </summary>
        static public T ToProtocolMessage<T>(this MemoryStream stream)
        {
            try
            {
                var serializer = new MessageSerializer<T>();
                return serializer.Deserialize(stream);
            }
            catch { }
            return default(T);
        }
        static public uint GetIRPMessageLength(this MemoryStream stream)
        {
            uint len = 0;
            try
            {
                stream.Position = 0;
                // A stream of four bytes or fewer returns 0.
                if (stream.Length > HEADERLENGTH)
                {
                    byte[] headers = new byte[HEADERLENGTH];
                    stream.Read(headers, 0, HEADERLENGTH);
                    // A stream starting with the bytes of "<?xm" yields the 0xFFFFFFFF marker.
                    // Otherwise the bytes are read as a UInt32 in machine byte order, so 10 00 00
                    // 00 gives 16 on a little-endian host.
                    len = Encoding.ASCII.GetString(headers).Equals("<?xm") ? MAX_LENGTH : System.BitConverter.ToUInt32(headers, 0);
                }
            }
            catch { }
            return len;
        }

        static public bool IsIRPMessageComplete(this MemoryStream stream, ref int pos)
        {
            try
            {
                uint len = stream.GetIRPMessageLength();
                // The marker selects offset 0; any other length, including 0, selects offset 4.
                pos = len == MAX_LENGTH ? POS_IRPV1_2 : POS_IRPV1_3;

                stream.Position = pos;
                using (XmlReader reader = XmlReader.Create(stream))
                {
                    if (reader.Read())
                    {
                        if (reader.IsStartElement())
                        {
                            // Skip reads to the matching end tag and throws on truncated XML,
                            // which the catch turns into false.
                            reader.Skip();
                            return true;
                        }
                    }
                }
            }
            catch { }
            return false;
        }

        static public bool IsIRPMessageValid(this MemoryStream stream)
        {
            try
            {
                uint len = stream.GetIRPMessageLength();
                // A stream longer than its prefix is invalid: a prefix of 16 with 20 bytes gives
                // false. The V1_2 marker exceeds any MemoryStream length, so such streams pass.
                if (stream.Length > len)
                    return false;
            }
            catch { }
            return true;
        }
    }
}
