/*
 * Lists the key encodings, each pinned to an explicit integer from 0 to 9.
 */
using System.Net.Sockets;


namespace SBSSHKeyStorage
{
    public enum TSBSSHKeyFormat
    {
        kfOpenSSH = 0,
        kfOpenSSH2 = 1,
        kfIETF = 2,
        kfPuTTY = 3,
        kfX509 = 4,
        kfBinary = 5,
        kfSSH1 = 6,
        kfPGP = 7,
        kfPKCS8 = 8,
        kfPuTTY3 = 9
    }
}
