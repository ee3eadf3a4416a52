/*
 * Holds one name and string value, with a flag marking the value as secure; Node keeps a list of
 * these.
 */
using System;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace IRP.Common
{
    public class Attribute
    {
        public string Name;
        public string Value;
        public bool IsSecure;

        public Attribute()
        {
        }
    }
}
