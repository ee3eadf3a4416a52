/*
 * Builds the server's algorithm name-lists for SSH key-exchange negotiation and produces the
 * server's ephemeral key-exchange values. Each Write*Algorithms method walks a flag array, joins
 * the names of enabled entries with commas, drops the final comma and wraps the result with
 * WriteString. The client-to-server and server-to-client variants read the same flags, so both
 * directions advertise identical lists. The Generate methods fill FDHParams, FECDHParams,
 * FC25519Params or FC448Params with a fresh private value and its matching public value, chosen by
 * FSSH2Params.KexAlgorithm. The Curve25519 and Curve448 Power methods then combine the stored
 * private key with the peer's value into the shared secret, so the matching Generate method must
 * run first.
 */
using System;

using SBUtils;
using SBConstants;
using SBSSHConstants;
using SBSSHUtils;
using SBMath;
using SBRandom;
using SBCryptoProv;
using SBPublicKeyCrypto;
using SBEdMath;
using SBSSHCommon;

using static SBUtils.__Global;
using static SBConstants.__Global;
using static SBSSHConstants.__Global;
using static SBSSHUtils.__Global;
using static SBMath.__Global;
using static SBRandom.__Global;
using static SBEdMath.__Global;

namespace SBSSHServer
{

	public partial class TElSSHServer : TElSSHClass
        {
        /// <summary>
        /// Joins the names of every enabled cipher, in ascending index order, into one
        /// comma-separated list. Index i of FEncryptionAlgorithms selects SSH2CipherStrings[i], for
        /// indexes 0 to 36. For example, with only indexes 0 and 3 enabled the loop builds
        /// "name0,name3," and the trailing comma is then cut. With nothing enabled the list stays
        /// empty, and WriteString receives a zero-length array.
        /// </summary>
        protected internal byte[] WriteEncAlgorithmsCS()
        {
                int i;
                byte[] AResult = null, FReservedSpace = null, AlgorithmName = null;
                AResult = EmptyArray();
                for(i = 0; i <= 36; i++)
                {
                        if (FEncryptionAlgorithms[i])
                        {
                                // The old buffer is kept in FReservedSpace so it can be released
                                // once SBConcatArrays has built the longer copy. Every enabled
                                // name is followed by a comma at this step.
                                FReservedSpace = AResult;
                                AlgorithmName = BytesOfString(SSH2CipherStrings[i]);
                                AResult = SBConcatArrays(FReservedSpace, AlgorithmName, (byte[])CommaByteArray);
                                ReleaseArray(ref FReservedSpace);
                                ReleaseArray(ref AlgorithmName);
                        }
                }
                // Cuts the single trailing comma. This is skipped when no name was added, so an
                // empty list stays empty.
                if (AResult != null && AResult.Length != 0)
                        SetLength(ref AResult, AResult.Length - 1);
                FReservedSpace = AResult;
                // Wraps the finished list with WriteString, then releases the unwrapped buffer.
                AResult = WriteString(FReservedSpace, false);
                ReleaseArray(ref FReservedSpace);
                return AResult;
        }
        
        /// <summary>
        /// Identical to WriteEncAlgorithmsCS and reads the same FEncryptionAlgorithms flags, so the
        /// server-to-client cipher list always equals the client-to-server one.
        /// </summary>
        protected internal byte[] WriteEncAlgorithmsSC()
        {
                int i;
                byte[] AResult = null, FReservedSpace = null, AlgorithmName = null;
                AResult = EmptyArray();
                for (i = 0; i <= 36; i++)
                {
                        if (FEncryptionAlgorithms[i])
                        {
                                FReservedSpace = AResult;
                                AlgorithmName = BytesOfString(SSH2CipherStrings[i]);
                                AResult = SBConcatArrays(FReservedSpace, AlgorithmName, (byte[])CommaByteArray);
                                ReleaseArray(ref FReservedSpace);
                                ReleaseArray(ref AlgorithmName);
                        }
                }
                if (AResult != null && AResult.Length != 0)
                        SetLength(ref AResult, AResult.Length - 1);
                FReservedSpace = AResult;
                AResult = WriteString(FReservedSpace, false);
                ReleaseArray(ref FReservedSpace);
                return AResult;
        }

