/*
 * Gives lazy, cached access to one certificate object in a key container, plus the error type this
 * storage throws. The context holds an owner storage, a container and an object ID; each access
 * acquires the object by that ID, works on it and releases it in a finally block. The certificate
 * is parsed on first request and linked to a matching key from the owner, and the object's ID
 * property is read once and cached. Invalidate clears the ID cache, and Destroy frees the cached
 * certificate.
 */
using System;
using SBUniversalKeyStorage;
using SBUniversalCertStorageCommon;
using SBASN1Tree;
using SBASN1;
using SBCryptoProv;
using SBCustomCrypto;
using SBPublicKeyCrypto;
using SBHashFunction;
using SBStringList;
using SBRandom;
using SBConstants;
using SBUtils;
using SBHelperTypes;
using SBX509;
using SBSymmetricCrypto;
using SBTypes;
using SBStrUtils;
using SBBaseClasses;

namespace SBUniversalCertStorage
{
	internal class TElUniversalCertStorageContext : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Supplies the key list (KeyCount, GetKeyID, GetKey) that GetCertificate searches to
		/// attach key material to the certificate.
		/// </summary>
		protected internal TElUniversalCertStorage FOwner;
		protected internal SBCryptoProv.TElCustomCryptoKeyContainer FContainer;
		protected internal string FObjectID;
		protected internal SBX509.TElX509Certificate FCert;
		/// <summary>
		/// Starts as an empty array, so FCertKeyIDRetrieved is what tells "not read yet" apart from
		/// "read and empty".
		/// </summary>
		protected internal byte[] FCertKeyID;
		protected internal bool FCertKeyIDRetrieved;

