/*
 * Groups an entity id and passphrase with that entity's client certificate.
 */
using System.Xml.Schema;
using System.Xml.Serialization;

namespace IRP.Common
{
    public class Credential
    {
        public string EntityId;
        public string Passphrase;
        public Certificate ClientCert;
    }
}
