/*
 * Wraps a public-key engine so one configured object can encrypt, decrypt, sign and verify byte
 * arrays, files and streams, with signing and verification also able to produce or check JWS text.
 * Callers set the key, encodings, hash algorithm, scheme and scheme parameters first. Each
 * operation then calls PrepareCrypto, which builds either a TElPublicKeyCrypto (encodings 0 to 2)
 * or a TElJWSignature plus TElJWKey (encodings 3 and 4). It runs the work and calls ReleaseCrypto
 * in a finally once the engine is built. Verification stores its outcome in
 * signatureValidationResult and, on the JWS path, hands jsonDetails fields to sbx200mw.a. The
 * nested Factory is the single shared instance used to create and register this type and to
 * convert the TempPath setting.
 */
using System;
using System.IO;

namespace sbb200.sbx200
{
	/// <summary>
	/// Public key cryptography function wrapper with JWS signing support
	/// </summary>
	[sbx200jc("PublicKeyCrypto", 5382, "")]
	public class sbx200ez : sbx200kg
	{
		/// <summary>
		/// Set by the constructor only when its first argument is an sbx200ey; otherwise it stays
		/// null.
		/// </summary>
		protected sbx200ey owner = null;

		/// <summary>
		/// Engine for the binary and base64 paths; it is non-null only between PrepareCrypto and
		/// ReleaseCrypto, and only when neither encoding is 3 or 4.
		/// </summary>
		protected SBPublicKeyCrypto.TElPublicKeyCrypto publicKeyCrypto;
		/// <summary>
		/// JWS engine built instead of publicKeyCrypto when either encoding is 3 or 4; the encoding
		/// setters refuse changes while it or publicKeyCrypto is set.
		/// </summary>
		protected SBJWCrypto.TElJWSignature jwSignature;
		/// <summary>
		/// Built from jwSignature and the key material on the JWS path and passed to SignToCompact,
		/// SignToJSON and Validate.
		/// </summary>
		protected SBJWCrypto.TElJWKey jwKey = null;
		/// <summary>
		/// Encoding codes as used below: 0 and 1 take raw bytes, 2 switches the engine to base64, 3
		/// and 4 select the JWS path, with 3 giving compact text and 4 JSON text when signing.
		/// </summary>
		protected int inputEncoding;
		protected int outputEncoding;
		/// <summary>
		/// Copied into the engine by PrepareCrypto; an InputIsHash pair in schemeParams also writes
		/// this field, and that value stays for later operations.
		/// </summary>
		protected bool inputIsHash = false;
		/// <summary>
		/// Numeric hash code, 28932 after construction; the string property converts through
		/// sbx200kj.d and sbx200kj.e, and on the JWS path the code picks the 256, 384 or 512
		/// variant.
		/// </summary>
		protected int hashAlgorithm;
		/// <summary>
		/// Holds an sbx200bf created by SetKey; PrepareCrypto requires its NativeKey to be a
		/// TElPublicKeyMaterial.
		/// </summary>
		protected sbx200bf key = null;
		/// <summary>
		/// Created in the constructor, read by PrepareCrypto for JWS headers without a null check,
		/// and passed by field to sbx200mw.a by the JWS verification paths.
		/// </summary>
		protected sbx200b1 jsonDetails = null;
		protected string scheme;
		protected string schemeParams;
		/// <summary>
		/// Starts at 1 and is overwritten by each verify method that reaches sbx200mw.a; encryption
		/// and signing leave it unchanged.
		/// </summary>
		protected int signatureValidationResult;
		protected string tempPath;

