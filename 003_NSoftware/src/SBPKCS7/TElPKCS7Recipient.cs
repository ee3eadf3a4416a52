/*
 * Describes one PKCS7 recipient: a version, an issuer object it creates and owns, key-encryption
 * algorithm bytes and parameters, an optional algorithm identifier, and the encrypted key. The
 * byte-array setters store the result of CloneArray, while the getters return the stored fields.
 * Destroy frees the issuer, frees the identifier only when one is held, and releases the byte
 * arrays.
 */
using SBPKCS7Utils;
using SBAlgorithmIdentifier;

namespace SBPKCS7
{
	/// <summary>
	/// Defines a recipient of a PKCS7 message.
	/// </summary>
	public class TElPKCS7Recipient : SBBaseClasses.TSBDisposableBase
	{
		internal int FVersion;

		internal TElPKCS7Issuer FIssuer;

		internal byte[] FKeyEncryptionAlgorithm;

		internal byte[] FKeyEncryptionAlgorithmParams;

		/// <summary>
		/// Null until assigned through the property. Destroy frees whatever object is held at that
		/// point, so an identifier assigned here is released together with this recipient.
		/// </summary>
		internal TElAlgorithmIdentifier FKeyEncryptionAlgorithmIdentifier;

		internal byte[] FEncryptedKey;

		internal void SetKeyEncryptionAlgorithm(byte[] V)
		{
			FKeyEncryptionAlgorithm = SBUtils.__Global.CloneArray(V);
		}

		internal void SetKeyEncryptionAlgorithmParams(byte[] V)
		{
			FKeyEncryptionAlgorithmParams = SBUtils.__Global.CloneArray(V);
		}

		internal void SetEncryptedKey(byte[] V)
		{
			FEncryptedKey = SBUtils.__Global.CloneArray(V);
		}

		/// <summary>
		/// The byte arrays stay null and FVersion stays 0 until they are set.
		/// </summary>
		public TElPKCS7Recipient() : base()
		{
			FIssuer = new TElPKCS7Issuer();
			FKeyEncryptionAlgorithmIdentifier = null;
		}

		public override void Destroy()
		{
			object temp_1 = FIssuer;
			SBUtils.__Global.FreeAndNil(ref temp_1);
			FIssuer = (TElPKCS7Issuer)temp_1;
			// Freeing is skipped when no identifier was ever assigned.
			if (FKeyEncryptionAlgorithmIdentifier != null)
			{
				object temp_2 = FKeyEncryptionAlgorithmIdentifier;
				SBUtils.__Global.FreeAndNil(ref temp_2);
				FKeyEncryptionAlgorithmIdentifier = (TElAlgorithmIdentifier)temp_2;
			}

			SBUtils.__Global.ReleaseArrays(ref FKeyEncryptionAlgorithm, ref FKeyEncryptionAlgorithmParams, ref FEncryptedKey);
			base.Destroy();
		}

		public int Version
		{
			get
			{
				return FVersion;
			}
			set
			{
				FVersion = value;
			}
		}

		public TElPKCS7Issuer Issuer
		{
			get
			{
				return FIssuer;
			}
		}

		public byte[] KeyEncryptionAlgorithm
		{
			get
			{
				return FKeyEncryptionAlgorithm;
			}
			set
			{
				SetKeyEncryptionAlgorithm(value);
			}
		}

		public byte[] KeyEncryptionAlgorithmParams
		{
			get
			{
				return FKeyEncryptionAlgorithmParams;
			}
			set
			{
				SetKeyEncryptionAlgorithmParams(value);
			}
		}

		public TElAlgorithmIdentifier KeyEncryptionAlgorithmIdentifier
		{
			get
			{
				return FKeyEncryptionAlgorithmIdentifier;
			}
			set
			{
				FKeyEncryptionAlgorithmIdentifier = value;
			}
		}

		public byte[] EncryptedKey
		{
			get
			{
				return FEncryptedKey;
			}
			set
			{
				SetEncryptedKey(value);
			}
		}
	}
}
