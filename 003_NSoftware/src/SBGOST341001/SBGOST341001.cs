using System;
using SBArray;
using SBBagArrays;
using SBBitArrays;
using SBUtils;
using SBConstants;
using SBPunycode;
using SBIDNA;
using SBHTMLUtils;
using SBAbbreviations;
using SBASN1;
using SBCustomCertStorage;
using SBLDAPUtils;
using SBASN1Tree;
using SBASN1TreeBasic;
using SBASN1TreeWrappers;
using SBRDN;
using SBX509;
using SBX509Enums;
using SBCertificateValidator;
using SBWinCertStorage;
using SBCryptoProv;
using SBCryptoProvBase;
using SBCryptoProvWin;
using SBCryptoProvOpenSSL;
using SBMD5;
using SBSHA1;
using SBSHA256;
using SBSHA512;
using SBRIPEMD160;
using SBCMSObjects;
using SBCMSEnums;
using SBHMAC;
using SBSPKI;
using SBWhirlpool;
using SBPriorityQueues;
using SBMath;
using SBRandomGenerator;
using SBDES;
using SBRC2;
using SBRC5;
using SBRC4;
using SBIDEA;
using SBAES;
using SBBlowfish;
using SBChaCha20;
using SBCipherUtils;
using SBPKCS5;
using SBPKCS8;
using SBPKCS12;
using SBCCP;
using SBECMath;
using SBECPK;
using SBECCommon;
using SBRSA;
using SBSPKIECPK;
using SBPublicKeyCertificate;
using SBEdDSAUtils;
using SBCMS;
using SBAttributes;
using SBHashes;
using SBSPQC;
using SBMLDSA;
using SBMLKEM;
using SBMLKEMSPKI;
using SBCMSKEMRecipientInfo;
using SBSignificantBit;
using SBSPKIPQC;
using SBDSA;
using SBECDSA;
using SBTripleDES;


namespace SBGOST341001
{
    public class __Global
    {

        #region Global vars

		internal const string SInvalidECParameter = @"Invalid EC parameter";
		#endregion

		#region Methods


