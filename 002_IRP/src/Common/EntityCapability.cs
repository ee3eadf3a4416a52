/*
 * Records one capability feature for an entity, with its expiry, status and token.
 */
using System;
using IRP.Common.Enumerator;

namespace IRP.Common
{
    public class EntityCapability
    {
        public EntityCapabilities Feature;
        public DateTime ValidThrough;
        public EntityCapStatus Status;
        public string Token;
    }
}