		/// <summary>
		/// Applies scheme and schemeParams to the engine PrepareCrypto has just created, choosing
		/// by the key's algorithm code. Only 29697, 29703 and 29707 are handled, which
		/// PrepareCrypto pairs with the RSA, DH and EdDSA engines, so each cast below matches the
		/// engine in place. For any other code both strings are ignored, and an empty scheme leaves
		/// the engine's own default type.
		/// </summary>
		protected void ApplyScheme(int algorithm)
		{
			int index;
			string[] pairs;
			string name;
			string value;
			string mgfAlgorithm = null;
			int mgfResult;
			int mgfHashAlgorithm;
			switch (algorithm)
			{
				// RSA engine: the scheme name, compared without case, picks the crypto type; any
				// other non-empty name reaches the invalid-scheme branch.
				case 29697:
					if (!SBStrUtils.__Global.StringIsEmpty(scheme))
					{
						if (SBStrUtils.__Global.StringEquals(scheme, "PKCS1", true))
						{
							((object)publicKeyCrypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).CryptoType = SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktPKCS1;
						}
						else
						{
							if (SBStrUtils.__Global.StringEquals(scheme, "OAEP", true))
							{
								((object)publicKeyCrypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).CryptoType = SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktOAEP;
							}
							else
							{
								if (SBStrUtils.__Global.StringEquals(scheme, "PSS", true))
								{
									((object)publicKeyCrypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).CryptoType = SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktPSS;
								}
								else
								{
									if (SBStrUtils.__Global.StringEquals(scheme, "SSL3", true))
									{
										((object)publicKeyCrypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).CryptoType = SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktSSL3;
									}
									else
									{
										sbx200jo.b(1048578, "Invalid scheme value");
									}
								}
							}
						}
					}

					// schemeParams is a list of name=value pairs split on ';'. For example
					// "SaltSize=20;InputIsHash=true" sets SaltSize to 20 and turns InputIsHash on.
					// Pairs apply left to right, so a later pair overwrites an earlier one with
					// the same name.
					if (!SBStrUtils.__Global.StringIsEmpty(schemeParams))
					{
						// Start value that the MGF result is compared with below; MGFAlgorithm is
						// only changed when sbx200kj.a returns something other than 32767.
						mgfHashAlgorithm = 32767;
						pairs = SBStrUtils.__Global.StringSplit(schemeParams, ';', true);

						if (pairs != null)
						{
							for (index = 0; index < pairs.Length; index++)
							{
								// Each entry must split on '=' into a name and a value; an entry
								// that does not takes the error branch.
								if (!SBStrUtils.__Global.StringSplitPV(pairs[index], out name, out value, '='))
								{
									sbx200jo.b(1048578, "Invalid scheme params value");
								}

								// SaltSize and TrailerField go through StrToIntDef with default 0,
								// so a value that does not parse becomes 0.
								if (SBStrUtils.__Global.StringEquals(name, "SaltSize", true))
								{
									((object)publicKeyCrypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).SaltSize = SBStrUtils.__Global.StrToIntDef(value, 0);
								}
								else
								{
									if (SBStrUtils.__Global.StringEquals(name, "StrLabel", true))
									{
										((object)publicKeyCrypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).StrLabel = value;
									}
									else
									{
										if (SBStrUtils.__Global.StringEquals(name, "TrailerField", true))
										{
											((object)publicKeyCrypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).TrailerField = SBStrUtils.__Global.StrToIntDef(value, 0);
										}
										else
										{
											// MGFAlgorithm and MGFHashAlgorithm are only collected
											// here and combined once after the loop, so their
											// order in the string does not matter.
											if (SBStrUtils.__Global.StringEquals(name, "MGFAlgorithm", true))
											{
												mgfAlgorithm = value;
											}
											else
											{
												if (SBStrUtils.__Global.StringEquals(name, "MGFHashAlgorithm", true))
												{
													mgfHashAlgorithm = sbx200kj.e(value);
												}
												else
												{
													// A Scheme pair overrides the scheme property for
													// this run because it is applied after it; values
													// other than the four RSA names are ignored with no
													// error, unlike an unknown scheme property.
													if (SBStrUtils.__Global.StringEquals(name, "Scheme", true))
													{
														if ((algorithm == 29697) && ((object)publicKeyCrypto is SBPublicKeyCrypto.TElRSAPublicKeyCrypto))
														{
															if (SBStrUtils.__Global.StringEquals(value, "PSS", true))
															{
																((object)publicKeyCrypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).CryptoType = SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktPSS;
															}
															else
															{
																if (SBStrUtils.__Global.StringEquals(value, "OAEP", true))
																{
																	((object)publicKeyCrypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).CryptoType = SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktOAEP;
																}
																else
																{
																	if (SBStrUtils.__Global.StringEquals(value, "SSL3", true))
																	{
																		((object)publicKeyCrypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).CryptoType = SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktSSL3;
																	}
																	else
																	{
																		if (SBStrUtils.__Global.StringEquals(value, "PKCS1", true))
																		{
																			((object)publicKeyCrypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).CryptoType = SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktPKCS1;
																		}
																	}
																}
															}
														}
													}
													else
													{
														// "1" or "true" in any case turns it on; any other
														// value turns it off. The field is written too
														// because PrepareCrypto sets the engine's
														// InputIsHash from the field right after ApplyScheme
														// returns, which would otherwise undo this pair.
														if (SBStrUtils.__Global.StringEquals(name, "InputIsHash", true))
														{
															publicKeyCrypto.InputIsHash = SBStrUtils.__Global.StringEquals(value, "1") | SBStrUtils.__Global.StringEquals(value, "true", true);
															inputIsHash = publicKeyCrypto.InputIsHash;
														}
														else
														{
															// Names match without case; any name outside the
															// seven handled above takes the error branch.
															sbx200jo.b(1048578, "Invalid scheme params value");
														}
													}
												}
											}
										}
									}
								}
							}
						}

						// Runs once after all pairs; with neither MGF pair given, mgfAlgorithm is
						// still null and mgfHashAlgorithm still 32767.
						mgfResult = sbx200kj.a(mgfAlgorithm, mgfHashAlgorithm);

						if (mgfResult != 32767)
						{
							((object)publicKeyCrypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).MGFAlgorithm = mgfResult;
						}
					}
					break;
				// DH engine: only PKCS1 and Raw are accepted, and schemeParams is not read for
				// this algorithm.
				case 29703:
					if (!SBStrUtils.__Global.StringIsEmpty(scheme))
					{
						if (SBStrUtils.__Global.StringEquals(scheme, "PKCS1", true))
						{
							((object)publicKeyCrypto as SBPublicKeyCrypto.TElDHPublicKeyCrypto).CryptoType = SBPublicKeyCrypto.TSBDHPublicKeyCryptoType.dhpktPKCS1;
						}
						else
						{
							if (SBStrUtils.__Global.StringEquals(scheme, "Raw", true))
							{
								((object)publicKeyCrypto as SBPublicKeyCrypto.TElDHPublicKeyCrypto).CryptoType = SBPublicKeyCrypto.TSBDHPublicKeyCryptoType.dhpktRaw;
							}
							else
							{
								sbx200jo.b(1048578, "Invalid scheme value");
							}
						}
					}
					break;
				// EdDSA engine: the scheme picks the variant, including the ph forms; schemeParams
				// is not read here either.
				case 29707:
					if (!SBStrUtils.__Global.StringIsEmpty(scheme))
					{
						if (SBStrUtils.__Global.StringEquals(scheme, "ed25519", true))
						{
							((object)publicKeyCrypto as SBPublicKeyCrypto.TElEdDSAPublicKeyCrypto).Variant = SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd25519;
						}
						else
						{
							if (SBStrUtils.__Global.StringEquals(scheme, "ed448", true))
							{
								((object)publicKeyCrypto as SBPublicKeyCrypto.TElEdDSAPublicKeyCrypto).Variant = SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd448;
							}
							else
							{
								if (SBStrUtils.__Global.StringEquals(scheme, "ed25519ph", true))
								{
									((object)publicKeyCrypto as SBPublicKeyCrypto.TElEdDSAPublicKeyCrypto).Variant = SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd25519ph;
								}
								else
								{
									if (SBStrUtils.__Global.StringEquals(scheme, "ed448ph", true))
									{
										((object)publicKeyCrypto as SBPublicKeyCrypto.TElEdDSAPublicKeyCrypto).Variant = SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd448ph;
									}
									else
									{
										sbx200jo.b(1048578, "Invalid scheme value");
									}
								}
							}
						}
					}
					break;
			}
		}