		///# <summary>
		///# Generates a new EC private key and public key.
		///# 
		///# <para>
		///# Generates a new ECC private key and a corresponding public key. 
		///# </para>
		///# </summary>
		///# <param name="A">Elliptic curve coefficient A  </param>
		///# <param name="B">Elliptic curve coefficient B  </param>
		///# <param name="X">Generator X coordinate        </param>
		///# <param name="Y">Generator Y coordinate        </param>
		///# <param name="N">Elliptic curve order          </param>
		///# <param name="P">Prime modulus                 </param>
		///# <param name="Fld"> Field type. </param>
		///# <param name="D">Private key    </param>
		///# <param name="DSize">Private key size, in bytes</param>
		///# <param name="Qx">Public key X coordinate       </param>
		///# <param name="QxSize">Public key X, in bytes    </param>
		///# <param name="Qy">Public key Y coordinate       </param>
		///# <param name="QySize">Public key Y, in bytes    </param>
		///# <returns> False if buffer is too small </returns>
		public static bool Generate( byte[] A, byte[] B, byte[] X, byte[] Y, byte[] N, byte[] P, int Fld, ref byte[] D, ref int DSize, ref byte[] Qx, ref int QxSize, ref byte[] Qy, ref int QySize)
		{
			bool result = false;
			SBMath.TLInt curveA;
			SBMath.TLInt curveB;
			SBMath.TLInt random;
			SBMath.TLInt privateKey;
			SBMath.TLInt modulus;
			SBMath.TLInt order;
			SBMath.TLInt baseX;
			SBMath.TLInt baseY;
			SBMath.TLInt publicX;
			SBMath.TLInt publicY;

			int newDSize;
			int newQSize;

			// Get new buffer boundaries
			newDSize = (SBUtils.__Global.BufferBitCount(N, 0, (N == null) ? 0 : N.Length) + 7) >> 3;
			newQSize = (SBUtils.__Global.BufferBitCount(P, 0, (P == null) ? 0 : P.Length) + 7) >> 3;

			// Check buffer boundaries
			if ((DSize < newDSize) || (QxSize < newQSize) || (QySize < newQSize))
			{
				DSize = newDSize;
				QxSize = newQSize;
				QySize = newQSize;
				return result;
			}

			SBMath.__Global.LCreate( out curveA);
			SBMath.__Global.LCreate( out curveB);
			SBMath.__Global.LCreate( out modulus);
			SBMath.__Global.LCreate( out baseX);
			SBMath.__Global.LCreate( out baseY);
			SBMath.__Global.LCreate( out order);
			SBMath.__Global.LCreate( out publicX);
			SBMath.__Global.LCreate( out publicY);
			SBMath.__Global.LCreate( out random);
			SBMath.__Global.LCreate( out privateKey);

			try
			{
				// Convert arguments to a more suitable format;
				SBUtils.__Global.PointerToLInt( ref modulus, P, (P == null) ? 0 : P.Length);
				SBUtils.__Global.PointerToLInt( ref order, N, (N == null) ? 0 : N.Length);

				SBECCommon.__Global.BufferToFieldElement( X, ref baseX, modulus);
				SBECCommon.__Global.BufferToFieldElement( Y, ref baseY, modulus);
				SBECCommon.__Global.BufferToFieldElement( A, ref curveA, modulus);
				SBECCommon.__Global.BufferToFieldElement( B, ref curveB, modulus);

				// Generate a new private key
				do
				{
					// The length passed is the order's own length as stored in the big integer,
					// not a byte count. The draw is then reduced modulo n.
					SBMath.__Global.LGenerate( ref random, order.Length);
					SBMath.__Global.LModEx( random, order, ref privateKey);
				} while(SBMath.__Global.LNull( privateKey));

				// Compute the corresponding public key
				SBECMath.__Global.ECPFpExpJA( baseX, baseY, modulus, curveA, privateKey, ref publicX, ref publicY, Fld);

				// Convert results and return success
				SBUtils.__Global.LIntToPointerTrunc( privateKey, ref D, ref DSize);
				SBUtils.__Global.LIntToPointerTrunc( publicX, ref Qx, ref QxSize);
				SBUtils.__Global.LIntToPointerTrunc( publicY, ref Qy, ref QySize);

				result = true;
			}
			finally
			{
				SBMath.__Global.LDestroy( ref baseX);
				SBMath.__Global.LDestroy( ref baseY);
				SBMath.__Global.LDestroy( ref curveA);
				SBMath.__Global.LDestroy( ref curveB);
				SBMath.__Global.LDestroy( ref order);
				SBMath.__Global.LDestroy( ref modulus);
				SBMath.__Global.LDestroy( ref privateKey);
				SBMath.__Global.LDestroy( ref publicX);
				SBMath.__Global.LDestroy( ref publicY);
				SBMath.__Global.LDestroy( ref random);
			}

			return result;
		}

