/*
 * StringWriter that reports UTF-8, so serialized XML declares utf-8 instead of the StringWriter
 * default utf-16.
 */
using System.IO;
using System.Text;

namespace IRP.Infrastructure
{
    public class Utf8StringWriter : StringWriter
    {
        public override Encoding Encoding => Encoding.UTF8;
    }
}