		/// <summary>
		/// Builds the engine for one operation from the current settings. It drops anything left
		/// from an earlier call and checks the key. If either encoding is 3 or 4 it sets up
		/// jwSignature and jwKey; otherwise it creates a TElPublicKeyCrypto matched to the key
		/// algorithm and configures it. forEncryption only matters for the JSON encryption check
		/// and for choosing ECDH over ECDSA.
		/// </summary>
		protected void PrepareCrypto(bool forEncryption)
		{
			// Releasing first keeps at most one engine alive, even when an earlier operation left
			// fields set.
			ReleaseCrypto();

			if (key == null)
			{
				sbx200jo.b(1048578, "No key provided");
			}

			// Both paths below read NativeKey.Algorithm, and the binary path assigns NativeKey as
			// the engine's KeyMaterial, so only TElPublicKeyMaterial keys pass.
			if (!(key.NativeKey is SBPublicKeyCrypto.TElPublicKeyMaterial))
			{
				sbx200jo.b(1048580, "Invalid key type");
			}
			int algorithm;

			// The JWS path is taken if either side uses 3 or 4, so setting only the output to 4
			// still routes everything through jwSignature.
			if ((inputEncoding == 3) || (inputEncoding == 4) || (outputEncoding == 3) || (outputEncoding == 4))
			{
				if (forEncryption)
				{
					sbx200jo.b(1048578, "Encryption is not yet implemented for JSON encoding");
				}
				jwSignature = new SBJWCrypto.TElJWSignature();
				algorithm = (key.NativeKey).Algorithm;
				switch (algorithm)
				{
					// For RSA keys the scheme property, not a Scheme pair in schemeParams, chooses
					// PS over RS; hashAlgorithm 28934 gives the 512 variant, 28933 the 384 variant
					// and any other code, such as the default 28932, the 256 variant.
					case 29697:
						// RSA
						if (SBStrUtils.__Global.StringEquals(scheme, "PSS", true))
						{
							switch (hashAlgorithm)
							{
								case 28934:
									jwSignature.Algorithm = SBJWCrypto.TSBJWSignAlgorithm.jwsalPS512;
									break;
								case 28933:
									jwSignature.Algorithm = SBJWCrypto.TSBJWSignAlgorithm.jwsalPS384;
									break;
								default:
									jwSignature.Algorithm = SBJWCrypto.TSBJWSignAlgorithm.jwsalPS256;
									break;
							}
						}
						else
						{
							switch (hashAlgorithm)
							{
								case 28934:
									jwSignature.Algorithm = SBJWCrypto.TSBJWSignAlgorithm.jwsalRS512;
									break;
								case 28933:
									jwSignature.Algorithm = SBJWCrypto.TSBJWSignAlgorithm.jwsalRS384;
									break;
								default:
									jwSignature.Algorithm = SBJWCrypto.TSBJWSignAlgorithm.jwsalRS256;
									break;
							}
						}
						break;
					// For EC keys the curve decides first: six curve codes map directly to ES or
					// BP algorithms, and hashAlgorithm is consulted only for other curves, with
					// the same 28934/28933/other split as RSA.
					case 29701:
						// ECDSA
						int curve = ((key.NativeKey as SBPublicKeyCrypto.TElECKeyMaterial).Curve);
						switch (curve)
						{
							case 25101:
								jwSignature.Algorithm = SBJWCrypto.TSBJWSignAlgorithm.jwsalES256;
								break;
							case 25102:
								jwSignature.Algorithm = SBJWCrypto.TSBJWSignAlgorithm.jwsalES384;
								break;
							case 25103:
								jwSignature.Algorithm = SBJWCrypto.TSBJWSignAlgorithm.jwsalES512;
								break;
							case 25159:
								jwSignature.Algorithm = SBJWCrypto.TSBJWSignAlgorithm.jwsalBP256R1;
								break;
							case 25163:
								jwSignature.Algorithm = SBJWCrypto.TSBJWSignAlgorithm.jwsalBP384R1;
								break;
							case 25165:
								jwSignature.Algorithm = SBJWCrypto.TSBJWSignAlgorithm.jwsalBP512R1;
								break;
							default:
								switch (hashAlgorithm)
								{
									case 28934:
										jwSignature.Algorithm = SBJWCrypto.TSBJWSignAlgorithm.jwsalES512;
										break;
									case 28933:
										jwSignature.Algorithm = SBJWCrypto.TSBJWSignAlgorithm.jwsalES384;
										break;
									default:
										jwSignature.Algorithm = SBJWCrypto.TSBJWSignAlgorithm.jwsalES256;
										break;
								}
								break;
						}
						break;
					// Key algorithms other than the two above get no JWS algorithm; jwSignature is
					// passed to sbx200jo.a and cleared before the error call.
					default:
						object signature = jwSignature;
						sbx200jo.a(ref signature);
						jwSignature = signature as SBJWCrypto.TElJWSignature;
						jwSignature = null;
						sbx200jo.b(1048578, "Unsupported hash algorithm");
						break;
				}
				// jwKey is tied to the jwSignature configured above and restricted to signature
				// use, with its material loaded from the same native key.
				jwKey = new SBJWCrypto.TElJWKey(jwSignature);
				jwKey.LoadFromKeyMaterial(key.NativeKey);
				jwKey.KeyUse = SBJWCrypto.TSBJWKeyUse.jwuseSignature;
				// A header may be one JSON object or an array; the type jsonDetails holds selects
				// the matching property, and any other value, null included, leaves the
				// signature's default.
				if (jsonDetails.NativeProtectedHeader is SBJSON.TElJsonObject)
				{
					jwSignature.ProtectedHeader = jsonDetails.NativeProtectedHeader as SBJSON.TElJsonObject;
				}
				else
				{
					if (jsonDetails.NativeProtectedHeader is SBJSON.TElJsonArray)
					{
						jwSignature.ProtectedHeaders = jsonDetails.NativeProtectedHeader as SBJSON.TElJsonArray;
					}
				}

				if (jsonDetails.NativeUnprotectedHeader is SBJSON.TElJsonObject)
				{
					jwSignature.UnprotectedHeader = (jsonDetails.NativeUnprotectedHeader as SBJSON.TElJsonObject);
				}
				else
				{
					if (jsonDetails.NativeUnprotectedHeader is SBJSON.TElJsonArray)
					{
						jwSignature.UnprotectedHeaders = jsonDetails.NativeUnprotectedHeader as SBJSON.TElJsonArray;
					}
				}
				// Header settings are copied on every preparation, so edits to jsonDetails between
				// calls apply to the next operation.
				jwSignature.KeyHeaderParams = jsonDetails.KeyHeaderParams;
				jwSignature.UnprotectedHeaderParams = jsonDetails.UnprotectedHeaderParams;
			}
			else
			{
				// Binary path: the engine class follows the key algorithm code; 29701 yields ECDH
				// when encrypting or decrypting and ECDSA for signing and verifying, and EdDSA is
				// created with SB_OID_EDDSA_PUBLIC_KEY and null provider manager and provider.
				algorithm = (key.NativeKey).Algorithm;
				switch (algorithm)
				{
					case 29697:
						publicKeyCrypto = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto();
						break;
					case 29698:
						publicKeyCrypto = new SBPublicKeyCrypto.TElDSAPublicKeyCrypto();
						break;
					case 29701:
						if (forEncryption)
						{
							publicKeyCrypto = new SBPublicKeyCrypto.TElECDHPublicKeyCrypto();
						}
						else
						{
							publicKeyCrypto = new SBPublicKeyCrypto.TElECDSAPublicKeyCrypto();
						}
						break;
					case 29699:
						publicKeyCrypto = new SBPublicKeyCrypto.TElElGamalPublicKeyCrypto();
						break;
					case 29703:
						publicKeyCrypto = new SBPublicKeyCrypto.TElDHPublicKeyCrypto();
						break;
					case 29704:
						publicKeyCrypto = new SBPublicKeyCrypto.TElSRPPublicKeyCrypto();
						break;
					case 29707:
						publicKeyCrypto = new SBPublicKeyCrypto.TElEdDSAPublicKeyCrypto(SBConstants.__Global.SB_OID_EDDSA_PUBLIC_KEY, (SBCryptoProv.TElCustomCryptoProviderManager)null, (SBCryptoProv.TElCustomCryptoProvider)null);
						break;
					case 29700:
						publicKeyCrypto = new SBPublicKeyCrypto.TElGOST94PublicKeyCrypto();
						break;
					case 29706:
						publicKeyCrypto = new SBPublicKeyCrypto.TElGOST2001PublicKeyCrypto();
						break;
					default:
						sbx200jo.b(1048578, "Unsupported key algorithm");
						break;
				}
				// ApplyScheme must run after the engine exists and gets the same algorithm code,
				// so its casts match the class created above.
				ApplyScheme(key.NativeKey.Algorithm);
				publicKeyCrypto.KeyMaterial = key.NativeKey as SBPublicKeyCrypto.TElPublicKeyMaterial;

				// Assigned after ApplyScheme, which has already updated the field for an
				// InputIsHash pair, so that pair is kept.
				publicKeyCrypto.InputIsHash = inputIsHash;

				// Only code 2 switches the engine to base64; 0 and 1 leave the engine's default
				// encodings.
				if (inputEncoding == 2)
				{
					publicKeyCrypto.InputEncoding = SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBase64;
				}
				if (outputEncoding == 2)
				{
					publicKeyCrypto.OutputEncoding = SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBase64;
				}
				// The numeric code goes to the engine unchanged; on this path scheme does not
				// alter the hash choice.
				publicKeyCrypto.HashAlgorithm = hashAlgorithm;
			}
		}

		/// <summary>
		/// Passes each engine object present to sbx200jo.a and then sets its field to null. With
		/// all three null, the encoding setters accept changes again and the next PrepareCrypto
		/// starts fresh; calling it when nothing is set does nothing.
		/// </summary>
		protected void ReleaseCrypto()
		{
			object item;
			if (publicKeyCrypto != null) {
				item = publicKeyCrypto;
				sbx200jo.a(ref item);
				publicKeyCrypto = item as SBPublicKeyCrypto.TElPublicKeyCrypto;
				publicKeyCrypto = null;
			}

			if (jwKey != null) {
				item = jwKey;
				sbx200jo.a(ref item);
				jwKey = item as SBJWCrypto.TElJWKey;
				jwKey = null;
			}

			if (jwSignature != null) {
				item = jwSignature;
				sbx200jo.a(ref item);
				jwSignature = item as SBJWCrypto.TElJWSignature;
				jwSignature = null;
			}
		}