		/// <summary>
		/// Signs a hash using the provided private key.
		/// 
		/// <para>
		/// Computes the signature for the given hash using a ECC private key.
		/// </para>
		/// </summary>
		/// <param name="hash">Hash to sign      </param>
		/// <param name="D">Private key          </param>
		/// <param name="A">Elliptic curve coefficient A  </param>
		/// <param name="B">Elliptic curve coefficient B  </param>
		/// <param name="X">Generator X coordinate        </param>
		/// <param name="Y">Generator Y coordinate        </param>
		/// <param name="N">Elliptic curve order          </param>
		/// <param name="P">Prime modulus                 </param>
		/// <param name="Fld">Field type                  </param>
		/// <param name="R">Resulting component           </param>
		/// <param name="RSize">Buffer size, in bytes     </param>
		/// <param name="S">Resulting component           </param>
		/// <param name="SSize">Buffer size, in bytes     </param>
		/// <returns> False if buffer is too small </returns>
		public static bool Sign( byte[] hash, byte[] D, byte[] A, byte[] B, byte[] X, byte[] Y, byte[] N, byte[] P, int Fld, ref byte[] R, ref int RSize, ref byte[] S, ref int SSize)
		{
			bool result = false;
			int newSize;
			SBMath.TLInt baseX, baseY, curveA, curveB, modulus, order, pointX, pointY, nonce, temp, privateKey, hashValue, sigR, sigS;

			SBMath.__Global.LCreate( out hashValue);
			SBMath.__Global.LCreate( out baseX);
			SBMath.__Global.LCreate( out baseY);
			SBMath.__Global.LCreate( out curveA);
			SBMath.__Global.LCreate( out modulus);
			SBMath.__Global.LCreate( out order);
			SBMath.__Global.LCreate( out curveB);
			SBMath.__Global.LCreate( out nonce);
			SBMath.__Global.LCreate( out temp);
			SBMath.__Global.LCreate( out privateKey);
			SBMath.__Global.LCreate( out pointX);
			SBMath.__Global.LCreate( out pointY);
			SBMath.__Global.LCreate( out sigS);
			SBMath.__Global.LCreate( out sigR);

			try
			{
				// Convert arguments to a more suitable format
				SBUtils.__Global.PointerToLInt( ref modulus, P, (P == null) ? 0 : P.Length);
				SBUtils.__Global.PointerToLInt( ref order, N, (N == null) ? 0 : N.Length);

				// Both signature components are reduced modulo n. Each one therefore fits in the
				// byte length of the order.
				newSize = (int)(((uint)SBMath.__Global.LBitCount( order) + 7)>>3);
				// A private key encoded in more bytes than the order is rejected with an exception
				// rather than reduced. Only the length is checked, not the numeric value.
				if (((D == null) ? 0 : D.Length) > newSize) {
					// Too long private key
					throw new SBECMath.EElECError(SInvalidECParameter);
				}

				// Check if the buffer is enough to store results
				if ((SSize < newSize)||(RSize < newSize))
				{
					RSize = newSize;
					SSize = newSize;
					return result;
				}

				SBECCommon.__Global.BufferToFieldElement( X, ref baseX, modulus);
				SBECCommon.__Global.BufferToFieldElement( Y, ref baseY, modulus);
				SBECCommon.__Global.BufferToFieldElement( A, ref curveA, modulus);
				SBECCommon.__Global.BufferToFieldElement( B, ref curveB, modulus);
				SBUtils.__Global.PointerToLInt( ref privateKey, D, (D == null) ? 0 : D.Length);
				SBUtils.__Global.PointerToLInt( ref temp, hash, (hash == null) ? 0 : hash.Length);
				// The hash is reduced modulo n. A result of zero is replaced by 1 so that the
				// later product k * e cannot vanish because of the hash.
				SBMath.__Global.LModEx( temp, order, ref hashValue);
				if (SBMath.__Global.LNull( hashValue))
				{
					SBMath.__Global.LInc( ref hashValue);
				}

				while (true)
				{
					// Generate new k
					SBMath.__Global.LGenerate( ref nonce, (newSize + 3) >> 2);
					SBMath.__Global.LModEx( nonce, order, ref temp);
					// A reduced nonce of zero is replaced by 0 + 1 = 1, so the nonce used is never
					// zero.
					if (SBMath.__Global.LNull( temp))
					{
						SBMath.__Global.LAdd( temp, 1, ref nonce);
					}
					else
					{
						SBMath.__Global.LCopy( ref nonce, temp);
					}

					// Compute kG
					SBECMath.__Global.ECPFpExpJA( baseX, baseY, modulus, curveA, nonce, ref pointX, ref pointY, Fld);

					// Compute r = x(kG) mod n
					SBMath.__Global.LModEx( pointX, order, ref sigR);
					// A zero r would make the signature invalid, so the loop draws a fresh nonce
					// and tries again.
					if (SBMath.__Global.LNull( sigR))
					{
						continue;
					}

					// Compute s = (r * d + k * e) mod n
					SBMath.__Global.LMult( sigR, privateKey, ref temp);
					SBMath.__Global.LMult( nonce, hashValue, ref pointY);
					SBMath.__Global.LAdd( temp, pointY, ref pointX);
					SBMath.__Global.LModEx( pointX, order, ref sigS);
					// The loop ends only when both r and s are nonzero. Verify rejects any
					// signature in which either component is zero.
					if (!SBMath.__Global.LNull( sigS))
					{
						break;
					}
				}

				// Convert results and return success
				SBUtils.__Global.LIntToPointerTrunc( sigR, ref R, ref RSize);
				SBUtils.__Global.LIntToPointerTrunc( sigS, ref S, ref SSize);

				result = true;
			}

			finally
			{
				SBMath.__Global.LDestroy( ref hashValue);
				SBMath.__Global.LDestroy( ref baseX);
				SBMath.__Global.LDestroy( ref baseY);
				SBMath.__Global.LDestroy( ref curveA);
				SBMath.__Global.LDestroy( ref modulus);
				SBMath.__Global.LDestroy( ref order);
				SBMath.__Global.LDestroy( ref curveB);
				SBMath.__Global.LDestroy( ref nonce);
				SBMath.__Global.LDestroy( ref temp);
				SBMath.__Global.LDestroy( ref privateKey);
				SBMath.__Global.LDestroy( ref pointX);
				SBMath.__Global.LDestroy( ref pointY);
				SBMath.__Global.LDestroy( ref sigS);
				SBMath.__Global.LDestroy( ref sigR);
			}

			return result;
		}

