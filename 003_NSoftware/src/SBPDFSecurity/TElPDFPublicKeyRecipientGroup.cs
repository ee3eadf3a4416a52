/*
 * Holds one recipient group for PDF public-key encryption: the certificates to encrypt for and,
 * when reading, a PKCS#7 enveloped message whose recipient infos are matched against a certificate
 * storage. DecryptSessionKey finds a recipient info whose issuer and serial number match a storage
 * certificate with a private key, decrypts the whole message, and hands the plaintext to
 * ProcessDecryptedSessionKey, which loads the permissions and keeps the 20-byte decryption seed.
 * The parent security handler supplies the subfilter and crypto provider manager, so decryption
 * needs the constructor that takes a message and owner. Destroy frees the message, the recipient
 * certificates and the permissions object.
 */
using System;

using System.Runtime.CompilerServices;

using SBTypes;
using SBTypesInternal;
using SBConstants;
using SBUtils;
using SBLists;
using SBBaseClasses;

using SBRDN;
using SBX509;
using SBX509Extensions;
using SBCustomCertStorage;
using SBMessages;

using SBAlgorithmIdentifier;
using SBPKCS7Utils;
using SBPKCS7SignData;
using SBPKCS7;

using SBPDFUtils;
using SBPDFSecurityHandler;
using SBPDFPublicKeySecurityHandler;

using static SBUtils.__Global;
using static SBConstants.__Global;
using static SBX509.__Global;
using static SBPDFSecurity.__Global;

namespace SBPDFSecurity
{
	public class TElPDFPublicKeyRecipientGroup : TSBDisposableBase
	{
		internal ArrayList FRecipientCerts;
		internal TElPKCS7Message FMessage;
		internal byte[] FDecryptionSeed;
		internal TElPDFPermissions FPermissions;
		internal TElPDFPublicKeySecurityHandler FParent;
		internal byte[] FRecipientBlob;
		internal int FKeyEncryptionAlgorithm;
		
		/// <summary>
		/// Accepts only a 20- or 24-byte plaintext and returns false for any other size without
		/// touching state; 24 bytes carry the permissions at offset 20, while 20 bytes mean all
		/// permission bits are set.
		/// </summary>
		internal bool ProcessDecryptedSessionKey(byte[] Buffer, int StartIndex, int Size)
		{
			uint Permissions;
			int PermDataLen;
			bool Dummy;
			
			// extract permissions
			if ((Size != 24) && (Size != 20))
			{
				// invalid recipient blob
				Dummy = false;
				return Dummy;
			}
			
			if (Size == 24)
			{
				Permissions = BitConverter.ToUInt32(Buffer, StartIndex + 20);
			} 
			else if (Size == 20)
			{
				Permissions = UInt32.MaxValue;
			}
			else
			{
				Permissions = 0;
			}
			
			// fix permissions
			if ((FParent.FSubfilter == "adbe.pkcs7.s4") || (FParent.FSubfilter == "adbe.pkcs7.s5"))
			{
				// 128-bit encryption is used
				// The meaning of these
				// flags is shown in Table TABLE3.20 with
				// bits not mentioned in the table being
				// reserved and set to 1.
				PermDataLen = 3;
			} 
			else
			{
				// 40-bit encryption is used
				// in standard security handler which doesn't specify any
				// significance to the top 26 bits
				// should be set to 1
				PermDataLen = 2;
			}
			
			FPermissions.Load(Permissions, PermDataLen, true);
			// Both accepted layouts start with the 20-byte seed, so the first 20 bytes are copied
			// whatever the size.
			SetLength(ref FDecryptionSeed, 20);
			SBMove(Buffer, StartIndex, FDecryptionSeed, 0, 20);
			
			Dummy = true;
			return Dummy;
		}
		
		/// <summary>
		/// Stores a copy, so later changes to the caller's array do not reach the group.
		/// </summary>
		internal void SetRecipientBlob(byte[] Value)
		{
			FRecipientBlob = CloneArray(Value);
		}
		
		// protected methods
		protected internal void GenerateSeed()
		{
		}
		
		/// <summary>
		/// Returns true if any recipient info matches a storage certificate that has a private key;
		/// a null storage gives false.
		/// </summary>
		protected internal bool RecipientCertificatePresent(TElCustomCertStorage Storage)
		{
			int i;
			int j;
			bool Dummy;
			
			Dummy = false;
			if (Storage == null)
			{
				return Dummy;
			}
			for (i = 0; i <= RecipientInfoCount - 1; i++)
			{
				for (j = 0; j <= Storage.Count - 1; j++)
				{
					if (RecipientInfoMatch(i, Storage[j]) && Storage[j].PrivateKeyExists)
					{
						Dummy = true;
						break;
					}
				}
			}
			return Dummy;
		}
		