		public int GetInputEncoding()
		{
			int result = inputEncoding;
			return result;
		}

		public void SetInputEncoding([sbx200jl("CryptoEncodingType")] int value)
		{
			// Encodings can only change while no engine exists, that is, outside an operation,
			// because each public operation releases its engine in a finally.
			if (publicKeyCrypto != null || jwSignature != null)
			{
				sbx200jo.b(1048579, "Cannot change encoding for initialized function");
			}
			int inverted = ~value;
			if (inverted >= 0 && inverted <= 4)
			{
				sbx200jo.b(1048580, "Unsupported input encoding");
			}
			inputEncoding = value;
		}

		public int GetOutputEncoding()
		{
			int result = outputEncoding;
			return result;
		}

		public void SetOutputEncoding([sbx200jl("CryptoEncodingType")] int value)
		{
			if (publicKeyCrypto != null || jwSignature != null)
			{
				sbx200jo.b(1048579, "Cannot change encoding for initialized function");
			}
			int inverted = ~value;
			if (inverted >= 0 && inverted <= 4)
			{
				sbx200jo.b(1048580, "Unsupported output encoding");
			}
			outputEncoding = value;
		}

		public bool GetInputIsHash()
		{
			bool result = inputIsHash;
			return result;
		}

		public void SetInputIsHash(bool value)
		{
			inputIsHash = value;
		}

		public string GetHashAlgorithm()
		{
			string result = sbx200kj.d(hashAlgorithm);
			return result;
		}

		public void SetHashAlgorithm(string value)
		{
			hashAlgorithm = sbx200kj.e(value);
		}

		public sbx200bf GetKey()
		{
			sbx200bf result = key;
			return result;
		}

		public void SetKey(sbx200bf value)
		{
			// Assigning the key already held does nothing. Otherwise the old key is passed to
			// sbx200jo.a and the field cleared in a finally, so it ends up null even if that call
			// fails.
			if ((object)value != (object)(key))
			{
				if (key != null)
				{
					try
					{
						object oldKey = key;
						sbx200jo.a(ref oldKey);
						key = oldKey as sbx200bf;
					}
					finally
					{
						key = null;
					}
				}
				// A non-null value is loaded into a new sbx200bf through j, so the field never
				// refers to the caller's object; null leaves no key.
				if (value != null)
				{
					key = new sbx200bf();
					key.j(value);

				}
			}
		}

		public sbx200b1 GetJsonDetails()
		{
			sbx200b1 result = jsonDetails;
			return result;
		}

		public string GetScheme()
		{
			string result = scheme;
			return result;
		}

		public void SetScheme(string value)
		{
			scheme = value;
		}

		public string GetSchemeParams()
		{
			string result = schemeParams;
			return result;
		}

		public void SetSchemeParams(string value)
		{
			schemeParams = value;
		}

		/// <summary>
		/// Contains the result of signature validation function.
		/// </summary>
		/// <remarks>
		/// This property is updated by all of the verify functions.
		/// </remarks>
		public int GetSignatureValidationResult()
		{
			int result = signatureValidationResult;
			return result;
		}

