/*
 * Validates, deep-copies and resets the key fields of an SSH key object, branching on a numeric
 * algorithm code: 0 uses the RSA fields, 1 the DSS fields, 2 the elliptic-curve fields with a
 * curve ID, and 3 the Ed public/private pair. IsKeyValid loads the stored numbers into a temporary
 * key-material object, reads its Valid flag, and disposes it in a finally block. Copy duplicates
 * state into another instance. Clone pairs a fresh instance with Copy. Clear puts every field
 * listed in it back to empty defaults.
 */
using System;
using SBRandom;
using SBX509;
using SBUtils;
using SBConstants;
using SBCryptoProv;
using SBProviderInterface;
using SBPublicKeyCrypto;
using TypesArray = System.Collections.Generic.List<byte[]>;
using TypesDate = System.DateTime;

#region Import SecureBlackbox Namespaces
using SBSSHCommon;    
using SBSSHConstants;
using SBSymmetricCrypto;
#endregion


namespace SBSSHKeyStorage
{
	public partial class TElSSHKey : SBBaseClasses.TSBDisposableBase
    {
	/// <summary>
	/// Private keys are checked per algorithm, and any other algorithm code, including 3 and the
	/// cleared value 65535, returns false. Public keys are checked only for DSS, and every other
	/// public algorithm returns true without inspection. Only the EC branch catches exceptions, so
	/// a failure while loading RSA or DSS material propagates to the caller.
	/// </summary>
	public bool IsKeyValid()
    {
        bool result = default(bool);
        SBPublicKeyCrypto.TElRSAKeyMaterial RSAKey = default(SBPublicKeyCrypto.TElRSAKeyMaterial);
        SBPublicKeyCrypto.TElDSAKeyMaterial DSSKey = default(SBPublicKeyCrypto.TElDSAKeyMaterial);
        SBPublicKeyCrypto.TElECKeyMaterial ECKey = default(SBPublicKeyCrypto.TElECKeyMaterial);
        
        if (IsPrivate)
        {
            if (Algorithm == 0)
            {
                RSAKey = new SBPublicKeyCrypto.TElRSAKeyMaterial();
                try
                {
                	// The private RSA check loads the whole stored key blob rather than the
                	// separate RSA fields. A null blob is passed with length 0.
                	RSAKey.LoadSecret(FKeyBlob, 0, (FKeyBlob != null ? FKeyBlob.Length : 0));
                	result = RSAKey.Valid;
                }
                finally
                {
                	RSAKey.Dispose();
                }
            }
            else
            if (Algorithm == 1)
            {
                DSSKey = new SBPublicKeyCrypto.TElDSAKeyMaterial();
                try
                {
                    DSSKey.P = FDSSP;
                    DSSKey.Q = FDSSQ;
                    DSSKey.G = FDSSG;
                    DSSKey.Y = FDSSY;
                    DSSKey.X = FDSSX;
                    result = DSSKey.Valid;
                }
                finally
                {
                	DSSKey.Dispose();
                }
            }
            else
            if (Algorithm == 2)
            {
                // The EC check is wrapped in try/catch because the curve lookup and point
                // assignment can throw, for example when FCurveID is not a valid index into the
                // conversion table.
                ECKey = new SBPublicKeyCrypto.TElECKeyMaterial();
                try
                {
                    try
                    {
                        ECKey.Curve = SBSSHConstants.__Global.SSH2EllipticCurvesConversionTable[FCurveID];
                        ECKey.D = FECCD;
                        ECKey.QX = FECCQX;
                        ECKey.QY = FECCQY;
                        result = ECKey.Valid;
                    }
                    catch (Exception E)
                    {
                        // The exception is written to the dumper only when one is installed and
                        // its level is not ddlNone. In every case the key is reported invalid
                        // instead of the exception being rethrown.
                        if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone){
                            SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "SSHCommon", "SBSSHKeyStorage", "TElSSHKey", "IsKeyValid", E);
                        }
                        result = false;
                    }
                }
                finally
                {
                	ECKey.Dispose();
                }
            }
            else
            {
                result = false;
            }
		}
        else
        {
            // A public DSS key is checked without X, because a public key carries no private
            // value.
            if (Algorithm == 1)
            {
                DSSKey = new SBPublicKeyCrypto.TElDSAKeyMaterial();
                try
                {
                    DSSKey.P = FDSSP;
                    DSSKey.Q = FDSSQ;
                    DSSKey.G = FDSSG;
                    DSSKey.Y = FDSSY;
                    result = DSSKey.Valid;
                }
                finally
                {
                	DSSKey.Dispose();
                }
            }
            else
            {
                result = true;
            }
        }
        return result;
    }

	/// <summary>
	/// Dest is passed by ref, so a null argument is replaced by a new instance and the caller's
	/// variable ends up pointing to it. Only the fields of the source's own algorithm are copied,
	/// so fields of other algorithms already present in a reused Dest stay as they were.
	/// </summary>
	public virtual void  Copy(ref TElSSHKey Dest)
    {
        if (Dest == null) Dest = new TElSSHKey();
        
        Dest.FAlgorithm = FAlgorithm;
        Dest.FIsPrivate = FIsPrivate;
        Dest.FIsPublic = FIsPublic;
        Dest.FCryptoProviderManager = FCryptoProviderManager;

        if ( FAlgorithm == 0 )
        {
            // Each array is copied in two steps: Dest's array is resized to the source length,
            // then that many bytes are moved into it. A null source gives length 0, so Dest gets
            // an empty array and the move copies nothing.
            SBUtils.__Global.SetLength(ref Dest.FRSAPublicModulus, (FRSAPublicModulus != null) ? FRSAPublicModulus.Length : 0);
            SBUtils.__Global.SBMove(FRSAPublicModulus, 0, Dest.FRSAPublicModulus, 0, (FRSAPublicModulus != null) ? FRSAPublicModulus.Length : 0);
            SBUtils.__Global.SetLength(ref Dest.FRSAPublicExponent, (FRSAPublicExponent != null) ? FRSAPublicExponent.Length : 0);
            SBUtils.__Global.SBMove(FRSAPublicExponent, 0, Dest.FRSAPublicExponent, 0, (FRSAPublicExponent != null) ? FRSAPublicExponent.Length : 0);
            SBUtils.__Global.SetLength(ref Dest.FRSAPrivateExponent, (FRSAPrivateExponent != null) ? FRSAPrivateExponent.Length : 0);
            SBUtils.__Global.SBMove(FRSAPrivateExponent, 0, Dest.FRSAPrivateExponent, 0, (FRSAPrivateExponent != null) ? FRSAPrivateExponent.Length : 0);
            Dest.FRSAIQMP = SBUtils.__Global.CloneArray(FRSAIQMP);
            Dest.FRSAP = SBUtils.__Global.CloneArray(FRSAP);
            Dest.FRSAQ = SBUtils.__Global.CloneArray(FRSAQ);
		}
        else
        if ( FAlgorithm == 1 )
        {
            SBUtils.__Global.SetLength(ref Dest.FDSSP, (FDSSP != null) ? FDSSP.Length : 0);
            SBUtils.__Global.SBMove(FDSSP, 0, Dest.FDSSP, 0, (FDSSP != null) ? FDSSP.Length : 0);
            SBUtils.__Global.SetLength(ref Dest.FDSSQ, (FDSSQ != null) ? FDSSQ.Length : 0);
            SBUtils.__Global.SBMove(FDSSQ, 0, Dest.FDSSQ, 0, (FDSSQ != null) ? FDSSQ.Length : 0);
            SBUtils.__Global.SetLength(ref Dest.FDSSG, (FDSSG != null) ? FDSSG.Length : 0);
            SBUtils.__Global.SBMove(FDSSG, 0, Dest.FDSSG, 0, (FDSSG != null) ? FDSSG.Length : 0);
            SBUtils.__Global.SetLength(ref Dest.FDSSY, (FDSSY != null) ? FDSSY.Length : 0);
            SBUtils.__Global.SBMove(FDSSY, 0, Dest.FDSSY, 0, (FDSSY != null) ? FDSSY.Length : 0);
            SBUtils.__Global.SetLength(ref Dest.FDSSX, (FDSSX != null) ? FDSSX.Length : 0);
            SBUtils.__Global.SBMove(FDSSX, 0, Dest.FDSSX, 0, (FDSSX != null) ? FDSSX.Length : 0);
        }
        else if (FAlgorithm == 2)
        {
            // The curve ID must travel with the EC coordinates, because IsKeyValid uses it to pick
            // the curve.
            Dest.FCurveID = FCurveID;
            SBUtils.__Global.SetLength(ref Dest.FECCD, (FECCD != null) ? FECCD.Length : 0);
            SBUtils.__Global.SBMove(FECCD, 0, Dest.FECCD, 0, (FECCD != null) ? FECCD.Length : 0);
            SBUtils.__Global.SetLength(ref Dest.FECCQX, (FECCQX != null) ? FECCQX.Length : 0);
            SBUtils.__Global.SBMove(FECCQX, 0, Dest.FECCQX, 0, (FECCQX != null) ? FECCQX.Length : 0);
            SBUtils.__Global.SetLength(ref Dest.FECCQY, (FECCQY != null) ? FECCQY.Length : 0);
            SBUtils.__Global.SBMove(FECCQY, 0, Dest.FECCQY, 0, (FECCQY != null) ? FECCQY.Length : 0);
		}
        else if (FAlgorithm == 3)
        {
            Dest.FCurveID = FCurveID;
            Dest.FECEdPublic = SBUtils.__Global.CloneArray(FECEdPublic);
            Dest.FECEdPrivate = SBUtils.__Global.CloneArray(FECEdPrivate);
		}

        // The two key blobs are sized here, but their bytes are moved further down after the
        // certificate and key material. Nothing in between touches them, so the split does not
        // change the result.
        SBUtils.__Global.SetLength(ref Dest.FKeyBlob, (FKeyBlob != null) ? FKeyBlob.Length : 0);
        SBUtils.__Global.SetLength(ref Dest.FPublicKeyBlob, (FPublicKeyBlob != null) ? FPublicKeyBlob.Length : 0);
        
        Dest.FComment = FComment;
        Dest.FSubject = FSubject;
        Dest.FHeaders.Assign(FHeaders);
        Dest.FKeyFormat = FKeyFormat;
        // An existing certificate in Dest is reused and filled by Clone; a new one is created only
        // when Dest has none. When the source has no certificate, Dest keeps whatever it had.
        if (FCert != null)
        {
            if (Dest.FCert == null) Dest.FCert = new SBX509.TElX509Certificate((SBBaseClasses.TSBComponentBase)null);
            FCert.Clone(Dest.FCert, true);
        }

        if (FKeyMaterial != null)
        {
            // When the source has key material, it is cloned and the result is cast. If the clone
            // is not a TElPublicKeyMaterial, the cast yields null. When the source has none,
            // Dest's existing material is left in place.
            Dest.FKeyMaterial = FKeyMaterial.Clone() as SBPublicKeyCrypto.TElPublicKeyMaterial;
		}

        SBUtils.__Global.SBMove(FKeyBlob, 0, Dest.FKeyBlob, 0, (FKeyBlob != null) ? FKeyBlob.Length : 0);
        SBUtils.__Global.SBMove(FPublicKeyBlob, 0, Dest.FPublicKeyBlob, 0, (FPublicKeyBlob != null) ? FPublicKeyBlob.Length : 0);
        
        SBUtils.__Global.SetLength(ref Dest.FSSHKeyBlob, (FSSHKeyBlob != null) ? FSSHKeyBlob.Length : 0);
        SBUtils.__Global.SBMove(FSSHKeyBlob, 0, Dest.FSSHKeyBlob, 0, (FSSHKeyBlob != null) ? FSSHKeyBlob.Length : 0);
    }
    
	/// <summary>
	/// 65535 matches none of the algorithm branches. After Clear, IsKeyValid on a private key
	/// returns false, and Copy transfers no algorithm-specific arrays. Arrays are replaced with
	/// empty ones rather than null, so later length checks see 0.
	/// </summary>
	public virtual void  Clear()
    {
        FAlgorithm = 65535;
        FKeyBlob = SBUtils.__Global.EmptyArray();
        FPublicKeyBlob = SBUtils.__Global.EmptyArray();
        FIsPrivate = false;
        FIsPublic = false;
        FComment = SBUtils.__Global.EmptyArray();
        FSubject = SBUtils.__Global.EmptyArray();
        FHeaders.Clear();
        FKeyFormat = TSBSSHKeyFormat.kfOpenSSH;
        FRSAPublicExponent = SBUtils.__Global.EmptyArray();
        FRSAPrivateExponent = SBUtils.__Global.EmptyArray();
        FRSAPublicModulus = SBUtils.__Global.EmptyArray();
        FRSAIQMP = SBUtils.__Global.EmptyArray();
        FRSAP = SBUtils.__Global.EmptyArray();
        FRSAQ = SBUtils.__Global.EmptyArray();
        FDSSP = SBUtils.__Global.EmptyArray();
        FDSSQ = SBUtils.__Global.EmptyArray();
        FDSSG = SBUtils.__Global.EmptyArray();
        FDSSY = SBUtils.__Global.EmptyArray();
        FDSSX = SBUtils.__Global.EmptyArray();
        FECCD = SBUtils.__Global.EmptyArray();
        FECCQX = SBUtils.__Global.EmptyArray();
        FECCQY = SBUtils.__Global.EmptyArray();
        FECEdPublic = SBUtils.__Global.EmptyArray();
        FECEdPrivate = SBUtils.__Global.EmptyArray();
        FSSHKeyBlob = SBUtils.__Global.EmptyArray();
    }

	/// <summary>
	/// Because result is already non-null, Copy fills this new instance instead of allocating
	/// another one.
	/// </summary>
	public virtual TElSSHKey Clone()
    {
    	TElSSHKey result = new TElSSHKey();
    	Copy(ref result);
    	return result;
    }

	/// <summary>
	/// Returns a new default instance with none of this key's state copied into it.
	/// </summary>
	public virtual TElSSHKey CreateObjectInstance()
    {
    	TElSSHKey result = new TElSSHKey();
    	return result;
    }
    }
}