        /// <summary>
        /// Same join as the cipher lists, here over FMACAlgorithms and SSH2MacStrings for indexes 0
        /// to 20.
        /// </summary>
        protected internal byte[] WriteMACAlgorithmsCS()
        {
                int i;
                byte[] AResult = null, FReservedSpace = null, AlgorithmName = null;
                AResult = EmptyArray();
                for (i = 0; i <= 20; i++)
                {
                        if (FMACAlgorithms[i])
                        {
                                FReservedSpace = AResult;
                                // Each iteration frees both the previous list buffer and the name
                                // bytes, so only the newest list stays alive.
                                AlgorithmName = BytesOfString(SSH2MacStrings[i]);
                                AResult = SBConcatArrays(FReservedSpace, AlgorithmName, (byte[])CommaByteArray);
                                ReleaseArray(ref FReservedSpace);
                                ReleaseArray(ref AlgorithmName);
                        }
                }
                if (AResult != null && AResult.Length != 0)
                        SetLength(ref AResult, AResult.Length - 1);
                FReservedSpace = AResult;
                AResult = WriteString(FReservedSpace, false);
                ReleaseArray(ref FReservedSpace);
                return AResult;
        }

        /// <summary>
        /// Reads the same FMACAlgorithms flags as WriteMACAlgorithmsCS, so both MAC directions
        /// advertise the same list.
        /// </summary>
        protected internal byte[] WriteMACAlgorithmsSC()
        {
                int i;
                byte[] AResult = null, FReservedSpace = null, AlgorithmName = null;
                AResult = EmptyArray();
                for (i = 0; i <= 20; i++)
                {
                        if (FMACAlgorithms[i])
                        {
                                FReservedSpace = AResult;
                                AlgorithmName = BytesOfString(SSH2MacStrings[i]);
                                AResult = SBConcatArrays(FReservedSpace, AlgorithmName, (byte[])CommaByteArray);
                                ReleaseArray(ref FReservedSpace);
                                ReleaseArray(ref AlgorithmName);
                        }
                }
                if (AResult != null && AResult.Length != 0)
                        SetLength(ref AResult, AResult.Length - 1);
                FReservedSpace = AResult;
                AResult = WriteString(FReservedSpace, false);
                ReleaseArray(ref FReservedSpace);
                return AResult;
        }
        
        /// <summary>
        /// Builds the compression list from FCompressionAlgorithms indexes 0 to 2, but the walk
        /// order depends on FRequestCompression. An SSH name-list is ordered by preference, so
        /// walking down from index 2 puts the higher-indexed methods first when compression is
        /// requested. Otherwise ascending order puts index 0 first. For example, with all three
        /// enabled, requesting compression gives "name2,name1,name0" and not requesting it gives
        /// "name0,name1,name2".
        /// </summary>
        protected internal byte[] WriteCompAlgorithmsCS()
        {
                int i;
                byte[] AResult = null, FReservedSpace = null, AlgorithmName = null;
                AResult = EmptyArray();
                if (FRequestCompression)
                {
                	// Descending walk, so higher indexes are offered first.
                	for  (i = 2; i >= 0; i--)
                	{
                        	if (FCompressionAlgorithms[i])
                        	{
                                	FReservedSpace = AResult;
                                	AlgorithmName = BytesOfString(SSH2CompStrings[i]);
                                	AResult = SBConcatArrays(FReservedSpace, AlgorithmName, (byte[])CommaByteArray);
                                	ReleaseArray(ref FReservedSpace);
                                	ReleaseArray(ref AlgorithmName);
                        	}
                	}
		}
                else
                {
                	// Ascending walk, so index 0 is offered first.
                	for  (i = 0; i <= 2; i++)
                	{
                        	if (FCompressionAlgorithms[i])
                        	{
                                	FReservedSpace = AResult;
                                	AlgorithmName = BytesOfString(SSH2CompStrings[i]);
                                	AResult = SBConcatArrays(FReservedSpace, AlgorithmName, (byte[])CommaByteArray);
                                	ReleaseArray(ref FReservedSpace);
                                	ReleaseArray(ref AlgorithmName);
                        	}
                	}
		}	
                if (AResult != null && AResult.Length != 0)
                        SetLength(ref AResult, AResult.Length - 1);
                FReservedSpace = AResult;
                AResult = WriteString(FReservedSpace, false);
                ReleaseArray(ref FReservedSpace);
                return AResult;
    		}

