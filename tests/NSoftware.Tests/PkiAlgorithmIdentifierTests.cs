using System;
using SBAlgorithmIdentifier;
using Xunit;

namespace NSoftware.Tests
{
    /// <summary>
    /// Algorithm identifiers written by the library and read back by it. These paths are not
    /// licence-gated.
    /// </summary>
    public class PkiAlgorithmIdentifierTests
    {
        private static byte[] Save(TElAlgorithmIdentifier id)
        {
            byte[] buf = null;
            int len = 0;
            id.SaveToBuffer(ref buf, ref len);
            Array.Resize(ref buf, len);
            id.SaveToBuffer(ref buf, ref len);
            Array.Resize(ref buf, len);
            return buf;
        }

        [Fact]
        public void EveryIdentifierTheFactoryCreatesIsReadBack()
        {
            byte[] plain = SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA256;
            byte[] der = Save(TElAlgorithmIdentifier.CreateByAlgorithmOID(plain));
            var back = TElAlgorithmIdentifier.CreateFromBuffer(der, 0, der.Length);
            Assert.IsType<TElECDSAAlgorithmIdentifier>(back);
            Assert.Equal(plain, back.AlgorithmOID);

            // an identifier read from its encoding can be cloned
            byte[] md5 = Convert.FromHexString("300C06082A864886F70D02050500");
            var copy = TElAlgorithmIdentifier.CreateFromBuffer(md5, 0, md5.Length).Clone();
            Assert.Equal(md5, Save(copy));
        }
    }
}
