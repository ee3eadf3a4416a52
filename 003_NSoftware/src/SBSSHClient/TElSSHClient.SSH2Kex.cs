/*
 * Generates the client's ephemeral key-exchange material for SSH2 and builds some negotiation
 * payloads. For classic Diffie-Hellman, SSH2KexDHGroupGenerate picks a fixed prime P from the
 * negotiated FSSH2Params.KexAlgorithm code, sets G to 2, derives Q, draws the private X through
 * GenerateDHX and computes E = G^X mod P into FDHParams. The ECDH, Curve25519 and Curve448
 * generators fill FECDHParams, FC25519Params and FC448Params with a private scalar and the public
 * value. The matching Power methods later combine the stored private key with the server's value
 * into K, so a Generate call must come first. The remaining methods map algorithm names to table
 * indexes, and encode pty modes and the comma-joined kex name list as byte buffers.
 */
namespace SBSSHClient
{
public partial class TElSSHClient : SBSSHCommon.TElSSHClass
{
	/// <summary>
	/// Fills FDHParams for the chosen DH group. P is set first because Q, X's size and E all depend
	/// on it. Trace logging prints G, P, E and Q but masks X and K.
	/// </summary>
	protected internal void SSH2KexDHGroupGenerate()
	{
	    // Each branch loads a fixed hex prime into P for one KexAlgorithm code. Codes 2 and 24
	    // share one prime. Any code not listed here leaves P as it already was.
	    if (FSSH2Params.KexAlgorithm == 1)
	    {
	        SBMath.__Global.LInit(ref FDHParams.P, "FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE65381FFFFFFFFFFFFFFFF");
	    }
	    else
	    {
	        if (FSSH2Params.KexAlgorithm == 2 || FSSH2Params.KexAlgorithm == 24)
	        {
	            SBMath.__Global.LInit(ref FDHParams.P, "FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AACAA68FFFFFFFFFFFFFFFF");
	        }
	        else
	        {
	            if (FSSH2Params.KexAlgorithm == 25)
	            {
	                SBMath.__Global.LInit(ref FDHParams.P, "FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AAAC42DAD33170D04507A33A85521ABDF1CBA64ECFB850458DBEF0A8AEA71575D060C7DB3970F85A6E1E4C7ABF5AE8CDB0933D71E8C94E04A25619DCEE3D2261AD2EE6BF12FFA06D98A0864D87602733EC86A64521F2B18177B200CBBE117577A615D6C770988C0BAD946E208E24FA074E5AB3143DB5BFCE0FD108E4B82D120A93AD2CAFFFFFFFFFFFFFFFF");
	            }
	            else if (FSSH2Params.KexAlgorithm == 26)
	            {
	                SBMath.__Global.LInit(ref FDHParams.P, "FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AAAC42DAD33170D04507A33A85521ABDF1CBA64ECFB850458DBEF0A8AEA71575D060C7DB3970F85A6E1E4C7ABF5AE8CDB0933D71E8C94E04A25619DCEE3D2261AD2EE6BF12FFA06D98A0864D87602733EC86A64521F2B18177B200CBBE117577A615D6C770988C0BAD946E208E24FA074E5AB3143DB5BFCE0FD108E4B82D120A92108011A723C12A787E6D788719A10BDBA5B2699C327186AF4E23C1A946834B6150BDA2583E9CA2AD44CE8DBBBC2DB04DE8EF92E8EFC141FBECAA6287C59474E6BC05D99B2964FA090C3A2233BA186515BE7ED1F612970CEE2D7AFB81BDD762170481CD0069127D5B05AA993B4EA988D8FDDC186FFB7DC90A6C08F4DF435C934063199FFFFFFFFFFFFFFFF");
	            }
	            else if (FSSH2Params.KexAlgorithm == 27)
	            {
	                SBMath.__Global.LInit(ref FDHParams.P, "FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AAAC42DAD33170D04507A33A85521ABDF1CBA64ECFB850458DBEF0A8AEA71575D060C7DB3970F85A6E1E4C7ABF5AE8CDB0933D71E8C94E04A25619DCEE3D2261AD2EE6BF12FFA06D98A0864D87602733EC86A64521F2B18177B200CBBE117577A615D6C770988C0BAD946E208E24FA074E5AB3143DB5BFCE0FD108E4B82D120A92108011A723C12A787E6D788719A10BDBA5B2699C327186AF4E23C1A946834B6150BDA2583E9CA2AD44CE8DBBBC2DB04DE8EF92E8EFC141FBECAA6287C59474E6BC05D99B2964FA090C3A2233BA186515BE7ED1F612970CEE2D7AFB81BDD762170481CD0069127D5B05AA993B4EA988D8FDDC186FFB7DC90A6C08F4DF435C93402849236C3FAB4D27C7026C1D4DCB2602646DEC9751E763DBA37BDF8FF9406AD9E530EE5DB382F413001AEB06A53ED9027D831179727B0865A8918DA3EDBEBCF9B14ED44CE6CBACED4BB1BDB7F1447E6CC254B332051512BD7AF426FB8F401378CD2BF5983CA01C64B92ECF032EA15D1721D03F482D7CE6E74FEF6D55E702F46980C82B5A84031900B1C9E59E7C97FBEC7E8F323A97A7E36CC88BE0F1D45B7FF585AC54BD407B22B4154AACC8F6D7EBF48E1D814CC5ED20F8037E0A79715EEF29BE32806A1D58BB7C5DA76F550AA3D8A1FBFF0EB19CCB1A313D55CDA56C9EC2EF29632387FE8D76E3C0468043E8F663F4860EE12BF2D5B0B7474D6E694F91E6DCC4024FFFFFFFFFFFFFFFF");
	            }
	            else if (FSSH2Params.KexAlgorithm == 28)
	            {
	                SBMath.__Global.LInit(ref FDHParams.P, "FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AAAC42DAD33170D04507A33A85521ABDF1CBA64ECFB850458DBEF0A8AEA71575D060C7DB3970F85A6E1E4C7ABF5AE8CDB0933D71E8C94E04A25619DCEE3D2261AD2EE6BF12FFA06D98A0864D87602733EC86A64521F2B18177B200CBBE117577A615D6C770988C0BAD946E208E24FA074E5AB3143DB5BFCE0FD108E4B82D120A92108011A723C12A787E6D788719A10BDBA5B2699C327186AF4E23C1A946834B6150BDA2583E9CA2AD44CE8DBBBC2DB04DE8EF92E8EFC141FBECAA6287C59474E6BC05D99B2964FA090C3A2233BA186515BE7ED1F612970CEE2D7AFB81BDD762170481CD0069127D5B05AA993B4EA988D8FDDC186FFB7DC90A6C08F4DF435C93402849236C3FAB4D27C7026C1D4DCB2602646DEC9751E763DBA37BDF8FF9406AD9E530EE5DB382F413001AEB06A53ED9027D831179727B0865A8918DA3EDBEBCF9B14ED44CE6CBACED4BB1BDB7F1447E6CC254B332051512BD7AF426FB8F401378CD2BF5983CA01C64B92ECF032EA15D1721D03F482D7CE6E74FEF6D55E702F46980C82B5A84031900B1C9E59E7C97FBEC7E8F323A97A7E36CC88BE0F1D45B7FF585AC54BD407B22B4154AACC8F6D7EBF48E1D814CC5ED20F8037E0A79715EEF29BE32806A1D58BB7C5DA76F550AA3D8A1FBFF0EB19CCB1A313D55CDA56C9EC2EF29632387FE8D76E3C0468043E8F663F4860EE12BF2D5B0B7474D6E694F91E6DBE115974A3926F12FEE5E438777CB6A932DF8CD8BEC4D073B931BA3BC832B68D9DD300741FA7BF8AFC47ED2576F6936BA424663AAB639C5AE4F5683423B4742BF1C978238F16CBE39D652DE3FDB8BEFC848AD922222E04A4037C0713EB57A81A23F0C73473FC646CEA306B4BCBC8862F8385DDFA9D4B7FA2C087E879683303ED5BDD3A062B3CF5B3A278A66D2A13F83F44F82DDF310EE074AB6A364597E899A0255DC164F31CC50846851DF9AB48195DED7EA1B1D510BD7EE74D73FAF36BC31ECFA268359046F4EB879F924009438B481C6CD7889A002ED5EE382BC9190DA6FC026E479558E4475677E9AA9E3050E2765694DFC81F56E880B96E7160C980DD98EDD3DFFFFFFFFFFFFFFFFF");
	            }
	        }
	    }

        // The generator is always 2, whichever prime was chosen.
        SBMath.__Global.LInit(ref FDHParams.G, "02");
        // t is a scratch big integer that exists only to compute Q and is destroyed straight
        // after.
        SBMath.TLInt t;
        SBMath.__Global.LCreate(out t);
        // Q is computed as P minus t, then shifted right by one bit, which halves it.
        SBMath.__Global.LSub(FDHParams.P, t, ref FDHParams.Q);
        SBMath.__Global.LShr(ref FDHParams.Q);
        SBMath.__Global.LDestroy(ref t);

        // X is drawn only after P is loaded, because GenerateDHX sizes X from P.Length.
        GenerateDHX();
	    // E = G^X mod P is the public value the client sends. The two null arguments and false are
	    // passed through to LMModPower unchanged.
	    SBMath.__Global.LMModPower(FDHParams.G, FDHParams.X, FDHParams.P, ref FDHParams.E, null, null, false);


		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level > SBDumper.TSBDumperDetailLevel.ddlNone)
		{
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2KexDHGroupGenerate", "Done");
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2KexDHGroupGenerate", "DHG=" + SBMath.__Global.LToStr(FDHParams.G));
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2KexDHGroupGenerate", "DHX=(hidden)");
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2KexDHGroupGenerate", "DHP=" + SBMath.__Global.LToStr(FDHParams.P));
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2KexDHGroupGenerate", "DHE=" + SBMath.__Global.LToStr(FDHParams.E));
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2KexDHGroupGenerate", "DHQ=" + SBMath.__Global.LToStr(FDHParams.Q));
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2KexDHGroupGenerate", "DHK=(hidden)");
		}
	}

