/*
 * Shared protocol constants: a four-byte header length, three timeout values, a UTC timestamp
 * format, a default certificate type label and two internal attribute keys.
 */
namespace IRP.Common
{
    class Constants
    {
        public const int POS_ZERO = 0;
        public const int HEADER_LENGTH = 4;
        public const int SHORT_TIMEOUT = 5;
        public const int LOOKUP_TIMEOUT = 15;
        public const int LONG_TIMEOUT = 50;
        public const string DATE_TIME_STANDARD_FORMAT = "yyyy-MM-ddTHH:mm:ss.fffZ";
        public const string DEFAULT_CERTTYPE = "End-Entity Client";
        internal const string KEY_MACID = "MAC_ID";
        internal const string KEY_SERIALNO = "SERIAL_NO";
    }
}