		/// <summary>
		/// Answers by building the engine for encryption and asking it. Any failure inside
		/// PrepareCrypto is caught and gives false. A null publicKeyCrypto after success means the
		/// JWS path was built, which counts as true. The inner finally releases the engine before
		/// the result leaves the method.
		/// </summary>
		public bool GetCanEncrypt()
		{
			// This check sits outside the try, so its outcome is not turned into false by the
			// catch below.
			if (key == null)
			{
				sbx200jo.b(1048578, "No key provided");
			}
			try
			{
				try
				{
					PrepareCrypto(true);
					if (publicKeyCrypto != null)
					{
						return publicKeyCrypto.SupportsEncryption;
					}
					else
					{
						return true;
					}
				}
				finally
				{
					ReleaseCrypto();
				}
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Same probe as GetCanEncrypt but with PrepareCrypto(false): EC keys get ECDSA instead of
		/// ECDH, and with JSON encodings the JWS path leaves publicKeyCrypto null, which gives
		/// true.
		/// </summary>
		public bool GetCanSign()
		{
			if (key == null)
			{
				sbx200jo.b(1048578, "No key provided");
			}
			try
			{
				try
				{
					PrepareCrypto(false);
					if (publicKeyCrypto != null)
					{
						return publicKeyCrypto.SupportsSigning;
					}
					else
					{
						return true;
					}
				}
				finally
				{
					ReleaseCrypto();
				}
			}
			catch (Exception)
			{
				return false;
			}
		}

		public string GetTempPath()
		{
			string result = tempPath;
			return result;
		}

		public void SetTempPath(string value)
		{
			tempPath = value;
		}
		
		/// <summary>
		/// Reads a named setting as a string; "TempPath", matched without case, is answered here
		/// after passing through Factory.Instance.a, and every other name goes to the base class.
		/// </summary>
		protected override string cb(string A_0)
		{
			string result;
			if (SBStrUtils.__Global.StringEquals(A_0, "TempPath", true))
			{
				result = sbx200ez.Factory.Instance.a(TempPath);
			}
			else
			{
				result = base.cb(A_0);
			}
			return result;
		}

		/// <summary>
		/// Writes a named setting from a string; "TempPath" is converted through Factory.Instance.b
		/// and stored via the TempPath property, other names go to the base class.
		/// </summary>
		protected override void cc(string A_0, string A_1)
		{
			if (SBStrUtils.__Global.StringEquals(A_0, "TempPath", true))
			{
				TempPath = sbx200ez.Factory.Instance.b(A_1);
			}
			else
			{
				base.cc(A_0, A_1);
			}
		}

		[sbx200ji]
		protected string TempPath
		{
			get { return GetTempPath(); }
			set { SetTempPath(value); }
		}

		/// <summary>
		/// Creates a new function instance.
		/// </summary>
		public sbx200ez(object A_0, object A_1) : base(A_0, A_1)
		{
			// Both arguments go to the base constructor; the first is also kept as owner when it
			// is an sbx200ey.
			if (A_0 is sbx200ey)
			{
				owner = A_0 as sbx200ey;
			}

			publicKeyCrypto = null;
			jwSignature = null;
			jwKey = null;
			// Defaults: raw encodings, hash code 28932, which the JWS path maps to the 256
			// variants, empty scheme strings that ApplyScheme skips, and a validation result of 1
			// until a verify runs.
			inputEncoding = 0;
			outputEncoding = 0;
			hashAlgorithm = 28932;
			key = null;
			// Must exist before any JWS preparation, since PrepareCrypto reads its headers without
			// checking for null.
			jsonDetails = new sbx200b1();
			scheme = "";
			schemeParams = "";
			signatureValidationResult = 1;
			tempPath = "";
			sbx200k8.a().j();
		}

		/// <summary>
		/// Releases the engines, passes key and jsonDetails to sbx200jo.a, stores back what comes
		/// out, and lets the base class finish last.
		/// </summary>
		public override void cj()
		{
			ReleaseCrypto();

			object item = key;

			sbx200jo.a(ref item);

			key = item as sbx200bf;

			item = jsonDetails;

			sbx200jo.a(ref item);

			jsonDetails = item as sbx200b1;
			base.cj();
		}

		/// <summary>
		/// Registers the default factory of this function type.
		/// </summary>
		public static void RegisterDefaultCodecs()
		{
			// Passes the shared Factory.Instance to RegisterCodecs, which hands it to sbx200t.b;
			// UnregisterDefaultCodecs is the counterpart through sbx200t.a.
			RegisterCodecs(sbx200ez.Factory.Instance);
		}

		/// <summary>
		/// Unregisters the default factory of this function type.
		/// </summary>
		public static void UnregisterDefaultCodecs()
		{
			UnregisterCodecs(sbx200ez.Factory.Instance);
		}

		/// <summary>
		/// Performs the encryption with the engine using the the currently selected key and options.
		/// </summary>
		/// <returns>
		/// The encrypted form of the data provided.
		/// </returns>
		[sbx200jg("Encrypt")]
		public byte[] Encrypt(byte[] data)
		{
			// Input must be 0 or 1, so base64 input is refused here; JSON encodings reach the
			// encryption check inside PrepareCrypto(true).
			if ((inputEncoding != 1) & (inputEncoding != 0))
			{
				sbx200jo.b(1048578, "Unsupported input encoding");
			}
			// PrepareCrypto runs before the try, so if it fails this finally is not reached; the
			// next PrepareCrypto releases anything left.
			PrepareCrypto(true);
			int outputSize;
			byte[] result = null;

			try
			{
				outputSize = 0;
				// Null data is passed as length zero.
				int dataLength = (data != null) ? data.Length : 0;

				// The engine runs twice: the first call, with result still null and outputSize 0,
				// is used to learn the output size, SetLength sizes the buffer, the second call
				// fills it, and the last SetLength trims result to the length written.
				publicKeyCrypto.Encrypt(data, 0, dataLength, ref result, 0, ref outputSize);
				SBUtils.__Global.SetLength(ref result, outputSize);
				publicKeyCrypto.Encrypt(data, 0, dataLength, ref result, 0, ref outputSize);
				SBUtils.__Global.SetLength(ref result, outputSize);
			}
			finally
			{
				ReleaseCrypto();
			}

			return result;
		}

		/// <summary>
		/// Processes the file <i>filename</i> with the engine using the currently selected key and options.
		/// The input of the function is an unencrypted data file and the output is saved to a file with name <i>newFile</i>.
		/// </summary>
		[sbx200jg("EncryptFile")]
		public void EncryptFile(string filename, string newFile)
		{
			if ((inputEncoding != 1) & (inputEncoding != 0))
			{
				sbx200jo.b(1048578, "Unsupported input encoding");
			}
			// Argument checks run before the engine is built, so a bad name or a missing source
			// file fails without creating one.
			if (sbx200jo.y(filename))
			{
				sbx200jo.b(1048577, "The source filename is empty");
			}
			if (sbx200jo.y(newFile))
			{
				sbx200jo.b(1048577, "The destination filename is not set");
			}
			if (!File.Exists(filename))
			{
				sbx200jo.b(42991618, "The source file does not exist");
			}

			PrepareCrypto(true);

			try
			{
				// Both streams go to sbx200jo.a in the inner finally whether or not encryption
				// succeeds; the engine is released after that by the outer finally.
				Stream input = sbx200ki.e(filename);
				Stream output = sbx200ki.d(newFile);

				try
				{
					publicKeyCrypto.Encrypt(input, output, 0);
				}
				finally
				{
					object item = input;
					sbx200jo.a(ref item);
					input = item as Stream;
					item = output;
					sbx200jo.a(ref item);
					output = item as Stream;
				}
			}
			finally
			{
				ReleaseCrypto();
			}
		}

		/// <summary>
		/// Processes the stream with the engine using the currently selected key and options.
		/// </summary>
		[sbx200jg("EncryptStream")]
		public void EncryptStream(Stream input, Stream output)
		{
			// The caller's streams are used from their current state and are not passed to
			// sbx200jo.a, unlike EncryptFile, so the caller keeps them.
			if ((inputEncoding != 1) & (inputEncoding != 0))
			{
				sbx200jo.b(1048578, "Unsupported input encoding");
			}
			if (input == null)
			{
				sbx200jo.b(1048577, "No input stream provided");
			}
			if (output == null)
			{
				sbx200jo.b(1048577, "No output stream provided");
			}

			PrepareCrypto(true);

			try
			{
				publicKeyCrypto.Encrypt(input, output, 0);
			}
			finally
			{
				ReleaseCrypto();
			}
		}

		/// <summary>
		/// Performs the decryption with the engine using the the currently selected key and options.
		/// </summary>
		/// <param name="encryptedData">
		/// The encrypted data to be decrypted.
		/// </param>
		/// <returns>
		/// The decrypted form of the data provided.
		/// </returns>
		[sbx200jg("Decrypt")]
		public byte[] Decrypt(byte[] encryptedData)
		{
			// For decryption the check is on the output side, since the result bytes must be raw
			// (0 or 1); JSON encodings on either side take the not-implemented branch before any
			// engine is built.
			if ((outputEncoding != 1) & (outputEncoding != 0))
			{
				sbx200jo.b(1048578, "Unsupported output encoding");
			}
			if ((inputEncoding == 3) || (inputEncoding == 4) || (outputEncoding == 3) || (outputEncoding == 4))
			{
				sbx200jo.b(1048578, "Decryption is not yet implemented for JSON encoding");
			}
			// PrepareCrypto(true) also serves decryption, so EC keys get the ECDH engine here.
			PrepareCrypto(true);
			int outputSize;
			byte[] result = null;

			try
			{
				outputSize = 0;
				int dataLength = (encryptedData != null) ? encryptedData.Length : 0;

				// Same two-pass sizing as Encrypt: the first call learns the size, the second
				// fills the buffer, and the last SetLength trims it.
				publicKeyCrypto.Decrypt(encryptedData, 0, dataLength, ref result, 0, ref outputSize);
				SBUtils.__Global.SetLength(ref result, outputSize);
				publicKeyCrypto.Decrypt(encryptedData, 0, dataLength, ref result, 0, ref outputSize);
				SBUtils.__Global.SetLength(ref result, outputSize);
			}
			finally
			{
				ReleaseCrypto();
			}

			return result;
		}

		/// <summary>
		/// Processes the file <i>filename</i> with the engine using the currently selected key and options.
		/// The input of the function is an encrypted data file and the output is saved to a file with name <i>newFile</i>.
		/// </summary>
		[sbx200jg("DecryptFile")]
		public void DecryptFile(string filename, string newFile)
		{
			if ((outputEncoding != 1) & (outputEncoding != 0))
			{
				sbx200jo.b(1048578, "Unsupported output encoding");
			}
			if ((inputEncoding == 3) || (inputEncoding == 4) || (outputEncoding == 3) || (outputEncoding == 4))
			{
				sbx200jo.b(1048578, "Decryption is not yet implemented for JSON encoding");
			}
			if (sbx200jo.y(filename))
			{
				sbx200jo.b(1048577, "The source filename is empty");
			}
			if (sbx200jo.y(newFile))
			{
				sbx200jo.b(1048577, "The destination filename is not set");
			}
			if (!File.Exists(filename))
			{
				sbx200jo.b(42991618, "The source file does not exist");
			}

			PrepareCrypto(true);

			try
			{
				// As in EncryptFile, both streams go to sbx200jo.a in the inner finally before the
				// engine is released.
				Stream input = sbx200ki.e(filename);
				Stream output = sbx200ki.d(newFile);

				try
				{
					publicKeyCrypto.Decrypt(input, output, 0);
				}
				finally
				{
					object item = input;
					sbx200jo.a(ref item);
					input = item as Stream;
					item = output;
					sbx200jo.a(ref item);
					output = item as Stream;
				}
			}
			finally
			{
				ReleaseCrypto();
			}
		}

		/// <summary>
		/// Processes the stream with the engine using the currently selected key and options.
		/// </summary>
		[sbx200jg("DecryptStream")]
		public void DecryptStream(Stream input, Stream output)
		{
			// Same checks as Decrypt, plus non-null streams; the caller's streams are not passed
			// to sbx200jo.a.
			if ((outputEncoding != 1) & (outputEncoding != 0))
			{
				sbx200jo.b(1048578, "Unsupported output encoding");
			}
			if ((inputEncoding == 3) || (inputEncoding == 4) || (outputEncoding == 3) || (outputEncoding == 4))
			{
				sbx200jo.b(1048578, "Decryption is not yet implemented for JSON encoding");
			}
			if (input == null)
			{
				sbx200jo.b(1048577, "No input stream provided");
			}
			if (output == null)
			{
				sbx200jo.b(1048577, "No output stream provided");
			}

			PrepareCrypto(true);

			try
			{
				publicKeyCrypto.Decrypt(input, output, 0);
			}
			finally
			{
				ReleaseCrypto();
			}
		}

		/// <summary>
		/// Signs <i>data</i>  with the engine using the the currently selected key and options.
		/// </summary>
		/// <returns>
		/// The signature, or the JWS in compact or JSON form for JSON output encodings.
		/// </returns>
		[sbx200jg("Sign")]
		public byte[] Sign(byte[] data, bool detached)
		{
			// Only raw input (0 or 1) is accepted; the output encoding then chooses between a
			// binary detached signature (0 to 2) and JWS text (3 or 4).
			if ((inputEncoding != 1) & (inputEncoding != 0))
			{
				sbx200jo.b(1048578, "Unsupported input encoding");
			}
			PrepareCrypto(false);
			int outputSize;
			string signatureText;
			byte[] result = null;

			try
			{
				// Binary path: only detached signatures are produced, so detached must be true,
				// and SignDetached runs twice, as in Encrypt, to size and then fill result.
				if ((outputEncoding != 3) && (outputEncoding != 4))
				{
					if (!detached)
					{
						sbx200jo.b(1048578, "Only detached signatures are supported");
					}
					outputSize = 0;
					int dataLength = (data != null) ? data.Length : 0;

					publicKeyCrypto.SignDetached(data, 0, dataLength, ref result, 0, ref outputSize);
					SBUtils.__Global.SetLength(ref result, outputSize);
					publicKeyCrypto.SignDetached(data, 0, dataLength, ref result, 0, ref outputSize);
					SBUtils.__Global.SetLength(ref result, outputSize);
				}
				else
				{
					// JWS path: detached sets whether the token carries the payload, and the
					// payload is a copy of data, so later changes to the caller's array do not
					// affect it.
					jwSignature.DetachedContent = detached;

					jwSignature.Payload = SBUtils.__Global.CloneArray(data);

					// Encoding 3 gives the compact form and 4 the JSON form; either string is
					// returned as UTF-8 bytes.
					if (outputEncoding == 3)
					{
						signatureText = jwSignature.SignToCompact(jwKey);
					}
					else
					{
						signatureText = jwSignature.SignToJSON(jwKey).Text;
					}
					result = SBStrUtils.__Global.StrToUTF8(signatureText);
				}
			}
			finally
			{
				ReleaseCrypto();
			}

			return result;
		}

		/// <summary>
		/// Signs the file <i>filename</i>  with the engine using the the currently selected key and options
		/// and saves the signature to the file <i>newFile</i>.
		/// </summary>
		[sbx200jg("SignFile")]
		public void SignFile(string filename, string newFile, bool detached)
		{
			if ((inputEncoding != 1) & (inputEncoding != 0))
			{
				sbx200jo.b(1048578, "Unsupported input encoding");
			}
			if (sbx200jo.y(filename))
			{
				sbx200jo.b(1048577, "The source filename is empty");
			}
			if (sbx200jo.y(newFile))
			{
				sbx200jo.b(1048577, "The destination filename is not set");
			}
			if (!File.Exists(filename))
			{
				sbx200jo.b(42991618, "The source file does not exist");
			}
			PrepareCrypto(false);

			try
			{
				string signatureText;

				if ((outputEncoding != 3) && (outputEncoding != 4))
				{
					if (!detached)
					{
						sbx200jo.b(1048578, "Only detached signatures are supported");
					}
					// Binary path streams the file into SignDetached, so only the signature is
					// written to newFile.
					Stream input = sbx200ki.e(filename);
					Stream output = sbx200ki.d(newFile);

					try
					{
						publicKeyCrypto.SignDetached(input, output, 0);
					}
					finally
					{
						object item = input;
						sbx200jo.a(ref item);
						input = item as Stream;
						item = output;
						sbx200jo.a(ref item);
						output = item as Stream;
					}
				}
				else
				{
					jwSignature.DetachedContent = detached;

					// JWS path reads the whole rest of the file into memory as the payload, then
					// writes the UTF-8 token text to newFile; both streams go to sbx200jo.a in the
					// finally.
					Stream jsonInput = sbx200ki.e(filename);
					Stream jsonOutput = sbx200ki.d(newFile);

					try
					{
						jwSignature.Payload = SBUtils.__Global.CloneArray(SBStreams.__Global.StreamReadAllFromCurrentPosition(jsonInput));

						if (outputEncoding == 3)
						{
							signatureText = jwSignature.SignToCompact(jwKey);
						}
						else
						{
							signatureText = jwSignature.SignToJSON(jwKey).Text;
						}

						SBStreams.__Global.StreamWrite(jsonOutput, SBStrUtils.__Global.StrToUTF8(signatureText));
					}
					finally
					{
						object item = jsonInput;
						sbx200jo.a(ref item);
						jsonInput = item as Stream;
						item = jsonOutput;
						sbx200jo.a(ref item);
						jsonOutput = item as Stream;
					}
				}
			}
			finally
			{
				ReleaseCrypto();
			}
		}

		/// <summary>
		/// Signs the stream with the engine using the the currently selected key and options.
		/// </summary>
		[sbx200jg("SignStream")]
		public void SignStream(Stream input, Stream output, bool detached)
		{
			if ((inputEncoding != 1) & (inputEncoding != 0))
			{
				sbx200jo.b(1048578, "Unsupported input encoding");
			}
			if (input == null)
			{
				sbx200jo.b(1048577, "No input stream provided");
			}
			if (output == null)
			{
				sbx200jo.b(1048577, "No output stream provided");
			}

			PrepareCrypto(false);

			try
			{
				if ((outputEncoding != 3) && (outputEncoding != 4))
				{
					if (!detached)
					{
						sbx200jo.b(1048578, "Only detached signatures are supported");
					}
					publicKeyCrypto.SignDetached(input, output, 0);
				}
				else
				{
					jwSignature.DetachedContent = detached;

					// Reads input from its current position to the end into memory; the caller's
					// streams are not passed to sbx200jo.a.
					jwSignature.Payload = SBUtils.__Global.CloneArray(SBStreams.__Global.StreamReadAllFromCurrentPosition(input));

					string signatureText;
					if (outputEncoding == 3)
					{
						signatureText = jwSignature.SignToCompact(jwKey);
					}
					else
					{
						signatureText = jwSignature.SignToJSON(jwKey).Text;
					}

					SBStreams.__Global.StreamWrite(output, SBStrUtils.__Global.StrToUTF8(signatureText));
				}
			}
			finally
			{
				ReleaseCrypto();
			}
		}

		/// <summary>
		/// Verifies the signature of <i>signedData</i> with the engine using the the currently selected key and options.
		/// </summary>
		/// <returns>
		/// The restored original data.
		/// </returns>
		[sbx200jg("Verify")]
		public byte[] Verify(byte[] signedData)
		{
			// Output must be raw because the recovered payload is returned as is; only JWS input
			// (3 or 4) is handled here, and any other input encoding takes the detached-only
			// branch, leaving binary signatures to the VerifyDetached methods.
			if ((outputEncoding != 1) & (outputEncoding != 0))
			{
				sbx200jo.b(1048578, "Unsupported output encoding");
			}
			PrepareCrypto(false);
			string signatureText;
			byte[] result = null;

			try
			{
				if ((inputEncoding == 3) || (inputEncoding == 4))
				{
					// DetachedContent false makes Validate work from the token alone; the input is
					// read as UTF-8 text, and result, which briefly holds the copied input, is
					// replaced by the payload after validation.
					jwSignature.DetachedContent = false;
					result = SBUtils.__Global.CloneArray(signedData);
					signatureText = SBStrUtils.__Global.UTF8ToStr(result);
					jwSignature.Validate(signatureText, jwKey);
					// The outcome is translated into signatureValidationResult, with jsonDetails'
					// bor and bos passed by reference to sbx200mw.a.
					signatureValidationResult = sbx200mw.a(jwSignature, ref jsonDetails.bor, ref jsonDetails.bos);
					result = jwSignature.Payload;
				}
				else
				{
					sbx200jo.b(1048578, "Only detached signatures are supported");
				}
			}
			finally
			{
				ReleaseCrypto();
			}

			return result;
		}

		/// <summary>
		/// Verifies the file signature of <i>filename</i> with the engine using the currently selected key and options.
		/// </summary>
		[sbx200jg("VerifyFile")]
		public void VerifyFile(string filename, string newFile)
		{
			if ((outputEncoding != 1) & (outputEncoding != 0))
			{
				sbx200jo.b(1048578, "Unsupported output encoding");
			}
			if (sbx200jo.y(filename))
			{
				sbx200jo.b(1048577, "The source filename is empty");
			}
			if (sbx200jo.y(newFile))
			{
				sbx200jo.b(1048577, "The destination filename is not set");
			}
			if (!File.Exists(filename))
			{
				sbx200jo.b(42991618, "The source file does not exist");
			}
			PrepareCrypto(false);

			try
			{
				if ((inputEncoding == 3) || (inputEncoding == 4))
				{
					string signatureText;
					// The token file is read whole as UTF-8, and the payload obtained from the
					// token is written to newFile.
					Stream input = sbx200ki.e(filename);
					Stream output = sbx200ki.d(newFile);

					try
					{
						jwSignature.DetachedContent = false;
						signatureText = SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAllFromCurrentPosition(input));
						jwSignature.Validate(signatureText, jwKey);
						signatureValidationResult = sbx200mw.a(jwSignature, ref jsonDetails.bor, ref jsonDetails.bos);
						SBStreams.__Global.StreamWrite(output, jwSignature.Payload);
					}
					finally
					{
						object item = input;
						sbx200jo.a(ref item);
						input = item as Stream;
						item = output;
						sbx200jo.a(ref item);
						output = item as Stream;
					}
				}
				else
				{
					sbx200jo.b(1048578, "Only detached signatures are supported");
				}
			}
			finally
			{
				ReleaseCrypto();
			}
		}

		/// <summary>
		/// Verifies the signature of the stream with the engine using the the currently selected key and options.
		/// </summary>
		[sbx200jg("VerifyStream")]
		public void VerifyStream(Stream input, Stream output)
		{
			if ((outputEncoding != 1) & (outputEncoding != 0))
			{
				sbx200jo.b(1048578, "Unsupported output encoding");
			}
			if (input == null)
			{
				sbx200jo.b(1048577, "No input stream provided");
			}
			if (output == null)
			{
				sbx200jo.b(1048577, "No output stream provided");
			}

			PrepareCrypto(false);

			try
			{
				if ((inputEncoding == 3) || (inputEncoding == 4))
				{
					string signatureText;
					jwSignature.DetachedContent = false;
					// Reads the token from the caller's stream position to its end and writes the
					// recovered payload to output; the caller's streams are not passed to
					// sbx200jo.a.
					signatureText = SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAllFromCurrentPosition(input));
					jwSignature.Validate(signatureText, jwKey);
					signatureValidationResult = sbx200mw.a(jwSignature, ref jsonDetails.bor, ref jsonDetails.bos);
					SBStreams.__Global.StreamWrite(output, jwSignature.Payload);
				}
				else
				{
					sbx200jo.b(1048578, "Only detached signatures are supported");
				}
			}
			finally
			{
				ReleaseCrypto();
			}
		}