        /// <summary>
        /// Same as WriteCompAlgorithmsCS, with the same flags and the same FRequestCompression
        /// switch, so the two directions always match.
        /// </summary>
        protected internal byte[] WriteCompAlgorithmsSC()
        {
                int i;
                byte[] AResult = null, FReservedSpace = null, AlgorithmName = null;
                AResult = EmptyArray();
                if (FRequestCompression)
                {
                	for (i = 2; i >= 0; i--)
                	{
                        	if (FCompressionAlgorithms[i])
                        	{
                                	FReservedSpace = AResult;
                                	AlgorithmName = BytesOfString(SSH2CompStrings[i]);
                                	AResult = SBConcatArrays(FReservedSpace, AlgorithmName, (byte[])CommaByteArray);
                                	ReleaseArray(ref FReservedSpace);
                                	ReleaseArray(ref AlgorithmName);
                        	}
                	}
		}
                else
                {
                	for (i = 0; i <= 2; i++)
                	{
                        	if (FCompressionAlgorithms[i])
                        	{
                                	FReservedSpace = AResult;
                                	AlgorithmName = BytesOfString(SSH2CompStrings[i]);
                                	AResult = SBConcatArrays(FReservedSpace, AlgorithmName, (byte[])CommaByteArray);
                                	ReleaseArray(ref FReservedSpace);
                                	ReleaseArray(ref AlgorithmName);
                        	}
                	}
		}
                if (AResult != null && AResult.Length != 0)
                        SetLength(ref AResult, AResult.Length - 1);
                FReservedSpace = AResult;
                AResult = WriteString(FReservedSpace, false);
                ReleaseArray(ref FReservedSpace);
                return AResult;
    		}
        
    		/// <summary>
    		/// Returns a 32-bit zero, which in SSH encoding is a string of length zero. No language
    		/// tags are therefore advertised for client-to-server.
    		/// </summary>
    		protected internal byte[] WriteLanguagesCS()
    		{
                byte[] AResult = null;
                
                AResult = GetBytes32(0u);
                return AResult;
    		}

    		/// <summary>
    		/// Same empty language list for the server-to-client direction.
    		/// </summary>
    		protected internal byte[] WriteLanguagesSC()
    		{
                byte[] AResult = null;
                
                AResult = GetBytes32(0u);
                return AResult;
    		}

   	/// <summary>
   	/// Sets the prime P from a fixed hexadecimal constant chosen by FSSH2Params.KexAlgorithm (1; 2
   	/// or 24; 25; 26; 27; 28) and sets generator G to 2. It then derives Q from P, draws the
   	/// private exponent X and computes the public value E = G^X mod P. For any other KexAlgorithm
   	/// value no branch runs, and P keeps whatever value FDHParams already held.
   	/// </summary>
   	protected internal void SSH2KexDHGroupGenerate()
    		{
                   // Trace output runs only when a dumper exists and its level is nonzero. It has
                   // no effect on the key exchange.
                   if ((SBDumper.__Global.Dumper != null)&&(SBDumper.__Global.Dumper.Level != 0))
                   {
                       DoDebug("Executing SSH2KexDHGroupGenerate", 2);
                       SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "SSH",
                          "SBSSHServer", "TElSSHServer", "SSH2KexDHGroupGenerate", "");
                   }


