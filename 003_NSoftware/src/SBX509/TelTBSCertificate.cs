using System;

using SBBaseClasses;
using SBAlgorithmIdentifier;
using SBStringList;

namespace SBX509
{
    /// <summary>
    /// Container for public key information.
    /// </summary>
    /// <remarks>
    /// <para>TElSubjectPublicKeyInfo contains information about
    /// public key: its format, algorithm used to compute public key, and 
    /// public key data itself. Data format depends on algorithm used to compute
    /// public key.</para>
    /// </remarks>
    public class TElSubjectPublicKeyInfo : TSBDisposableBase
    {
        /// <summary>
        /// Starts with no algorithm identifier, so PublicKeyAlgorithm reports 0x7fff until one is
        /// assigned.
        /// </summary>
        public TElSubjectPublicKeyInfo()
        {
            FAlgorithm = null; /* no algorithm identifier now */
        }


        /// <summary>
        /// Frees the owned algorithm identifier before the base teardown. The FreeAndNil round trip
        /// through an object local leaves the field null, so a later Clear or Destroy skips it.
        /// </summary>
        public override void Destroy()
        {
            if (FAlgorithm != null)
            {
                object Temp = FAlgorithm;
                SBUtils.__Global.FreeAndNil( ref Temp);
                FAlgorithm = (TElAlgorithmIdentifier) Temp;
            }

            base.Destroy();
        }

        /// <summary>
        /// Clears the public key info.
        /// </summary>
        /// <remarks>
        /// Use this method to clear TElSubjectPublicKeyInfo object if you want
        /// to use it for comparison, as there's no special method for this.
        /// </remarks>
        public void Clear()
        {
            // Frees only the algorithm identifier. FRawData and FFullData keep their bytes, so
            // RawData still returns the old key data after Clear.
            if (FAlgorithm != null)
            {
                object Temp = FAlgorithm;
                SBUtils.__Global.FreeAndNil( ref Temp);
                FAlgorithm = (TElAlgorithmIdentifier) Temp;
            }
        }

        /// <summary>
        /// Returns the owned instance itself, not a copy. Callers must not free it, because Destroy
        /// and Clear free it.
        /// </summary>
        internal TElAlgorithmIdentifier GetPublicKeyAlgorithmIdentifier()
        {
            TElAlgorithmIdentifier result = FAlgorithm;
            return result;
        }

        /// <summary>
        /// Gives 0x7fff when no algorithm identifier is present, so callers can tell "unset" apart
        /// from any real Algorithm value.
        /// </summary>
        internal int GetPublicKeyAlgorithm()
        {
            int result;
            if (FAlgorithm != null)
            {
                result = FAlgorithm.Algorithm;
            }
            else
            {
                result = 0x7fff;
            }

            return result;
        }

        internal byte[] GetRawData()
        {
            byte[] result;
            result = FRawData;
            return result;
        }

        internal TElAlgorithmIdentifier FAlgorithm;
        internal byte[] FRawData;
        internal byte[] FFullData;

        /// <summary>
        /// Algorithm's OID as defined by BER (read-only).
        /// </summary>
        /// <remarks>
        /// This property gives external applications a possibility to determine
        /// in what way is public key computed.
        /// </remarks>
        public TElAlgorithmIdentifier PublicKeyAlgorithmIdentifier { get { return GetPublicKeyAlgorithmIdentifier(); } }

        /// <summary>
        /// Algorithm's OID as defined by BER (read-only).
        /// </summary>
        /// <remarks>
        /// This property gives external applications a possibility to determine
        /// in what way is public key computed.
        /// </remarks>
        public int PublicKeyAlgorithm { get { return GetPublicKeyAlgorithm(); } }