		/// <summary>
		/// Checks a separate signature against data and records the outcome only in
		/// signatureValidationResult. outputEncoding is forced to 1 while the engine is built, so
		/// only inputEncoding decides between the JWS and binary paths and base64 output is never
		/// set; the finally restores the saved value once PrepareCrypto has returned.
		/// </summary>
		[sbx200jg("VerifyDetached")]
		public void VerifyDetached(byte[] data, byte[] signature)
		{
			string signatureText;
			SBPublicKeyCrypto.TSBPublicKeyVerificationResult verificationResult;
			var savedOutputEncoding = outputEncoding;

			outputEncoding = 1;

			PrepareCrypto(false);

			try
			{
				// Binary path: a null data or signature array is passed as length zero, and input
				// encoding 2 still makes the engine read base64.
				if ((inputEncoding != 3) && (inputEncoding != 4))
				{
					verificationResult = publicKeyCrypto.VerifyDetached(data, 0, (data != null) ? (data.Length) : 0, signature, 0, (signature != null) ? (signature.Length) : 0);
					signatureValidationResult = sbx200mw.a(verificationResult);
				}
				else
				{
					// JWS path: DetachedContent true means data is supplied as the payload, and
					// the signature bytes are read as UTF-8 token text to check against it.
					jwSignature.DetachedContent = true;
					jwSignature.Payload = SBUtils.__Global.CloneArray(data);
					signatureText = SBStrUtils.__Global.UTF8ToStr(signature);
					jwSignature.Validate(signatureText, jwKey);
					signatureValidationResult = sbx200mw.a(jwSignature, ref jsonDetails.bor, ref jsonDetails.bos);
				}
			}
			finally
			{
				outputEncoding = savedOutputEncoding;
				ReleaseCrypto();
			}
		}
		