                // Each branch passes a hexadecimal string to LInit to set the big integer P. The
                // branches differ only in the constant, and the steps after the chain are shared.
                if (FSSH2Params.KexAlgorithm == 1)
                {
                    LInit(ref FDHParams.P, 
                         "FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD1" +
                         "29024E088A67CC74020BBEA63B139B22514A08798E3404DD" +
                         "EF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245" +
                         "E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7ED" +
                         "EE386BFB5A899FA5AE9F24117C4B1FE649286651ECE65381" +
                         "FFFFFFFFFFFFFFFF");
                    
                }
                else if ((FSSH2Params.KexAlgorithm == 2) || 
                    (FSSH2Params.KexAlgorithm == 24))
                {
                    //  2048-bit RFC3526 crypto group parameters
                    LInit(ref FDHParams.P, 
                         "FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD1" +
                         "29024E088A67CC74020BBEA63B139B22514A08798E3404DD" +
                         "EF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245" +
                         "E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7ED" +
                         "EE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3D" +
                         "C2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F" +
                         "83655D23DCA3AD961C62F356208552BB9ED529077096966D" +
                         "670C354E4ABC9804F1746C08CA18217C32905E462E36CE3B" +
                         "E39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9" +
                         "DE2BCBF6955817183995497CEA956AE515D2261898FA0510" +
                         "15728E5A8AACAA68FFFFFFFFFFFFFFFF");
                }
                else if (FSSH2Params.KexAlgorithm == 25)
                {
                    //  3072-bit RFC3526 crypto group parameters
                    LInit(ref FDHParams.P, 
                         "FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD1" +
                         "29024E088A67CC74020BBEA63B139B22514A08798E3404DD" +
                         "EF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245" +
                         "E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7ED" +
                         "EE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3D" +
                         "C2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F" +
                         "83655D23DCA3AD961C62F356208552BB9ED529077096966D" +
                         "670C354E4ABC9804F1746C08CA18217C32905E462E36CE3B" +
                         "E39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9" +
                         "DE2BCBF6955817183995497CEA956AE515D2261898FA0510" +
                         "15728E5A8AAAC42DAD33170D04507A33A85521ABDF1CBA64" +
                         "ECFB850458DBEF0A8AEA71575D060C7DB3970F85A6E1E4C7" +
                         "ABF5AE8CDB0933D71E8C94E04A25619DCEE3D2261AD2EE6B" +
                         "F12FFA06D98A0864D87602733EC86A64521F2B18177B200C" +
                         "BBE117577A615D6C770988C0BAD946E208E24FA074E5AB31" +
                         "43DB5BFCE0FD108E4B82D120A93AD2CAFFFFFFFFFFFFFFFF");
                }
                else if (FSSH2Params.KexAlgorithm == 26)
                {
                    //  4096-bit RFC3526 crypto group parameters
                    LInit(ref FDHParams.P, 
                         "FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD1" +
                         "29024E088A67CC74020BBEA63B139B22514A08798E3404DD" +
                         "EF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245" +
                         "E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7ED" +
                         "EE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3D" +
                         "C2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F" +
                         "83655D23DCA3AD961C62F356208552BB9ED529077096966D" +
                         "670C354E4ABC9804F1746C08CA18217C32905E462E36CE3B" +
                         "E39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9" +
                         "DE2BCBF6955817183995497CEA956AE515D2261898FA0510" +
                         "15728E5A8AAAC42DAD33170D04507A33A85521ABDF1CBA64" +
                         "ECFB850458DBEF0A8AEA71575D060C7DB3970F85A6E1E4C7" +
                         "ABF5AE8CDB0933D71E8C94E04A25619DCEE3D2261AD2EE6B" +
                         "F12FFA06D98A0864D87602733EC86A64521F2B18177B200C" +
                         "BBE117577A615D6C770988C0BAD946E208E24FA074E5AB31" +
                         "43DB5BFCE0FD108E4B82D120A92108011A723C12A787E6D7" +
                         "88719A10BDBA5B2699C327186AF4E23C1A946834B6150BDA" +
                         "2583E9CA2AD44CE8DBBBC2DB04DE8EF92E8EFC141FBECAA6" +
                         "287C59474E6BC05D99B2964FA090C3A2233BA186515BE7ED" +
                         "1F612970CEE2D7AFB81BDD762170481CD0069127D5B05AA9" +
                         "93B4EA988D8FDDC186FFB7DC90A6C08F4DF435C934063199" +
                         "FFFFFFFFFFFFFFFF");
                }
                else if (FSSH2Params.KexAlgorithm == 27)
                {
                    //  6144-bit RFC3526 crypto group parameters
                    LInit(ref FDHParams.P, 
                         "FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD1" +
                         "29024E088A67CC74020BBEA63B139B22514A08798E3404DD" +
                         "EF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245" +
                         "E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7ED" +
                         "EE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3D" +
                         "C2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F" +
                         "83655D23DCA3AD961C62F356208552BB9ED529077096966D" +
                         "670C354E4ABC9804F1746C08CA18217C32905E462E36CE3B" +
                         "E39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9" +
                         "DE2BCBF6955817183995497CEA956AE515D2261898FA0510" +
                         "15728E5A8AAAC42DAD33170D04507A33A85521ABDF1CBA64" +
                         "ECFB850458DBEF0A8AEA71575D060C7DB3970F85A6E1E4C7" +
                         "ABF5AE8CDB0933D71E8C94E04A25619DCEE3D2261AD2EE6B" +
                         "F12FFA06D98A0864D87602733EC86A64521F2B18177B200C" +
                         "BBE117577A615D6C770988C0BAD946E208E24FA074E5AB31" +
                         "43DB5BFCE0FD108E4B82D120A92108011A723C12A787E6D7" +
                         "88719A10BDBA5B2699C327186AF4E23C1A946834B6150BDA" +
                         "2583E9CA2AD44CE8DBBBC2DB04DE8EF92E8EFC141FBECAA6" +
                         "287C59474E6BC05D99B2964FA090C3A2233BA186515BE7ED" +
                         "1F612970CEE2D7AFB81BDD762170481CD0069127D5B05AA9" +
                         "93B4EA988D8FDDC186FFB7DC90A6C08F4DF435C93402849" +
                         "236C3FAB4D27C7026C1D4DCB2602646DEC9751E763DBA37B" +
                         "DF8FF9406AD9E530EE5DB382F413001AEB06A53ED9027D83" +
                         "1179727B0865A8918DA3EDBEBCF9B14ED44CE6CBACED4BB1" +
                         "BDB7F1447E6CC254B332051512BD7AF426FB8F401378CD2B" +
                         "F5983CA01C64B92ECF032EA15D1721D03F482D7CE6E74FEF" +
                         "6D55E702F46980C82B5A84031900B1C9E59E7C97FBEC7E8F" +
                         "323A97A7E36CC88BE0F1D45B7FF585AC54BD407B22B4154A" +
                         "ACC8F6D7EBF48E1D814CC5ED20F8037E0A79715EEF29BE32" +
                         "806A1D58BB7C5DA76F550AA3D8A1FBFF0EB19CCB1A313D55" +
                         "CDA56C9EC2EF29632387FE8D76E3C0468043E8F663F4860E" +
                         "E12BF2D5B0B7474D6E694F91E6DCC4024" + "FFFFFFFFFFFFFFFF");
                }
                else if (FSSH2Params.KexAlgorithm == 28)
                {
                    //  8192-bit RFC3526 crypto group parameters
                    LInit(ref FDHParams.P, 
                         "FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD1" +
                         "29024E088A67CC74020BBEA63B139B22514A08798E3404DD" +
                         "EF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245" +
                         "E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7ED" +
                         "EE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3D" +
                         "C2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F" +
                         "83655D23DCA3AD961C62F356208552BB9ED529077096966D" +
                         "670C354E4ABC9804F1746C08CA18217C32905E462E36CE3B" +
                         "E39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9" +
                         "DE2BCBF6955817183995497CEA956AE515D2261898FA0510" +
                         "15728E5A8AAAC42DAD33170D04507A33A85521ABDF1CBA64" +
                         "ECFB850458DBEF0A8AEA71575D060C7DB3970F85A6E1E4C7" +
                         "ABF5AE8CDB0933D71E8C94E04A25619DCEE3D2261AD2EE6B" +
                         "F12FFA06D98A0864D87602733EC86A64521F2B18177B200C" +
                         "BBE117577A615D6C770988C0BAD946E208E24FA074E5AB31" +
                         "43DB5BFCE0FD108E4B82D120A92108011A723C12A787E6D7" +
                         "88719A10BDBA5B2699C327186AF4E23C1A946834B6150BDA" +
                         "2583E9CA2AD44CE8DBBBC2DB04DE8EF92E8EFC141FBECAA6" +
                         "287C59474E6BC05D99B2964FA090C3A2233BA186515BE7ED" +
                         "1F612970CEE2D7AFB81BDD762170481CD0069127D5B05AA9" +
                         "93B4EA988D8FDDC186FFB7DC90A6C08F4DF435C93402849" +
                         "236C3FAB4D27C7026C1D4DCB2602646DEC9751E763DBA37B" +
                         "DF8FF9406AD9E530EE5DB382F413001AEB06A53ED9027D83" +
                         "1179727B0865A8918DA3EDBEBCF9B14ED44CE6CBACED4BB1" +
                         "BDB7F1447E6CC254B332051512BD7AF426FB8F401378CD2B" +
                         "F5983CA01C64B92ECF032EA15D1721D03F482D7CE6E74FEF" +
                         "6D55E702F46980C82B5A84031900B1C9E59E7C97FBEC7E8F" +
                         "323A97A7E36CC88BE0F1D45B7FF585AC54BD407B22B4154A" +
                         "ACC8F6D7EBF48E1D814CC5ED20F8037E0A79715EEF29BE32" +
                         "806A1D58BB7C5DA76F550AA3D8A1FBFF0EB19CCB1A313D55" +
                         "CDA56C9EC2EF29632387FE8D76E3C0468043E8F663F4860E" +
                         "E12BF2D5B0B7474D6E694F91E6DBE115974A3926F12FEE5E" +
                         "438777CB6A932DF8CD8BEC4D073B931BA3BC832B68D9DD30" +
                         "0741FA7BF8AFC47ED2576F6936BA424663AAB639C5AE4F56" +
                         "83423B4742BF1C978238F16CBE39D652DE3FDB8BEFC848AD" +
                         "922222E04A4037C0713EB57A81A23F0C73473FC646CEA306" +
                         "B4BCBC8862F8385DDFA9D4B7FA2C087E879683303ED5BDD3" +
                         "A062B3CF5B3A278A66D2A13F83F44F82DDF310EE074AB6A3" +
                         "64597E899A0255DC164F31CC50846851DF9AB48195DED7EA" +
                         "1B1D510BD7EE74D73FAF36BC31ECFA268359046F4EB879F9" +
                         "24009438B481C6CD7889A002ED5EE382BC9190DA6FC026E4" +
                         "79558E4475677E9AA9E3050E2765694DFC81F56E880B96E7" +
                         "160C980DD98EDD3D" + "FFFFFFFFFFFFFFFF" + "F");
                }
                // G is 2 for every fixed group above.
                LInit(ref FDHParams.G, "02");
                TLInt Temp = default(TLInt);
                LCreate(out Temp);
                // Q is P minus the freshly created Temp, shifted right one bit, which halves it.
                // Temp is destroyed straight after.
                LSub(FDHParams.P, Temp, ref FDHParams.Q);
                LShr(ref FDHParams.Q);
                LDestroy(ref Temp);
                // GenerateDHX fills FDHParams.X, so it must come before the exponentiation that
                // reads X.
                GenerateDHX();
                // E = G^X mod P is the server's public DH value. P, G and X must all be set by
                // this point.
                LMModPower(FDHParams.G, FDHParams.X, FDHParams.P, ref FDHParams.E, null, null, false);
    		}