		protected internal bool DecryptSessionKey(TElCustomCertStorage Storage)
		{
			TElMessageDecryptor MsgDecryptor;
			byte[] Data;
			byte[] Output;
			int i;
			int j;
			int DataLen;
			int OutputLen;
			int Result;
			bool Decrypted;
			bool Dummy;
			
			Dummy = false;
			if (Storage == null)
			{
				return Dummy;
			}
			
			Data = null;
			Output = null;
			try
			{
				for (i = 0; i <= RecipientInfoCount - 1; i++)
				{
					Decrypted = false;
					for (j = 0; j <= Storage.Count - 1; j++)
					{
						if (RecipientInfoMatch(i, Storage[j]) && Storage[j].PrivateKeyExists)
						{
							// Only an RSA-encryption recipient paired with a certificate whose
							// PublicKeyAlgorithm is 0 is tried; other matches are skipped.
							if ((Storage[j].PublicKeyAlgorithm == 0) && CompareContent(FMessage.EnvelopedData[i].KeyEncryptionAlgorithm, SB_OID_RSAENCRYPTION))
							{
								// The first save with a zero length only reports the needed size;
								// the buffer is then sized and filled by the second call.
								DataLen = 0;
								FMessage.SaveToBuffer(ref Data, ref DataLen);
								SetLength(ref Data, DataLen);
								FMessage.SaveToBuffer(ref Data, ref DataLen);
								SetLength(ref Data, DataLen);
								// The decryptor gets the whole storage and picks the key itself,
								// so the match above only decides whether an attempt is made.
								MsgDecryptor = new TElMessageDecryptor(null);
								try
								{
									MsgDecryptor.CryptoProviderManager = FParent.FCryptoProviderManager;
									MsgDecryptor.CertStorage = Storage;
									
									// Same size-then-fill pattern: the first decrypt's result is
									// ignored and only the second decides success.
									OutputLen = 0;
									MsgDecryptor.Decrypt(Data, ref Output, ref OutputLen);
									SetLength(ref Output, OutputLen);
									
									Result = MsgDecryptor.Decrypt(Data, ref Output, ref OutputLen);
									
									// This value is read from the decryptor once it has decrypted
									// the envelope, and it overwrites any value set through
									// KeyEncryptionAlgorithm.
									if (Result == 0)
									{
										FKeyEncryptionAlgorithm = MsgDecryptor.Algorithm;
									}
								}
								finally
								{
									MsgDecryptor.Free();
								}
								
								// On success both loops stop and the result of
								// ProcessDecryptedSessionKey is returned, even if it is false; on
								// failure the next certificate is tried.
								if (Result == 0)
								{
									SetLength(ref Output, OutputLen);
									
									Dummy = ProcessDecryptedSessionKey(Output, 0, OutputLen);
									Decrypted = true;
									break;
								}
							}
						}
					}
					if (Decrypted)
					{
						break;
					}
				}
			}
			finally
			{
				// Both buffers are released even when a save or decrypt call throws.
				ReleaseArray(ref Data);
				ReleaseArray(ref Output);
			}
			
			return Dummy;
		}
		
		/// <summary>
		/// Returns the internal array itself, which stays empty until a session key has been
		/// processed.
		/// </summary>
		protected internal byte[] DecryptionSeed
		{
			get
			{
				return FDecryptionSeed;
			}
		}
		
		protected internal int GetRecipientCount()
		{
			int Dummy;
			
			Dummy = FRecipientCerts.Count;
			return Dummy;
		}
		
		/// <summary>
		/// Dereferences FMessage, so it needs a group built with a message; the default constructor
		/// leaves it null.
		/// </summary>
		protected internal int GetRecipientInfoCount()
		{
			int Dummy;
			
			Dummy = FMessage.EnvelopedData.RecipientCount;
			return Dummy;
		}
		
		// public methods

		public TElX509Certificate GetRecipient(int Index)
		{
			TElX509Certificate Dummy;
			
			Dummy = FRecipientCerts[Index] as TElX509Certificate;
			return Dummy;
		}
		
		public TElPKCS7Issuer GetRecipientInfo(int Index)
		{
			TElPKCS7Issuer Dummy;
			
			Dummy = FMessage.EnvelopedData[Index].Issuer;
			return Dummy;
		}
		