		[sbx200jg("VerifyDetachedFile")]
		public void VerifyDetachedFile(string filename, string signatureFilename)
		{
			// Both files must be named and exist before the engine is built.
			if (sbx200jo.y(filename))
			{
				sbx200jo.b(1048577, "The source filename is empty");
			}
			if (!File.Exists(filename))
			{
				sbx200jo.b(42991618, "The source file does not exist");
			}
			if (sbx200jo.y(signatureFilename))
			{
				sbx200jo.b(1048577, "No signature filename is specified");
			}
			if (!File.Exists(signatureFilename))
			{
				sbx200jo.b(42991618, "The signature file does not exist");
			}

			string signatureText;
			Stream dataStream;
			Stream rawDataStream;
			Stream signatureStream;
			Stream rawSignatureStream;

			SBPublicKeyCrypto.TSBPublicKeyVerificationResult verificationResult;
			var savedOutputEncoding = outputEncoding;
			outputEncoding = 1;
			PrepareCrypto(false);
			try
			{
				if ((inputEncoding == 3) || (inputEncoding == 4))
				{
					// JWS path reads both files whole into memory, the data as payload and the
					// signature as UTF-8 token text; both streams go to sbx200jo.a in the finally.
					dataStream = sbx200ki.e(filename);
					signatureStream = sbx200ki.e(signatureFilename);
					try
					{
						jwSignature.DetachedContent = true;
						jwSignature.Payload = SBUtils.__Global.CloneArray(SBStreams.__Global.StreamReadAllFromCurrentPosition(dataStream));
						signatureText = SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAllFromCurrentPosition(signatureStream));
						jwSignature.Validate(signatureText, jwKey);
						signatureValidationResult = sbx200mw.a(jwSignature, ref jsonDetails.bor, ref jsonDetails.bos);
					}
					finally
					{
						object item = dataStream;
						sbx200jo.a(ref item);
						dataStream = item as Stream;
						item = signatureStream;
						sbx200jo.a(ref item);
						signatureStream = item as Stream;
					}
				}
				else
				{
					// Binary path hands both file streams straight to the engine's VerifyDetached.
					rawDataStream = sbx200ki.e(filename);
					rawSignatureStream = sbx200ki.e(signatureFilename);
					try
					{
						verificationResult = publicKeyCrypto.VerifyDetached(rawDataStream, rawSignatureStream, 0, 0);
						signatureValidationResult = sbx200mw.a(verificationResult);
					}
					finally
					{
						object item = rawDataStream;
						sbx200jo.a(ref item);
						rawDataStream = item as Stream;
						item = rawSignatureStream;
						sbx200jo.a(ref item);
						rawSignatureStream = item as Stream;
					}
				}
			}
			finally
			{
				outputEncoding = savedOutputEncoding;
				ReleaseCrypto();
			}
		}

