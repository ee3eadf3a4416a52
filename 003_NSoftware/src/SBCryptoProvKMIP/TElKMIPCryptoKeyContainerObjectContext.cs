/*
 * Holds the descriptive details of one KMIP object: its unique identifier, object type, key ID,
 * subject, issuer and a list of links. The constructor sets every field once, and the class then
 * exposes them only through read-only properties. The Is* predicates classify the object by its
 * type. The context owns its own links list, which Destroy releases, so Links should not be used
 * after disposal.
 */
using System;

using SBCryptoProv;
using System.Security.Cryptography.X509Certificates;
using SBPEMKeyStorage;
using SBX509;
using SBUtils;
using SBConstants;
using SBTypes;
using SBStringList;
using SBDecompressedStream;
using SBKeyStorage;
using SBRDN;
using SBASN1Tree;
using SBASN1;
using SysUtils;
using SBGostCommon;
using SBWinCertStorage;
using SBProvKeyReader;
using SBProvECC;
using SBProvSignPublicKeyAlgorithm;
using SBPublicKeyCrypto;

namespace SBCryptoProvKMIP
{
	/// <summary>
	/// Summary description for TElKMIPCryptoKeyContainerObjectContext.
	/// </summary>
	internal class TElKMIPCryptoKeyContainerObjectContext : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// The three byte arrays are stored through CloneArray. The links are assigned into a list
		/// created here, so the context keeps a different list instance from the caller's Links.
		/// </summary>
		public TElKMIPCryptoKeyContainerObjectContext(String UniqueIdentifier, TSBKMIPCryptoObjectType ObjectType, byte[] KeyID, byte[] Subject, byte[] Issuer, TElStringList Links): base()
		{
			FUniqueIdentifier = UniqueIdentifier;
			FObjectType = ObjectType;
			FKeyID = SBUtils.__Global.CloneArray(KeyID);
			FSubject = SBUtils.__Global.CloneArray(Subject);
			FIssuer = SBUtils.__Global.CloneArray(Issuer);
			FLinks = new TElStringList();
			FLinks.Assign(Links);
		}
        /// <summary>
        /// Frees the list created in the constructor. FreeAndNil takes a ref object variable, so
        /// the field goes through tempObj0 and is written back afterwards.
        /// </summary>
        public override void Destroy()
        {
            object tempObj0 = FLinks;
            SBUtils.__Global.FreeAndNil(ref tempObj0);
            FLinks = (TElStringList)tempObj0;
        }

        /// <summary>
        /// True for private, public and symmetric keys. IsAsymmetricKeyObject and
        /// IsSymmetricKeyObject split this set, and a certificate or data object returns false
        /// here.
        /// </summary>
        public bool IsKeyObject()
        {
            bool result = (FObjectType == TSBKMIPCryptoObjectType.cotPrivKey || FObjectType == TSBKMIPCryptoObjectType.cotPubKey || FObjectType == TSBKMIPCryptoObjectType.cotSymKey);
            return result;
        }

        public bool IsAsymmetricKeyObject()
        {
            bool result = (FObjectType == TSBKMIPCryptoObjectType.cotPrivKey || FObjectType == TSBKMIPCryptoObjectType.cotPubKey);
            return result;
        }

        public bool IsSymmetricKeyObject()
        {
            bool result = (FObjectType == TSBKMIPCryptoObjectType.cotSymKey);
            return result;
        }

        public bool IsCertificateObject()
        {
            bool result = (FObjectType == TSBKMIPCryptoObjectType.cotCert);
            return result;
        }

        public bool IsDataObject()
        {
            bool result = (FObjectType == TSBKMIPCryptoObjectType.cotData);
            return result;
        }

        public String UniqueIdentifier
        {
            get
            {
                return FUniqueIdentifier;
            }
        }

        public TSBKMIPCryptoObjectType ObjectType
        {
            get
            {
                return FObjectType;
            }
        }

        public byte[] KeyID
        {
            get
            {
                return FKeyID;
            }
        }

        public byte[] Subject
        {
            get
            {
                return FSubject;
            }
        }

        public byte[] Issuer
        {
            get
            {
                return FIssuer;
            }
        }

        /// <summary>
        /// Returns the owned list itself, so edits made by a caller change this context's links.
        /// </summary>
        public TElStringList Links
        {
            get
            {
                return FLinks;
            }
        }

		/// <summary>
		/// These fields are set only by the constructor within this class.
		/// </summary>
		protected internal String FUniqueIdentifier;
		protected internal TSBKMIPCryptoObjectType FObjectType;
		protected internal byte[] FKeyID;
		protected internal byte[] FSubject;
		protected internal byte[] FIssuer;
		protected internal TElStringList FLinks;
	}
}