		///# <summary>
		///# Verifies the signature for the given hash.
		///# 
		///# <para>
		///# Verifies the given signature against the given hash using the provided ECC public key.
		///# </para>
		///# </summary>
		///# <param name="hash">Hash to verify         </param>
		///# <param name="Qx">Public key X coordinate  </param>
		///# <param name="Qy">Public key Y coordinate  </param>
		///# <param name="R">Signature component       </param>
		///# <param name="S">Signature component       </param>
		///# <param name="A">Elliptic curve coefficient A  </param>
		///# <param name="B">Elliptic curve coefficient B  </param>
		///# <param name="X">Generator X coordinate        </param>
		///# <param name="Y">Generator Y coordinate        </param>
		///# <param name="N">Elliptic curve order          </param>
		///# <param name="P">Prime modulus                 </param>
		///# <param name="Fld">Field type                  </param>
		///# <returns> True if signature is valid </returns>
		public static bool Verify( byte[] hash, byte[] Qx, byte[] Qy, byte[] R, byte[] S, byte[] A, byte[] B, byte[] X, byte[] Y, byte[] N, byte[] P, int Fld)
		{
			bool result = false;
			int newSize;
			SBMath.TLInt sigS, sigR, publicY, modulus, order, baseX, baseY, curveA, curveB, publicX, inverse, temp, z2, point2X, point2Y, point1X, z1, hashValue, point1Y;

			SBMath.__Global.LCreate( out sigS);
			SBMath.__Global.LCreate( out sigR);
			SBMath.__Global.LCreate( out publicY);
			SBMath.__Global.LCreate( out modulus);
			SBMath.__Global.LCreate( out order);
			SBMath.__Global.LCreate( out baseX);
			SBMath.__Global.LCreate( out baseY);
			SBMath.__Global.LCreate( out curveA);
			SBMath.__Global.LCreate( out curveB);
			SBMath.__Global.LCreate( out publicX);
			SBMath.__Global.LCreate( out inverse);
			SBMath.__Global.LCreate( out temp);
			SBMath.__Global.LCreate( out z2);
			SBMath.__Global.LCreate( out point2X);
			SBMath.__Global.LCreate( out point1X);
			SBMath.__Global.LCreate( out z1);
			SBMath.__Global.LCreate( out hashValue);
			SBMath.__Global.LCreate( out point1Y);
			SBMath.__Global.LCreate( out point2Y);

			try
			{
				// Translate modulus and group order
				SBUtils.__Global.PointerToLInt( ref modulus, P, (P == null) ? 0 : P.Length);
				SBUtils.__Global.PointerToLInt( ref order, N, (N == null) ? 0 : N.Length);

				SBECCommon.__Global.BufferToFieldElement( X, ref baseX, modulus);
				SBECCommon.__Global.BufferToFieldElement( Y, ref baseY, modulus);
				SBECCommon.__Global.BufferToFieldElement( A, ref curveA, modulus);
				SBECCommon.__Global.BufferToFieldElement( B, ref curveB, modulus);

				// Public key coordinates are limited to the byte length of the modulus. An
				// oversized coordinate makes the method return false without throwing.
				newSize = (int)(((uint)SBMath.__Global.LBitCount( modulus)+7)>>3);
				if (((Qx == null) ? 0 : Qx.Length) > newSize
				    || ((Qy == null) ? 0 : Qy.Length) > newSize)
				{
					return result;
				}

				// Translate public key, signature and hash
				SBECCommon.__Global.BufferToFieldElement( Qx, ref publicX, modulus);
				SBECCommon.__Global.BufferToFieldElement( Qy, ref publicY, modulus);
				SBUtils.__Global.PointerToLInt( ref sigR, R, (R == null) ? 0 : R.Length);
				SBUtils.__Global.PointerToLInt( ref sigS, S, (S == null) ? 0 : S.Length);
				SBUtils.__Global.PointerToLInt( ref temp, hash, (hash == null) ? 0 : hash.Length);

				// Reduce hash modulo group order
				SBMath.__Global.LModEx( temp, order, ref hashValue);
				// This applies the same zero-to-one substitution on the hash that Sign uses.
				// Without it, verification would reduce a different hash value from the one that
				// was signed.
				if (SBMath.__Global.LNull( hashValue))
				{
					SBMath.__Global.LInc( ref hashValue);
				}

				// The signature is rejected when r or s is zero or greater than n. A value equal
				// to n is not rejected by this test.
				if (!((!SBMath.__Global.LGreater( sigR, order) && !SBMath.__Global.LGreater( sigS, order))
				    && !SBMath.__Global.LNull( sigR)
				    && !SBMath.__Global.LNull( sigS)))
				{
					return result;
				}

				// Compute z1 = s * h^(-1) mod n
				SBMath.__Global.LGCD( hashValue, order, ref temp, ref inverse);
				SBMath.__Global.LMult( sigS, inverse, ref temp);
				SBMath.__Global.LModEx( temp, order, ref z1);

				// Compute z2 = -r * h^(-1) mod n
				SBMath.__Global.LMult( sigR, inverse, ref z2);
				// The negation is done as n - (r * v mod n). This keeps z2 non-negative. If the
				// reduced value is 0, z2 becomes n.
				SBMath.__Global.LModEx( z2, order, ref temp);
				SBMath.__Global.LSub(order, temp, ref z2);

				// Compute z1 * G
				SBECMath.__Global.ECPFpExpJA( baseX, baseY, modulus, curveA, z1, ref point1X, ref point1Y, Fld);

				// Compute z2 * Q
				SBECMath.__Global.ECPFpExpJA( publicX, publicY, modulus, curveA, z2, ref point2X, ref point2Y, Fld);

				// Compute z1 * G + z2 * Q
				SBECMath.__Global.ECPFpAdd( point1X, point1Y, point2X, point2Y, modulus, curveA, ref baseX, ref baseY, Fld);

				// Translate point on the curve to r coordinate
				if (!(baseX.Length > 0))
				{
					return result;
				}

				SBMath.__Global.LModEx( baseX, order, ref temp);

				// Compare obtained r with the specified value and return result
				result = SBMath.__Global.LEqual( temp, sigR);
			}

			finally
			{
				SBMath.__Global.LDestroy( ref sigS);
				SBMath.__Global.LDestroy( ref sigR);
				SBMath.__Global.LDestroy( ref publicY);
				SBMath.__Global.LDestroy( ref modulus);
				SBMath.__Global.LDestroy( ref order);
				SBMath.__Global.LDestroy( ref baseX);
				SBMath.__Global.LDestroy( ref baseY);
				SBMath.__Global.LDestroy( ref curveA);
				SBMath.__Global.LDestroy( ref curveB);
				SBMath.__Global.LDestroy( ref publicX);
				SBMath.__Global.LDestroy( ref inverse);
				SBMath.__Global.LDestroy( ref temp);
				SBMath.__Global.LDestroy( ref z2);
				SBMath.__Global.LDestroy( ref point2X);
				SBMath.__Global.LDestroy( ref point1X);
				SBMath.__Global.LDestroy( ref z1);
				SBMath.__Global.LDestroy( ref hashValue);
				SBMath.__Global.LDestroy( ref point1Y);
				SBMath.__Global.LDestroy( ref point2Y);
			}

			return result;
		}