		/// <summary>
		/// Loads and caches the certificate on the first call; later calls return FCert without
		/// touching the container.
		/// </summary>
		protected internal SBX509.TElX509Certificate GetCertificate()
		{
			SBX509.TElX509Certificate Result = default(SBX509.TElX509Certificate);
			SBCryptoProv.TElCustomCryptoObject Val = default(SBCryptoProv.TElCustomCryptoObject);
			SBX509.TElX509Certificate Crt = default(SBX509.TElX509Certificate);
			byte[] Buf = new byte[0];
			SBStringList.TElStringList Ids = default(SBStringList.TElStringList);
			int i = 0;
			int j = 0;
			int str_idx = 0;
			int pub_idx = 0;
			int any_idx = 0;
			int i1 = 0;
			int i2 = 0;
			object Obj = null;
			SBCustomCrypto.TElKeyMaterial Key = default(SBCustomCrypto.TElKeyMaterial);
			if (FCert == null)
			{
					// A missing object raises error 152065 before anything is allocated, so
					// nothing needs freeing on that path.
					Val = FContainer.AcquireObject(FObjectID, null);
					if (Val == null)
					{
							throw new EElUniversalCertStorageError(152065, "Certificate with the provided ID not found in the storage");
					}
					try
					{
							if (!SBUtils.__Global.CompareContent(Val.ObjectType, SBCryptoProv.__Global.SB_OBJTYPE_X509CERTIFICATE))
							{
									throw new EElUniversalCertStorageError(152066, "Object is not a certificate");
							}
							Buf = Val.GetData();
							Crt = new SBX509.TElX509Certificate(null);
							try
							{
									// The provider is set before LoadFromBuffer so parsing uses
									// the container's provider.
									Crt.CryptoProvider = FContainer.CryptoProvider;
									Crt.LoadFromBuffer(Buf, 0, (Buf == null) ? 0 : ((byte[])(Buf)).Length);
									Ids = new SBStringList.TElStringList();
									try
									{
											// Ids receives the IDs of the keys the container links
											// to this certificate object.
											FContainer.ListKeys(Ids, Val.ObjectHandle, null);
											str_idx = -1;
											pub_idx = -1;
											any_idx = -1;
											i1 = Ids.Count - 1;
											i = 0;
											// Runs i from 0 to Ids.Count - 1; the outer if skips
											// the loop entirely when no keys are linked, leaving
											// all three indexes at -1.
											if (i <= i1)
											{
													i1++;
													do
													{
															// For each linked ID, scans every owner key for the
															// same ID; only public key material is considered,
															// and each index keeps its first hit.
															i2 = FOwner.KeyCount - 1;
															j = 0;
															if (j <= i2)
															{
																	i2++;
																	do
																	{
																			if (SBStrUtils.__Global.StringEquals(FOwner.GetKeyID(j), Ids[i]))
																			{
																					Key = FOwner.GetKey(j);
																					if (Key is SBPublicKeyCrypto.TElPublicKeyMaterial)
																					{
																							// str_idx marks a key with a secret part, pub_idx a
																							// key that is public only, any_idx any key with a
																							// public part.
																							if ((str_idx < 0) && (Key as SBPublicKeyCrypto.TElPublicKeyMaterial).SecretKey)
																								str_idx = j;
																							if ((pub_idx < 0) && ((Key as SBPublicKeyCrypto.TElPublicKeyMaterial).PublicKey) && !((Key as SBPublicKeyCrypto.TElPublicKeyMaterial).SecretKey))
																								pub_idx = j;
																							if ((any_idx < 0) && (Key as SBPublicKeyCrypto.TElPublicKeyMaterial).PublicKey)
																								any_idx = j;
																							// Ends the owner-key scan for the current ID once it
																							// holds a secret or public-only key plus any_idx;
																							// the outer loop still moves on to the next ID.
																							if (((str_idx >= 0) || (pub_idx >= 0)) && (any_idx >= 0))
																								break;
																					}
																			}
																			j++;
																	} while (!(j == i2));
															}
															i++;
													} while (!(i == i1));
											}
											// Prefers the secret key, then public-only, then any
											// public key; with no match the certificate gets no
											// key material. Example: linked IDs "a","b", owner key
											// 0 "b" public-only, key 1 "a" secret and public; i=0
											// gives str_idx=1 and any_idx=1, i=1 gives pub_idx=0,
											// so key 1 is attached.
											if (str_idx >= 0)
											{
													Crt.SetKeyMaterial(FOwner.GetKey(str_idx) as SBPublicKeyCrypto.TElPublicKeyMaterial);
											}
											else
											{
													if (pub_idx >= 0)
													{
															Crt.SetKeyMaterial(FOwner.GetKey(pub_idx) as SBPublicKeyCrypto.TElPublicKeyMaterial);
													}
													else
													{
															if (any_idx >= 0)
															{
																	Crt.SetKeyMaterial(FOwner.GetKey(any_idx) as SBPublicKeyCrypto.TElPublicKeyMaterial);
															}
													}
											}
									}
									finally
									{
											// FreeAndNil takes an object reference, so the list
											// goes through Obj and the null result is copied back
											// to Ids.
											Obj = Ids;
											SBUtils.__Global.FreeAndNil(ref Obj);
											Ids = (SBStringList.TElStringList)Obj;
									}
							}
							catch (System.Exception)
							{
									Obj = Crt;
									SBUtils.__Global.FreeAndNil(ref Obj);
									Crt = (SBX509.TElX509Certificate)Obj;
									throw;
							}
							// Cached only after every step succeeded.
							FCert = Crt;
					}
					finally
					{
							// Runs on both success and failure, so the acquired object is released
							// even when an error is thrown.
							FContainer.ReleaseObject(ref Val);
					}
			}
			Result = FCert;
			return Result;
		}

		/// <summary>
		/// Reads the object's ID property once, defaulting to an empty array, and caches it.
		/// </summary>
		protected internal byte[] GetCertificateKeyID()
		{
			byte[] Result = new byte[0];
			SBCryptoProv.TElCustomCryptoObject Val = default(SBCryptoProv.TElCustomCryptoObject);
			if (!FCertKeyIDRetrieved)
			{
					Val = FContainer.AcquireObject(FObjectID, null);
					if (Val == null)
					{
							throw new EElUniversalCertStorageError(152065, "Certificate with the provided ID not found in the storage");
					}
					try
					{
							try
							{
									FCertKeyID = Val.GetObjectProp(SBCryptoProv.__Global.SB_OBJPROP_ID, SBUtils.__Global.EmptyArray());
							}
							finally
							{
									// Set in a finally, so a failing GetObjectProp still marks the
									// ID as retrieved and it is not asked for again until
									// Invalidate. A missing object throws before this point, so
									// that case is retried.
									FCertKeyIDRetrieved = true;
							}
					}
					finally
					{
							FContainer.ReleaseObject(ref Val);
					}
			}
			Result = FCertKeyID;
			return Result;
		}