            /// <summary>
            /// Maps FSSH2Params.KexAlgorithm to a curve index and generates a fresh EC key pair on
            /// that curve. The private scalar goes into FECDHParams.D, and the public point goes
            /// into QX, QY and the encoded Q.
            /// </summary>
            protected internal void SSH2KexECDHGroupGenerate()
            {
                   if ((SBDumper.__Global.Dumper != null)&&(SBDumper.__Global.Dumper.Level != 0))
                   {
                       DoDebug("Executing SSH2KexECDHGroupGenerate", 2);
                       SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "SSH",
                          "SBSSHServer", "TElSSHServer", "SSH2KexECDHGroupGenerate", "");
                   }
            	// Here FReservedSpace is an int holding the coordinate width in bytes, unlike the
            	// byte-array buffers of the same name in the list writers.
            	int i, FReservedSpace = 0;

				// Searches the 14 entries of SSH2EllipticCurvesKexTable for the current
				// KexAlgorithm, and the matching index becomes CurveID. If no entry matches,
				// CurveID keeps its previous value.
				for (i = 0; i <= 13; i++)
				{
					if (SSH2EllipticCurvesKexTable[i] == FSSH2Params.KexAlgorithm)
					{
						FECDHParams.CurveID = i;
						break;
					}
				}

				
				// The key material object is local and is freed in the finally block, whether
				// generation succeeds or throws.
				TElECKeyMaterial K = new TElECKeyMaterial(FCryptoProviderManager, (TElCustomCryptoProvider)null);
				try
				{
				// CurveID indexes a second table to get the value assigned to K.Curve, so both
				// tables must stay aligned by index.
				K.Curve = SSH2EllipticCurvesConversionTable[FECDHParams.CurveID];
				// The coordinate width comes from the bit count of K.P. With FieldType 24577 it is
				// ceil(bits/8); otherwise it is (bits+6)>>3. For 256 bits both give 32. For 521
				// bits the first gives 66 and the second gives 65.
				if (K.FieldType == 24577)
					FReservedSpace = (int)(((SBUtils.__Global.BufferBitCount(K.P, 0, (K.P != null ? K.P.Length : 0)) + 7) >> 3));
				else
					FReservedSpace = ((int)((SBUtils.__Global.BufferBitCount(K.P, 0, (K.P != null ? K.P.Length : 0)) + 7 - 1) >> 3));
				// Generate produces D, QX and QY for the curve set above. The width was already
				// taken from K.P before this call.
				K.Generate();
				// D is copied byte for byte at its own length, without padding.
				SBUtils.__Global.SetLength(ref FECDHParams.D, (K.D != null ? K.D.Length : 0));
				SBUtils.__Global.SBMove(K.D, 0, FECDHParams.D, 0, (K.D != null ? K.D.Length : 0));
				// Each coordinate is right-aligned in a buffer of exactly FReservedSpace bytes: it
				// is moved to the end and the leading bytes are zeroed. For example, a 31-byte QX
				// with width 32 lands at offset 1, and byte 0 is set to 0.
				SBUtils.__Global.SetLength(ref FECDHParams.QX, FReservedSpace);
				SBUtils.__Global.SBMove(K.QX, 0, FECDHParams.QX, FReservedSpace - (K.QX != null ? K.QX.Length : 0), (K.QX != null ? K.QX.Length : 0));
				
				// Zeroes the leading pad bytes. The loop does not run when the coordinate already
				// fills the width.
				for (i = 0; i <= FReservedSpace - (K.QX != null ? K.QX.Length : 0) - 1; ++i)
					FECDHParams.QX[i] = 0;
				SBUtils.__Global.SetLength(ref FECDHParams.QY, FReservedSpace);
				SBUtils.__Global.SBMove(K.QY, 0, FECDHParams.QY, FReservedSpace - (K.QY != null ? K.QY.Length : 0), (K.QY != null ? K.QY.Length : 0));
				
				for (i = 0; i <= FReservedSpace - (K.QY != null ? K.QY.Length : 0) - 1; ++i)
					FECDHParams.QY[i] = 0;
				
				// Q is 0x04 followed by the padded X and Y, which is the uncompressed point form.
				// Its length is therefore 1 + 2 × FReservedSpace, for example 65 bytes for a
				// 32-byte width.
				FECDHParams.Q = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] {SBUtils.__Global.GetByteArrayFromByte(0x04), FECDHParams.QX, FECDHParams.QY});
				}
				catch(Exception E)
				{
                  // Any exception is logged when a dumper is active and then swallowed. The caller
                  // gets no error, and FECDHParams may be left only partly updated.
                  if ((SBDumper.__Global.Dumper != null)&&(SBDumper.__Global.Dumper.Level != 0))
                  {
                      SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SSHServer",
                                                     "SBSSHServer", "TElSSHServer", "SSH2KexECDHGroupGenerate", E);
                  }
				return;
				}
				finally
			  	{
                	{
                    	// FreeAndNil takes its argument by ref as object, so K goes through a
                    	// temporary and is cast back.
                    	object t_o = K;
                    	SBUtils.__Global.FreeAndNil(ref t_o);
                    	K = (TElECKeyMaterial)t_o;
                	}
            	  }
    		}

    		/// <summary>
    		/// Draws 32 random bytes as the Curve25519 private key and multiplies it by the base
    		/// point. The resulting 32-byte public key is stored in FC25519Params.PublicKey.
    		/// </summary>
    		protected internal void SSH2KexC25519Generate()
    		{
		        int i;
		        byte[] BasePoint = null;
                   if ((SBDumper.__Global.Dumper != null)&&(SBDumper.__Global.Dumper.Level != 0))
                   {
                       DoDebug("Executing SSH2KexC25519Generate", 2);
                       SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "SSH",
                          "SBSSHServer", "TElSSHServer", "SSH2KexC25519Generate", "");
                   }

                SetLength(ref FC25519Params.PrivateKey, 32);
                // Each byte comes from a separate SBRndGenerate(255) call.
                for (i = 0; i <= 31; ++i)
		        	FC25519Params.PrivateKey[i] = (byte)SBRndGenerate(255);
		        try
		        {
		          // The base point is the little-endian u-coordinate 9 in 32 bytes: byte 0 is 9
		          // and the rest are zero.
		          SetLength(ref BasePoint, 32);
		          BasePoint[0] = 9;
		          for (i = 1; i <= 31; ++i)
		              BasePoint[i] = 0;
		          // PublicKey is sized to 32 bytes before the call, because the call writes its
		          // result into it.
		          SetLength(ref FC25519Params.PublicKey, 32);
		          CryptoScalarMult25519(FC25519Params.PrivateKey, BasePoint, FC25519Params.PublicKey);
		        }
		        finally
		        {
		          // Only the temporary base point is released. The private and public keys stay in
		          // FC25519Params for the later Power call.
		          ReleaseArray(ref BasePoint);
		        }
    		}

    		/// <summary>
    		/// Computes the 32-byte shared secret K by multiplying the stored private key with the
    		/// peer's public value QC. SSH2KexC25519Generate must have run first so that PrivateKey
    		/// is set. QC's length is not checked here.
    		/// </summary>
    		protected internal void SSH2KexC25519Power(byte[] QC)
    		{
                   if ((SBDumper.__Global.Dumper != null)&&(SBDumper.__Global.Dumper.Level != 0))
                   {
                       DoDebug("Executing SSH2KexC25519Power", 2);
                       SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "SSH",
                          "SBSSHServer", "TElSSHServer", "SSH2KexC25519Power", "");
                   }
                SetLength(ref FC25519Params.K, 32);
                CryptoScalarMult25519(FC25519Params.PrivateKey, QC, FC25519Params.K);
    		}

    		/// <summary>
    		/// Same steps as SSH2KexC25519Generate, using 56-byte values for Curve448 and storing
    		/// them into FC448Params.
    		/// </summary>
    		protected internal void SSH2KexC448Generate()
    		{
		        int i;
		        byte[] BasePoint = null;
                   if ((SBDumper.__Global.Dumper != null)&&(SBDumper.__Global.Dumper.Level != 0))
                   {
                       DoDebug("Executing SSH2KexC448Generate", 2);
                       SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "SSH",
                          "SBSSHServer", "TElSSHServer", "SSH2KexC448Generate", "");
                   }

                // The private key is 56 random bytes, each from its own SBRndGenerate(255) call.
                SetLength(ref FC448Params.PrivateKey, 56);
                for (i = 0; i <= 55; ++i)
		        	FC448Params.PrivateKey[i] = (byte)SBRndGenerate(255);
		        try
		        {
		          // The Curve448 base point is the little-endian u-coordinate 5 in 56 bytes.
		          SetLength(ref BasePoint, 56);
		          BasePoint[0] = 5;
		          for (i = 1; i <= 55; ++i)
		              BasePoint[i] = 0;
		          SetLength(ref FC448Params.PublicKey, 56);
		          CryptoScalarMult448(FC448Params.PrivateKey, BasePoint, FC448Params.PublicKey);
		        }
		        finally
		        {
		          ReleaseArray(ref BasePoint);
		        }
    		}

    		/// <summary>
    		/// Computes the 56-byte shared secret from the stored Curve448 private key and the
    		/// peer's value QC. SSH2KexC448Generate must have run first.
    		/// </summary>
    		protected internal void SSH2KexC448Power(byte[] QC)
    		{
                   if ((SBDumper.__Global.Dumper != null)&&(SBDumper.__Global.Dumper.Level != 0))
                   {
                       DoDebug("Executing SSH2KexC448Power", 2);
                       SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "SSH",
                          "SBSSHServer", "TElSSHServer", "SSH2KexC448Power", "");
                   }

                SetLength(ref FC448Params.K, 56);
                CryptoScalarMult448(FC448Params.PrivateKey, QC, FC448Params.K);
    		}	
    		/// <summary>
    		/// Runs the tail of SSH2KexDHGroupGenerate without choosing a group. It uses whatever P
    		/// and G FDHParams already holds, derives Q, draws X and computes E = G^X mod P. P and
    		/// G must be set before this is called, since nothing here assigns them.
    		/// </summary>
    		protected internal void SSH2KexGexDHGroupGenerate()
    		{
                   if ((SBDumper.__Global.Dumper != null)&&(SBDumper.__Global.Dumper.Level != 0))
                   {
                       DoDebug("Executing SSH2KexGexDHGroupGenerate", 2);
                   }
                   if ((SBDumper.__Global.Dumper != null)&&(SBDumper.__Global.Dumper.Level != 0))
                   {
                       SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "SSH",
                          "SBSSHServer", "TElSSHServer", "SSH2KexGexDHGroupGenerate", "");
                   }
                // Same derivation of Q from P as in the fixed-group path, followed by the same X
                // and E steps.
                TLInt Temp = default(TLInt);
                LCreate(out Temp);
                LSub(FDHParams.P, Temp, ref FDHParams.Q);
                LShr(ref FDHParams.Q);
                LDestroy(ref Temp);
                GenerateDHX();
                LMModPower(FDHParams.G, FDHParams.X, FDHParams.P, ref FDHParams.E, null, null, false);
    		}
	}
}