		/// <summary>
		/// Derives a shared key using provided parameters.
		/// 
		/// <para>
		/// Derives a VKO key using the supplied private key and the other party's public key.
		/// </para>
		/// </summary>
		/// <param name="ukm">User keying material </param>
		/// <param name="D">Private key                 </param>
		/// <param name="Qx">Other party's public key X </param>
		/// <param name="Qy">Other party's public key Y </param>
		/// <param name="A">Elliptic curve coefficient A  </param>
		/// <param name="B">Elliptic curve coefficient B  </param>
		/// <param name="X">Generator X coordinate        </param>
		/// <param name="Y">Generator Y coordinate        </param>
		/// <param name="N">Elliptic curve order          </param>
		/// <param name="P">Prime modulus                 </param>
		/// <param name="Fld">Field type                  </param>
		/// <param name="R">Buffer to store X of the shared key      </param>
		/// <param name="RSize">R buffer size, in bytes              </param>
		/// <param name="S">Buffer to store Y of the shared key      </param>
		/// <param name="SSize">S buffer size, in bytes              </param>
		/// <returns> Returns false if the buffer is too small </returns>
		public static bool DeriveKey( byte[] ukm, byte[] D, byte[] Qx, byte[] Qy, byte[] A, byte[] B, byte[] X, byte[] Y, byte[] N, byte[] P, int Fld, ref byte[] R, ref int RSize, ref byte[] S, ref int SSize)
		{
			bool result = false;
			int newSize;
			SBMath.TLInt baseX, baseY, curveA, curveB, sharedX, publicY, scalar, product, order, modulus, privateKey, publicX, ukmValue, sharedY;

			SBMath.__Global.LCreate( out baseX);
			SBMath.__Global.LCreate( out baseY);
			SBMath.__Global.LCreate( out curveA);
			SBMath.__Global.LCreate( out curveB);
			SBMath.__Global.LCreate( out sharedX);
			SBMath.__Global.LCreate( out publicY);
			SBMath.__Global.LCreate( out order);
			SBMath.__Global.LCreate( out privateKey);
			SBMath.__Global.LCreate( out publicX);
			SBMath.__Global.LCreate( out ukmValue);
			SBMath.__Global.LCreate( out sharedY);
			SBMath.__Global.LCreate( out modulus);
			SBMath.__Global.LCreate( out scalar);
			SBMath.__Global.LCreate( out product);
			try
			{
				// Convert arguments to a more suitable format
				SBUtils.__Global.PointerToLInt( ref modulus, P, (P == null) ? 0 : P.Length);
				SBUtils.__Global.PointerToLInt( ref order, N, (N == null) ? 0 : N.Length);

				// The output buffers are sized from the order, not the modulus. The shared point's
				// coordinates are written into them truncated, as in Sign.
				newSize = (int)(((uint)SBMath.__Global.LBitCount( order) + 7)>>3);
				// The private key length is checked in the same way as in Sign. A key longer than
				// the order's byte length throws.
				if (((D == null) ? 0 : D.Length) > newSize) {
					// Too long private key
					throw new SBECMath.EElECError(SInvalidECParameter);
				}

				// Check if the buffer is enough to store results
				if ((SSize < newSize)||(RSize < newSize))
				{
					RSize = newSize;
					SSize = newSize;
					return result;
				}

				SBECCommon.__Global.BufferToFieldElement( X, ref baseX, modulus);
				SBECCommon.__Global.BufferToFieldElement( Y, ref baseY, modulus);
				SBECCommon.__Global.BufferToFieldElement( A, ref curveA, modulus);
				SBECCommon.__Global.BufferToFieldElement( B, ref curveB, modulus);
				SBUtils.__Global.PointerToLInt( ref privateKey, D, (D == null) ? 0 : D.Length);
				SBUtils.__Global.PointerToLInt( ref ukmValue, ukm, (ukm == null) ? 0 : ukm.Length);
				SBECCommon.__Global.BufferToFieldElement( Qx, ref publicX, modulus);
				SBECCommon.__Global.BufferToFieldElement( Qy, ref publicY, modulus);
				// The private key is multiplied by the UKM and the product is reduced modulo n.
				// That reduced value is then applied to the other party's public point. An empty
				// or zero UKM is treated as 1.
				if (SBMath.__Global.LNull( ukmValue))
				{
					SBMath.__Global.LInc( ref ukmValue);
				}
				SBMath.__Global.LMult( ukmValue, privateKey, ref product);
				SBMath.__Global.LModEx( product, order, ref scalar);
				// The other party's point must lie on the curve defined by A and B.
				if (!SBECMath.__Global.ECPFpPointOnCurve( publicX, publicY, curveA, curveB, modulus, Fld))
				{
					throw new SBECMath.EElECError(SInvalidECParameter);
				}
				SBECMath.__Global.ECPFpExpJA( publicX, publicY, modulus, curveA, scalar, ref sharedX, ref sharedY, Fld);
				SBUtils.__Global.LIntToPointerTrunc( sharedX, ref R, ref RSize);
				SBUtils.__Global.LIntToPointerTrunc( sharedY, ref S, ref SSize);
				result = true;
			}

			finally
			{
				SBMath.__Global.LDestroy( ref baseX);
				SBMath.__Global.LDestroy( ref baseY);
				SBMath.__Global.LDestroy( ref curveA);
				SBMath.__Global.LDestroy( ref curveB);
				SBMath.__Global.LDestroy( ref sharedX);
				SBMath.__Global.LDestroy( ref publicY);
				SBMath.__Global.LDestroy( ref modulus);
				SBMath.__Global.LDestroy( ref order);
				SBMath.__Global.LDestroy( ref privateKey);
				SBMath.__Global.LDestroy( ref ukmValue);
				SBMath.__Global.LDestroy( ref publicX);
				SBMath.__Global.LDestroy( ref sharedY);
				SBMath.__Global.LDestroy( ref scalar);
				SBMath.__Global.LDestroy( ref product);
			}

			return result;
		}

		
		#endregion
	}
	
	public class Unit : __Global {

    }
} // namespace SBGOST341001