        /// <summary>
        /// Public key raw data (read-only).
        /// </summary>
        /// <remarks>
        /// This property gives external applications a possibility to get public 
        /// key raw data. Byte array, returned by this property is in format and
        /// data type, specified by PublicKeyAlgorithm property value.
        /// </remarks>
        public byte[] RawData { get { return GetRawData(); } }
    }
    /// <summary>
    /// This type contains information about certificate's TBSCertificate data.
    /// </summary>
    /// <remarks>
    /// <para>TElTBSCertificate stores all certificate's information used for certificate
    /// signing and verification.</para>
    /// </remarks>
    public class TElTBSCertificate : TSBDisposableBase
    {
        /// <summary>
        /// Stores a copy, so later changes to the caller's array do not alter the certificate. The
        /// getter returns the internal array itself, so edits to the returned array do change the
        /// stored serial.
        /// </summary>
        internal void SetSerialNumber(byte[] V)
        {
            FSerialNumber = (byte[]) SBUtils.__Global.CloneArray(V);
        }

        internal void SetIssuerUniqueID(byte[] V)
        {
            FIssuerUniqueID = (byte[]) SBUtils.__Global.CloneArray(V);
        }

        internal void SetSubjectUniqueID(byte[] V)
        {
            FSubjectUniqueID = (byte[]) SBUtils.__Global.CloneArray(V);
        }

        /// <summary>
        /// Version defaults to 3, and both validity bounds start as EmptyDateTime. The signature
        /// identifier starts null, so SignatureIdentifier can return null.
        /// </summary>
        public TElTBSCertificate() : base()
        {
            FIssuer = new TElStringList();
            FSubject = new TElStringList();
            FSubjectPublicKeyInfo = new TElSubjectPublicKeyInfo();
            FSignatureIdentifier = null;
            FVersion = 3;
            FValidity.NotBefore = SBUtils.__Global.EmptyDateTime();
            FValidity.NotAfter = SBUtils.__Global.EmptyDateTime();
        }

        /// <summary>
        /// Issuer, subject and public key info are always created in the constructor and are freed
        /// unconditionally. The signature identifier may be null, so it is checked first.
        /// </summary>
        public override void Destroy()
        {
            object Temp = FIssuer;
            SBUtils.__Global.FreeAndNil( ref Temp);
            FIssuer = (TElStringList) Temp;
            Temp = FSubject;
            SBUtils.__Global.FreeAndNil( ref Temp);
            FSubject = (TElStringList) Temp;
            Temp = FSubjectPublicKeyInfo;
            SBUtils.__Global.FreeAndNil( ref Temp);
            FSubjectPublicKeyInfo = (TElSubjectPublicKeyInfo) Temp;
            if (FSignatureIdentifier != null)
            {
                Temp = FSignatureIdentifier;
                SBUtils.__Global.FreeAndNil( ref Temp);
                FSignatureIdentifier = (TElAlgorithmIdentifier) Temp;
            }

            base.Destroy();
        }

        /// <summary>
        /// Clears the TElTBSCertificate object.
        /// </summary>
        /// <remarks>
        /// Use this method to clear TELTBSCertificate object if you want
        /// to use it for comparison, as there's no special method for this.
        /// </remarks>
        public void Clear()
        {
            // Resets the object to the constructor state in place: Version goes back to 3 and the
            // byte fields become empty arrays. The owned lists and key info keep their identity,
            // so references obtained earlier stay valid.
            FIssuer.Clear();
            FSubject.Clear();
            FVersion = 3;
            SBUtils.__Global.SetLength(ref FSerialNumber, 0);
            if (FSignatureIdentifier != null)
            {
                object Temp = FSignatureIdentifier;
                SBUtils.__Global.FreeAndNil( ref Temp);
                FSignatureIdentifier = (TElAlgorithmIdentifier) Temp;
            }

            // Validity is not reset here and keeps its last value.
            FSubjectPublicKeyInfo.Clear();
            SBUtils.__Global.SetLength(ref FIssuerUniqueID, 0);
            SBUtils.__Global.SetLength(ref FSubjectUniqueID, 0);
        }

