/*
 * Describes a node entity: id, name, status, a list of name/value attributes, and device and
 * subject fields such as MAC id, serial number and organization.
 */
using System.Collections.Generic;
using System.Xml.Schema;
using System.Xml.Serialization;
using IRP.Common.Enumerator;

namespace IRP.Common
{
    public class Node
    {
        public string Id;
        public string Name;
        public NodeStatus Status;

        public List<Attribute> Attributes;

        public string MacId;
        public string SerialNumber;
        public string Organization;
        public string OrganizationUnit;
        public string StateOrProvince;
        public string CountryCode;
    }
}
