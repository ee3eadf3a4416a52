/*
 * Validates the first chain in a certificate storage at a given moment with a new
 * TElX509CertificateValidator. It records the validity, the reason and the validator's log text
 * into inherited fields. The validator exists only for one ValidateChain call: it is registered
 * with elg, its lists are cleared before self.a configures it, and in the finally block it is
 * unregistered, released, and cn runs.
 */
using System;
namespace nsoftware.SecureBlackbox {
public class CertificateChainValidator : sbx200kx {
/// <summary>
/// This is non-null only while ValidateChain is running; cj and the constructor set it to null.
/// </summary>
protected SBCertValidator.TElX509CertificateValidator validator;
public CertificateChainValidator() : base() {
validator = null;
        }
public override void cj() {
validator = null;
base.cj();
        }
public void ValidateChain(SBCustomCertStorage.TElCustomCertStorage storage, System.DateTime validityMoment) {
 CertificateChainValidator self  = this;
self.ce();
int chainIndex;
SBX509.TSBCertificateValidity validity = SBX509.TSBCertificateValidity.cvChainUnvalidated;
int reason = 0;
validator = new SBCertValidator.TElX509CertificateValidator();
            try {
self.cf();
elg.a(validator);
// Clearing all lists before self.a means the run uses only what self.a adds.
validator.ClearTrustedCertificates();
validator.ClearBlockedCertificates();
validator.ClearKnownCertificates();
validator.ClearKnownCRLs();
validator.ClearKnownOCSPResponses();
self.a(validator);
validator.LookupCRLByNameIfDPNotPresent = true;
// Only chain 0 is validated; if the storage has no chains, elh, eli and elj keep their earlier
// values.
chainIndex = -1;
if((storage.ChainCount > 0)) {
chainIndex = storage.get_Chains(0);
}
if((chainIndex > -1)) {
validator.Validate(storage[chainIndex], (SBCustomCertStorage.TElCustomCertStorage)null, false, validityMoment, ref validity, ref reason);
elh = sbx200kj.a(validity);
eli = sbx200kj.q(reason);
elj = validator.InternalLogger.Log.Text;
}
            } finally {
elg.b(validator);
object obj = validator; sbx200jo.a(ref obj); validator = (SBCertValidator.TElX509CertificateValidator)obj;
self.cn();
            }
        }

}

}