		/// <summary>
		/// Same two paths as VerifyDetachedFile, but on the caller's streams from their current
		/// positions; those streams are not passed to sbx200jo.a.
		/// </summary>
		[sbx200jg("VerifyDetachedStream")]
		public void VerifyDetachedStream(Stream input, Stream signature)
		{
			if (input == null)
			{
				sbx200jo.b(1048577, "No input stream provided");
			}
			if (signature == null)
			{
				sbx200jo.b(1048577, "No signature stream is provided");
			}
			string signatureText;
			SBPublicKeyCrypto.TSBPublicKeyVerificationResult verificationResult;
			var savedOutputEncoding = outputEncoding;
			outputEncoding = 1;
			PrepareCrypto(false);
			try
			{
				if ((inputEncoding == 3) || (inputEncoding == 4))
				{
					jwSignature.DetachedContent = true;
					jwSignature.Payload = SBUtils.__Global.CloneArray(SBStreams.__Global.StreamReadAllFromCurrentPosition(input));
					signatureText = SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAllFromCurrentPosition(signature));
					jwSignature.Validate(signatureText, jwKey);
					signatureValidationResult = sbx200mw.a(jwSignature, ref jsonDetails.bor, ref jsonDetails.bos);
				}
				else
				{
					verificationResult = publicKeyCrypto.VerifyDetached(input, signature, 0, 0);
					signatureValidationResult = sbx200mw.a(verificationResult);
				}
			}
			finally
			{
				outputEncoding = savedOutputEncoding;
				ReleaseCrypto();
			}
		}

		/// <summary>
		/// The current input encoding to be applied when using the function instance.
		/// </summary>
		[sbx200ji]
		[sbx200jl("CryptoEncodingType")]
		public int InputEncoding
		{
			get
			{
				return GetInputEncoding();
			}
			set
			{
				SetInputEncoding(value);
			}
		}

		/// <summary>
		/// The current output encoding to be applied when using the function instance.
		/// </summary>
		[sbx200jl("CryptoEncodingType")]
		[sbx200ji]
		public int OutputEncoding
		{
			get
			{
				return GetOutputEncoding();
			}
			set
			{
				SetOutputEncoding(value);
			}
		}

		public bool InputIsHash
		{
			get
			{
				return GetInputIsHash();
			}
			set
			{
				SetInputIsHash(value);
			}
		}

		public string HashAlgorithm
		{
			get
			{
				return GetHashAlgorithm();
			}
			set
			{
				SetHashAlgorithm(value);
			}
		}

		/// <summary>
		/// This object defines the key used in cryptographic operations.
		/// </summary>
		public sbx200bf Key
		{
			get
			{
				return GetKey();
			}
			set
			{
				SetKey(value);
			}
		}

		/// <summary>
		/// Read-only: callers edit the sbx200b1 created in the constructor instead of replacing it,
		/// which keeps it non-null for PrepareCrypto.
		/// </summary>
		public sbx200b1 JsonDetails
		{
			get
			{
				return GetJsonDetails();
			}
		}

		/// <summary>
		/// The cryptographic scheme: 'PKCS1', 'OAEP', 'PSS' or 'SSL3' for RSA keys, 'PKCS1' or 'Raw' for DH keys,
		/// 'ed25519', 'ed448', 'ed25519ph' or 'ed448ph' for EdDSA keys. For RSA keys and JSON encodings,
		/// 'PSS' selects the PS256/PS384/PS512 signing algorithms instead of RS256/RS384/RS512.
		/// </summary>
		public string Scheme
		{
			get
			{
				return GetScheme();
			}
			set
			{
				SetScheme(value);
			}
		}

		/// <summary>
		/// Additional scheme parameters for RSA keys as semicolon-separated name=value pairs:
		/// 'SaltSize', 'StrLabel', 'TrailerField', 'MGFAlgorithm', 'MGFHashAlgorithm', 'Scheme' and 'InputIsHash'.
		/// </summary>
		public string SchemeParams
		{
			get
			{
				return GetSchemeParams();
			}
			set
			{
				SetSchemeParams(value);
			}
		}

		/// <summary>
		/// Returns <c>True</c> if the key assigned to the current instance can encrypt, <c>False</c> otherwise.
		/// </summary>
		public bool CanEncrypt
		{
			get
			{
				return GetCanEncrypt();
			}
		}

		/// <summary>
		/// Returns <c>True</c> if the key assigned to the current instance can sign, <c>False</c> otherwise.
		/// </summary>
		public bool CanSign
		{
			get
			{
				return GetCanSign();
			}
		}

		/// <summary>
		/// Contains the value of signature validation function.
		/// </summary>
		[sbx200jl("SignatureValidity")]
		public int SignatureValidationResult
		{
			get
			{
				return GetSignatureValidationResult();
			}
		}

		/// <summary>
		/// Returns the shared factory for this type.
		/// </summary>
		public override sbx200t.lj cd()
		{
			return sbx200ez.Factory.Instance;
		}

		public static void RegisterCodecs(sbx200t.lj factory)
		{
			sbx200t.b(factory);
		}

		public static void UnregisterCodecs(sbx200t.lj factory)
		{
			sbx200t.a(factory);
		}

		/// <summary>
		/// Singleton factory: the protected constructor and static initializer make Instance the
		/// only object; ce reports sbx200ez as the produced type, cf creates an instance from the
		/// two constructor arguments, and cg and ch register or unregister the factory itself.
		/// </summary>
		public class Factory : sbx200kg.li
		{
			protected Factory()
			{
			}

			static Factory()
			{
				Instance = new sbx200ez.Factory();
			}

			public readonly static sbx200ez.Factory Instance;
			public override System.Type ce()
			{
				return typeof(sbx200ez);
			}

			public override object cf(object A_0, object A_1)
			{
				return new sbx200ez(A_0, A_1);
			}

			public override void cg()
			{
				sbx200ez.RegisterCodecs(this);
			}

			public override void ch()
			{
				sbx200ez.UnregisterCodecs(this);
			}
		}

	}
}