		/// <summary>
		/// Only the ID cache is reset; FCert is kept and just told to invalidate itself, so
		/// GetCertificate does not reload it.
		/// </summary>
		protected internal void Invalidate()
		{
			if (FCert != null)
			{
					FCert.Invalidate();
			}
			FCertKeyID = SBUtils.__Global.EmptyArray();
			FCertKeyIDRetrieved = false;
		}

		public TElUniversalCertStorageContext(TElUniversalCertStorage Owner, SBCryptoProv.TElCustomCryptoKeyContainer Container, string ObjectID)
		{
			FOwner = Owner;
			FContainer = Container;
			FObjectID = ObjectID;
			FCertKeyID = SBUtils.__Global.EmptyArray();
			FCertKeyIDRetrieved = false;
			FCert = null;
		}

		/// <summary>
		/// Frees the cached certificate, then runs the base teardown.
		/// </summary>
		public override void Destroy()
		{
			object Obj = FCert;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FCert = (SBX509.TElX509Certificate)Obj;
			base.Destroy();
		}

		/// <summary>
		/// Not cached: each call acquires the object, reads the attribute, returning Default when
		/// the container supplies it, and releases the object.
		/// </summary>
		public byte[] GetAttribute(byte[] AttrID, ref bool Protected, byte[] Default)
		{
			byte[] Result = new byte[0];
			SBCryptoProv.TElCustomCryptoObject Val = FContainer.AcquireObject(FObjectID, null);
			if (Val == null)
			{
					throw new EElUniversalCertStorageError(152065, "Certificate with the provided ID not found in the storage");
			}
			try
			{
					Result = Val.GetObjectAttribute(AttrID, ref Protected, Default);
			}
			finally
			{
					FContainer.ReleaseObject(ref Val);
			}
			return Result;
		}

		/// <summary>
		/// Writes straight through to the container on each call, with the same acquire/release
		/// pattern and the same not-found error as the reads.
		/// </summary>
		public void SetAttribute(byte[] AttrID, byte[] AttrValue, bool Protected)
		{
			SBCryptoProv.TElCustomCryptoObject Val = FContainer.AcquireObject(FObjectID, null);
			if (Val == null)
			{
					throw new EElUniversalCertStorageError(152065, "Certificate with the provided ID not found in the storage");
			}
			try
			{
					Val.SetObjectAttribute(AttrID, AttrValue, Protected);
			}
			finally
			{
					FContainer.ReleaseObject(ref Val);
			}
		}

		public string ObjectID
		{
			get
			{
				return FObjectID;
			}
		}

		/// <summary>
		/// Reading this property may hit the container and throw on first access.
		/// </summary>
		public SBX509.TElX509Certificate Certificate
		{
			get
			{
				return GetCertificate();
			}
		}

		public byte[] CertificateKeyID
		{
			get
			{
				return GetCertificateKeyID();
			}
		}
	}

	/// <summary>
	/// Storage-specific error that adds no state of its own; each constructor passes its code,
	/// message format and parameters unchanged to the key storage error.
	/// </summary>
	public class EElUniversalCertStorageError : SBUniversalKeyStorage.EElUniversalKeyStorageError
	{
		public EElUniversalCertStorageError(string AMessage) : base(AMessage)
		{
		}

		public EElUniversalCertStorageError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		public EElUniversalCertStorageError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElUniversalCertStorageError(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElUniversalCertStorageError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElUniversalCertStorageError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElUniversalCertStorageError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElUniversalCertStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElUniversalCertStorageError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElUniversalCertStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElUniversalCertStorageError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElUniversalCertStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElUniversalCertStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElUniversalCertStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElUniversalCertStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElUniversalCertStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElUniversalCertStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElUniversalCertStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElUniversalCertStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
}