		// constructor/destructor
		public TElPDFPublicKeyRecipientGroup() : base()
		{
			FMessage = null;
			FParent = null;
			FRecipientCerts = new ArrayList();
			FPermissions = new TElPDFPermissions();
			// Default value; a successful DecryptSessionKey replaces it with the decryptor's
			// algorithm.
			FKeyEncryptionAlgorithm = 28675;
			SetLength(ref FDecryptionSeed, 0);
			SetLength(ref FRecipientBlob, 0);
			
			GenerateSeed();
		}
		
		/// <summary>
		/// Runs the default constructor first, then takes the message, which Destroy will free.
		/// </summary>
		public TElPDFPublicKeyRecipientGroup(TElPKCS7Message Msg, TElPDFPublicKeySecurityHandler Owner) : this()
		{
			FMessage = Msg;
			FParent = Owner;
			SetLength(ref FDecryptionSeed, 0);
		}
		
		public override void Destroy()
		{
			if (FMessage != null)
			{
				object o1 = FMessage;
				FreeAndNil(ref o1);
				FMessage = (TElPKCS7Message)o1;
			}
			FParent = null;
			ClearRecipients();
			object o2 = FRecipientCerts;
			FreeAndNil(ref o2);
			FRecipientCerts = (ArrayList)o2;
			object o3 = FPermissions;
			FreeAndNil(ref o3);
			FPermissions = (TElPDFPermissions)o3;
			ReleaseArray(ref FDecryptionSeed);
			ReleaseArray(ref FRecipientBlob);
			
			base.Destroy();
		}
		
		// adds recipient and returns its index.
		// certificate object may be destroyed after call
		// to this method
		public int AddRecipient(TElX509Certificate Cert)
		{
			// The group keeps its own clone and frees it in RemoveRecipient or ClearRecipients;
			// the return value is the new list index.
			TElX509Certificate Certificate = new TElX509Certificate(null);
			Cert.Clone(Certificate, true);
			
			int Dummy = FRecipientCerts.Add(Certificate);
			return Dummy;
		}
		
		public void RemoveRecipient(int Index)
		{
			if (Index >= 0 && Index < FRecipientCerts.Count)
			{
				((TElX509Certificate)FRecipientCerts[Index]).Free();
				FRecipientCerts.RemoveAt(Index);
			}
			else
			{
				// Any index outside 0 to RecipientCount - 1 raises the handler's error with the
				// bad index in the message.
				throw new EElPDFPublicKeySecurityHandlerError(720899, "Index out of bounds ({0})", Index);
			}
		}

		public void ClearRecipients()
		{
			int i;
			int stop;
			
			for (i = 0, stop = FRecipientCerts.Count - 1; i <= stop; i++)
			{
				((TElX509Certificate)FRecipientCerts[i]).Free();
				FRecipientCerts[i] = null;
			}
			FRecipientCerts.Clear();
		}

		public bool RecipientInfoMatch(int RecipientIndex, TElX509Certificate Certificate)
		{
			// A match needs both the issuer name and the serial number to agree; RecipientIndex
			// must be valid for the loaded message.
			bool Dummy = CompareRDNARBug(get_RecipientInfos(RecipientIndex).Issuer, Certificate.IssuerRDN) 
				&& SerialNumberCorresponds (Certificate, get_RecipientInfos(RecipientIndex).SerialNumber);
			return Dummy;
		}

		/// <summary>
		/// Exposed to other languages under the name Recipients; the cast with as yields null for a
		/// list item that is not a certificate.
		/// </summary>
		[IndexerName("Recipients")]
		public TElX509Certificate this[int Index]
		{
		    get
		    {
		        return GetRecipient(Index);
		    }
		}

		[SpecialName]
		public TElPKCS7Issuer get_RecipientInfos(int Index)
		{
			TElPKCS7Issuer Dummy = GetRecipientInfo(Index);
			return Dummy;
		}

		// public properties
		public int RecipientCount
		{
			get
			{
				int Dummy = GetRecipientCount();
				return Dummy;
			}
		}
		
		public int RecipientInfoCount
		{
			get
			{
				int Dummy = GetRecipientInfoCount();
				return Dummy;
			}
		}
		
		public int KeyEncryptionAlgorithm
		{
			get
			{
				return FKeyEncryptionAlgorithm;
			}
			set
			{
				FKeyEncryptionAlgorithm = value;
			}
		}
		
		public TElPDFPermissions Permissions
		{
			get
			{
				return FPermissions;
			}
		}
	}
}