	/// <summary>
	/// Builds an ephemeral EC key pair for the negotiated curve. It stores the private scalar in
	/// FECDHParams.D, fixed-width X and Y coordinates in QX and QY, and the encoded point in Q.
	/// Failures are logged and swallowed, so callers get no exception and FECDHParams may be only
	/// partly updated.
	/// </summary>
	protected internal void SSH2KexECDHGroupGenerate()
	{
		int _i;
		SBPublicKeyCrypto.TElECKeyMaterial EC = null;
		int S;

		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level > SBDumper.TSBDumperDetailLevel.ddlNone)
		{
			// The trace line is written before any work runs, so it shows up even when generation
			// later fails.
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2KexECDHGroupGenerate", SBSSHConstants.__Global.SDumperDone);
		}

		// Searches the first 14 entries of the kex-to-curve table for the current KexAlgorithm
		// code and keeps the first matching index. If no entry matches, CurveID keeps its previous
		// value.
		for (_i = 0; _i <= 13; _i++)
		{
            if (SBSSHConstants.__Global.SSH2EllipticCurvesKexTable[_i] == FSSH2Params.KexAlgorithm)
            {
                FECDHParams.CurveID = _i;
                break;
            }
        }


        EC = new SBPublicKeyCrypto.TElECKeyMaterial();
		try
		{
			// The curve index is mapped through a second table to the curve identifier that
			// TElECKeyMaterial expects.
			EC.Curve = SBSSHConstants.__Global.SSH2EllipticCurvesConversionTable[FECDHParams.CurveID];
			// S is the byte width of one coordinate, taken from the bit length of the field value
			// P. For field type 24577 the width is rounded up. Otherwise one bit is dropped before
			// dividing. Example: a 9-bit P gives (9+7)/8 = 2 in the first branch and (9+6)/8 = 1
			// in the other.
			if (EC.FieldType == 24577)
			{
				S = (SBUtils.__Global.BufferBitCount(EC.P, 0, NilSafeLength(EC.P)) + 7) / 8;
			}
			else
			{
				S = (SBUtils.__Global.BufferBitCount(EC.P, 0, NilSafeLength(EC.P)) + 7 - 1) / 8;
			}

			EC.Generate();

			// The private scalar is copied as-is, with no padding, so D's length follows EC.D.
			SBUtils.__Global.SetLength(ref FECDHParams.D, NilSafeLength(EC.D));
			SBUtils.__Global.SBMove(EC.D, 0, FECDHParams.D, 0, NilSafeLength(EC.D));

			// Each coordinate is right-aligned in an S-byte buffer. The value is moved to offset S
			// minus its length, and the loop below zeroes the leading bytes. Example: S = 32 with
			// a 31-byte QX puts QX at offset 1 and sets byte 0 to 0.
			SBUtils.__Global.SetLength(ref FECDHParams.QX, S);
			SBUtils.__Global.SBMove(EC.QX, 0, FECDHParams.QX, S - NilSafeLength(EC.QX), NilSafeLength(EC.QX));
			for (_i = 0; _i <= S - NilSafeLength(EC.QX) - 1; _i++)
			{
				FECDHParams.QX[_i] = 0;
			}
			SBUtils.__Global.SetLength(ref FECDHParams.QY, S);
			SBUtils.__Global.SBMove(EC.QY, 0, FECDHParams.QY, S - NilSafeLength(EC.QY), NilSafeLength(EC.QY));
			for (_i = 0; _i <= S - NilSafeLength(EC.QY) - 1; _i++)
			{
				FECDHParams.QY[_i] = 0;
			}

			// Q is a leading byte 4 followed by X and Y, the uncompressed point layout. Its length
			// is 1 + 2*S.
			FECDHParams.Q = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { SBUtils.__Global.GetByteArrayFromByte(4), FECDHParams.QX, FECDHParams.QY });
		}
		catch (System.Exception E)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level > SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSHClient", "SBSSHClient", "TElSSHClient", "SSH2KexECDHGroupGenerate", E);
			}
			// Returning from inside catch still runs the finally block, so EC is freed on both the
			// success and the failure path.
			return;
		}
		finally
		{
            object tempRefParam0 = EC;
            SBUtils.__Global.FreeAndNil(ref tempRefParam0);
            EC = (SBPublicKeyCrypto.TElECKeyMaterial)tempRefParam0;
        }
    }

	/// <summary>
	/// Creates a Curve25519 key pair. The private key is 32 random bytes, and the public key is
	/// that scalar multiplied by the base value 9.
	/// </summary>
	protected internal void SSH2KexC25519Generate()
	{
		int i;

		byte[] B = null;

		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level > SBDumper.TSBDumperDetailLevel.ddlNone)
		{
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2KexC25519Generate", SBSSHConstants.__Global.SDumperDone);
		}

		// The private key is filled one byte at a time from SBRndGenerate(255).
		SBUtils.__Global.SetLength(ref FC25519Params.PrivateKey, 32);
		for (i = 0; i <= 32 - 1; i++)
		{
			FC25519Params.PrivateKey[i] = (byte)(SBRandom.__Global.SBRndGenerate(255));
		}

		// These three masks clear the low three bits of the first byte, clear the top bit of the
		// last byte and set its second-highest bit. Example: byte 0 of 0xFF becomes 0xF8, and byte
		// 31 of 0x00 becomes 0x40.
		FC25519Params.PrivateKey[0] &= 248;
		FC25519Params.PrivateKey[31] &= 127;
		FC25519Params.PrivateKey[31] |= 64;

		try
		{
			// B is the 32-byte little-endian base coordinate: 9 in byte 0 followed by 31 zero
			// bytes.
			SBUtils.__Global.SetLength(ref B, 32);
			B[0] = 9;

			for (i = 1; i <= 32 - 1; i++)
			{
				B[i] = 0;
			}

			// PublicKey must be sized to 32 bytes before the call, because CryptoScalarMult25519
			// writes into the supplied array.
			SBUtils.__Global.SetLength(ref FC25519Params.PublicKey, 32);
			SBEdMath.__Global.CryptoScalarMult25519(FC25519Params.PrivateKey, B, FC25519Params.PublicKey);
		}
		finally
		{
			// The scratch base buffer is released even if the scalar multiplication throws.
			SBUtils.__Global.ReleaseArray(ref B);
		}
	}

	/// <summary>
	/// Creates a Curve448 key pair the same way. It uses 56 random bytes and the base value 5 in a
	/// 56-byte buffer. The random bytes are passed to the multiplication without any bit masking in
	/// this method.
	/// </summary>
	protected internal void SSH2KexC448Generate()
	{
		int i;

		byte[] B = null;

		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level > SBDumper.TSBDumperDetailLevel.ddlNone)
		{
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2KexC448Generate", SBSSHConstants.__Global.SDumperDone);
		}

		SBUtils.__Global.SetLength(ref FC448Params.PrivateKey, 56);
		for (i = 0; i <= 56 - 1; i++)
		{
			FC448Params.PrivateKey[i] = (byte)(SBRandom.__Global.SBRndGenerate(255));
		}

		try
		{
			SBUtils.__Global.SetLength(ref B, 56);
			B[0] = 5;

			for (i = 1; i <= 56 - 1; i++)
			{
                B[i] = 0;
            }

			// PublicKey is sized to 56 bytes first, because CryptoScalarMult448 writes into it.
			SBUtils.__Global.SetLength(ref FC448Params.PublicKey, 56);
			SBEdMath.__Global.CryptoScalarMult448(FC448Params.PrivateKey, B, FC448Params.PublicKey);
		}
		finally
		{
			SBUtils.__Global.ReleaseArray(ref B);
		}
	}

	/// <summary>
	/// Linear search over indexes 0..28 of SSH2KexStrings for an exact CompareStr match. It returns
	/// the first matching index or -1, and the table must hold at least 29 entries. The four
	/// lookups below follow the same pattern with bounds 36, 40, 20 and 2.
	/// </summary>
	protected internal int SSH2GetKexByName(string KexStr)
	{
		int i;
		int Result;
		Result = -1;
		for (i = 0; i <= 28; i++)
		{
            if (SBUtils.__Global.CompareStr(SBSSHConstants.__Global.SSH2KexStrings[i], KexStr) == 0)
            {
                Result = i;
                break;
            }
        }

        return Result;
	}

	/// <summary>
	/// Returns the cipher table index for EncStr, or -1 when nothing in entries 0..36 matches.
	/// </summary>
	protected internal int SSH2GetEncryptionAlgorithmByName(string EncStr)
	{
		int i;
		int Result;
		Result = -1;
		for (i = 0; i <= 36; i++)
		{
            if (SBUtils.__Global.CompareStr(SBSSHConstants.__Global.SSH2CipherStrings[i], EncStr) == 0)
            {
                Result = i;
                break;
            }
        }

        return Result;
	}

	/// <summary>
	/// Returns the public-key algorithm index for PubStr, or -1 when nothing in entries 0..40
	/// matches.
	/// </summary>
	protected internal int SSH2GetPublicKeyAlgorithmByName(string PubStr)
	{
		int i;
		int Result;
		Result = -1;
		for (i = 0; i <= 40; i++)
		{
            if (SBUtils.__Global.CompareStr(SBSSHConstants.__Global.SSH2PublicStrings[i], PubStr) == 0)
            {
                Result = i;
                break;
            }
        }

        return Result;
	}

	/// <summary>
	/// Returns the MAC table index for MacStr, or -1 when nothing in entries 0..20 matches.
	/// </summary>
	protected internal int SSH2GetMacAlgorithmByName(string MacStr)
	{
		int i;
		int Result;
		Result = -1;
		for (i = 0; i <= 20; i++)
		{
            if (SBUtils.__Global.CompareStr(SBSSHConstants.__Global.SSH2MacStrings[i], MacStr) == 0)
            {
                Result = i;
                break;
            }
        }

        return Result;
	}

	/// <summary>
	/// Only three compression names (indexes 0..2) are searched. Any other name gives -1.
	/// </summary>
	protected internal int SSH2GetCompressionAlgorithmByName(string CompStr)
	{
		int i;
		int Result;
		Result = -1;
		for (i = 0; i <= 2; i++)
		{
            if (SBUtils.__Global.CompareStr(SBSSHConstants.__Global.SSH2CompStrings[i], CompStr) == 0)
            {
                Result = i;
                break;
            }
        }

        return Result;
	}

	/// <summary>
	/// Encodes terminal modes as a sequence of records. Each record is an opcode byte followed by a
	/// 32-bit value from GetBytes32. The sequence always ends with opcodes 128 and 129, each
	/// carrying 38400, and then a single 0 byte.
	/// </summary>
	protected internal byte[] SSH2EncodePtyModes(SBSSHTerm.TElTerminalInfo TerminalInfo)
	{
		int i;
		short W;
		// buffers
		byte[] SP;

		byte[] B1 = null, B2 = null;

		byte[] Res;
		// SP accumulates the output. Each concatenation makes a new array and the previous one is
		// released.
		SP = SBUtils.__Global.EmptyArray();

		if (TerminalInfo == null)
		{
			// With no terminal info, 47 fixed opcode/value pairs are taken from the two parallel
			// PtyCodes tables at the same index.
			for (i = 0; i <= 46; i++)
			{
				var tempVar = SBUtils.__Global.SBConcatArrays(SP, SBUtils.__Global.GetByteArrayFromByte(SBSSHConstants.__Global.PtyCodesFirsts[i]));
				SBUtils.__Global.ReleaseArray(ref SP);
				var tempVar2 = SBUtils.__Global.GetBytes32((uint)(SBSSHConstants.__Global.PtyCodesSeconds[i]));
				B1 = tempVar;
				B2 = tempVar2;
				SP = SBUtils.__Global.SBConcatArrays(B1, B2);
				SBUtils.__Global.ReleaseArray(ref B1);
				SBUtils.__Global.ReleaseArray(ref B2);
			}
		}
		else
		{
			// With terminal info, every opcode 1..159 is queried through the indexer.
			// short.MinValue means the mode is unset, and that opcode is skipped.
			for (i = 1; i <= 159; i++)
			{
				try
				{
                    W = TerminalInfo[(short)i];
                    if (W != short.MinValue)
                    {
                        var tempVar3 = SBUtils.__Global.SBConcatArrays(SP, SBUtils.__Global.GetByteArrayFromByte((byte)(i)));
                        SBUtils.__Global.ReleaseArray(ref SP);
                        // Casting the short to uint sign-extends negative values. For example -1
                        // is written as 0xFFFFFFFF.
                        var tempVar4 = SBUtils.__Global.GetBytes32((uint)W);
                        B1 = tempVar3;
                        B2 = tempVar4;
                        SP = SBUtils.__Global.SBConcatArrays(B1, B2);
                        SBUtils.__Global.ReleaseArray(ref B1);
                        SBUtils.__Global.ReleaseArray(ref B2);
                    }
                }
				catch (System.Exception e)
				{
                    // A failing opcode is rethrown only when DefaultExceptionHandler returns true.
                    // Otherwise that opcode is skipped and the loop carries on.
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(e, InternalObjectID))
                        throw;
                }
			}
		}
		// These two records are appended after everything else, in both branches.
		var tempVar6 = SBUtils.__Global.GetByteArrayFromByte((byte)(128));
		var tempVar7 = SBUtils.__Global.GetBytes32(38400);
		B1 = SBUtils.__Global.SBConcatArrays(SP, tempVar6);
		SBUtils.__Global.ReleaseArray(ref SP);
		B2 = SBUtils.__Global.SBConcatArrays(B1, tempVar7);
		SBUtils.__Global.ReleaseArray(ref B1);
		SP = B2;

		var tempVar8 = SBUtils.__Global.GetByteArrayFromByte((byte)(129));
		var tempVar9 = SBUtils.__Global.GetBytes32(38400);
		B1 = SBUtils.__Global.SBConcatArrays(SP, tempVar8);
		SBUtils.__Global.ReleaseArray(ref SP);
		B2 = SBUtils.__Global.SBConcatArrays(B1, tempVar9);
		SBUtils.__Global.ReleaseArray(ref B1);
		SP = B2;
		// The closing 0 byte ends the mode list.
		var tempVar10 = SBUtils.__Global.SBConcatArrays(SP, (byte)(0));
		SBUtils.__Global.ReleaseArray(ref SP);
		Res = tempVar10;

        return Res;
    }

	/// <summary>
	/// Modular exponentiation through a scaled modulus. G = C*4369, Y = A^B mod G, then D = Y*4369
	/// is reduced mod G into Y. Finally LDivSh divides Y by 4369 with its output in D, and D is
	/// trimmed. G and Y are temporaries destroyed before returning.
	/// </summary>
	protected internal void SSH2KexDHPower(SBMath.TLInt A, SBMath.TLInt B, SBMath.TLInt C, ref SBMath.TLInt D)
	{
        SBMath.TLInt G;
        SBMath.TLInt Y;
        SBMath.__Global.LCreate(out G);
        SBMath.__Global.LCreate(out Y);

		SBMath.__Global.LMultSh(C, 4369, ref G);
		SBMath.__Global.LMModPower(A, B, G, ref Y, null, null, false);
		SBMath.__Global.LMultSh(Y, 4369, ref D);
		SBMath.__Global.LMod(D, G, ref Y);
		SBMath.__Global.LDivSh(Y, 4369, D, G);
        SBMath.__Global.LTrim(ref D);

        SBMath.__Global.LDestroy(ref G);
        SBMath.__Global.LDestroy(ref Y);
    }

	/// <summary>
	/// Derives the Curve25519 shared secret K from the stored private key and the server's public
	/// value QS. SSH2KexC25519Generate must have run first so that PrivateKey is set.
	/// </summary>
	protected internal void SSH2KexC25519Power(byte[] QS)
	{
		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level > SBDumper.TSBDumperDetailLevel.ddlNone)
		{
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2KexC25519Power", SBSSHConstants.__Global.SDumperDone);
		}

		// K is sized to 32 bytes before the call, because the multiplication writes into it.
		SBUtils.__Global.SetLength(ref FC25519Params.K, 32);
		SBEdMath.__Global.CryptoScalarMult25519(FC25519Params.PrivateKey, QS, FC25519Params.K);

	}

	/// <summary>
	/// Derives the 56-byte Curve448 shared secret into FC448Params.K from the stored private key
	/// and QS. It depends on SSH2KexC448Generate having set PrivateKey.
	/// </summary>
	protected internal void SSH2KexC448Power(byte[] QS)
	{
		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level > SBDumper.TSBDumperDetailLevel.ddlNone)
		{
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2KexC448Power", SBSSHConstants.__Global.SDumperDone);
		}

		SBUtils.__Global.SetLength(ref FC448Params.K, 56);

		SBEdMath.__Global.CryptoScalarMult448(FC448Params.PrivateKey, QS, FC448Params.K);
	}

	/// <summary>
	/// Fills FDHParams.X with random data sized from FDHParams.P.Length, so P must already be
	/// loaded. The log line records only that X was generated, never its value.
	/// </summary>
	protected internal void GenerateDHX()
	{
		SBRandom.__Global.SBRndGenerateLInt(FDHParams.X, FDHParams.P.Length);

		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level > SBDumper.TSBDumperDetailLevel.ddlNone)
		{
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "GenerateDHX", "DHX value generated");
		}
	}

	/// <summary>
	/// Builds the kex name list in FSortedKexAlgorithms order. Each entry is an index into
	/// SSH2KexStrings. Names are joined with commas and the result is passed to WriteString.
	/// Example: indexes [3, 0] give name3,name0 with no trailing comma. An empty or null list
	/// passes an empty buffer.
	/// </summary>
	protected internal byte[] WriteKexAlgorithms()
	{
		int i;
		byte[] B1, B2;
		byte[] Res;
		Res = SBUtils.__Global.EmptyArray();
		for (i = 0; i <= NilSafeLength(FSortedKexAlgorithms) - 1; i++)
		{
			var tempVar = SBUtils.__Global.SBConcatArrays(Res, SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2KexStrings[FSortedKexAlgorithms[i]]));
			SBUtils.__Global.ReleaseArray(ref Res);
			B1 = tempVar;
			Res = B1;
			// A comma is added after every name except the last one.
			if (i < NilSafeLength(FSortedKexAlgorithms) - 1)
			{
				var tempVar2 = SBUtils.__Global.SBConcatArrays(Res, (byte)(','));
				SBUtils.__Global.ReleaseArray(ref Res);
				B2 = tempVar2;
				Res = B2;
			}
		}
		// The flat list is handed to SBSSHUtils.WriteString with false, and the intermediate
		// buffer is released.
		var tempVar3 = SBSSHUtils.__Global.WriteString(Res, false);
		SBUtils.__Global.ReleaseArray(ref Res);
		Res = tempVar3;

		return Res;
	}

	/// <summary>
	/// Returns 0 for a null array so that loops and lengths can handle a missing buffer without a
	/// separate null check.
	/// </summary>
	private static int NilSafeLength(System.Array A)
	{
		return A != null ? A.Length : 0;
	}
}

}