        /// <summary>
        /// Contains certificate version.
        /// </summary>
        /// <remarks>
        /// <para>The default value is 3.</para>
        /// </remarks>
        public byte Version { get { return FVersion; } set { FVersion = value; } }

        /// <summary>
        /// Certificate's serial number array.
        /// </summary>
        /// <remarks>
        /// Serial numbers are additional identifiers of certificate and can be used
        /// along with Issuer DN to completely identify certificate.
        /// </remarks>
        public byte[] SerialNumber
        {
            get
            {
                return FSerialNumber;
            }

            set
            {
                SetSerialNumber(value);
            }
        }

        /// <summary>
        /// Signature algorithm identifier of certificate.
        /// </summary>
        /// <remarks>
        /// TElAlgorithmIdentifier object containing algorithm OID and parameters.
        /// </remarks>
        public TElAlgorithmIdentifier SignatureIdentifier { get { return FSignatureIdentifier; } }

        /// <summary>
        /// Issuer's distinguished name of certificate.
        /// </summary>
        /// <remarks>
        /// Contains a collection of distinguished name entries -- pairs
        /// (identifier, value), which uniquely identify issuer of certificate.
        /// </remarks>
        public TElStringList Issuer { get { return FIssuer; } }

        /// <summary>
        /// Subject's distinguished name of certificate.
        /// </summary>
        /// <remarks>
        /// Contains a collection of distinguished name entries -- pairs
        /// (identifier, value), which uniquely identify subject of certificate.
        /// </remarks>
        public TElStringList Subject { get { return FSubject; } }

        /// <summary>
        /// Public key information of certificate.
        /// </summary>
        /// <remarks>
        /// Contains information of subject's public key.
        /// </remarks>
        public TElSubjectPublicKeyInfo SubjectPublicKeyInfo { get { return FSubjectPublicKeyInfo; } }

        /// <summary>
        /// Issuer's unique identifier.
        /// </summary>
        /// <remarks>
        /// Unique identifier is meant to distinguish different issuer entities, which
        /// may have same name, but different keys, etc. To get further information,
        /// please refer to RFC 2459.
        /// </remarks>
        public byte[] IssuerUniqueID
        {
            get
            {
                return FIssuerUniqueID;
            }

            set
            {
                SetIssuerUniqueID(value);
            }
        }

        /// <summary>
        /// Subject's unique identifier.
        /// </summary>
        /// <remarks>
        /// Unique identifier is meant to distinguish different subject entities, which
        /// may have same name, but different keys, etc. To get further information,
        /// please refer to RFC 2459.
        /// </remarks>
        public byte[] SubjectUniqueID
        {
            get
            {
                return FSubjectUniqueID;
            }

            set
            {
                SetSubjectUniqueID(value);
            }
        }

        /// <summary>
        /// Contains TValidity structure which defines certificate's validity date/time interval.
        /// </summary>
        public TValidity Validity
        {
            // TValidity is returned by value if it is a struct, so changing the returned copy does
            // not update the certificate. Assign a whole new value through the setter instead.
            get
            {
                return FValidity;
            }

            set
            {
                FValidity = value;
            }
        }

        internal byte FVersion;
        internal byte[] FSerialNumber;
        internal TElAlgorithmIdentifier FSignatureIdentifier;
        internal TValidity FValidity;
        internal TElStringList FIssuer;
        internal TElStringList FSubject;
        internal TElSubjectPublicKeyInfo FSubjectPublicKeyInfo;
        internal byte[] FIssuerUniqueID;
        internal byte[] FSubjectUniqueID;
    }

    internal static class TSBCertificateValidityReasonElement
    {
        public static int Value = 0;
    }

    internal static class TSBCertificateValidityReason
    {
        public static int Value = 0;
    }

    internal static class TSBCertFileFormat
    {
        public static int Value = 0;
    }

    internal static class TSBX509KeyFileFormat
    {
        public static int Value = 0;
    }

    internal static class ElX509Certificate
    {
        public static TElX509Certificate Instance = null;
    }
}
