/*
 * Exposes a read-only view of a connection's security parameters, such as cipher, algorithms, key
 * sizes, authentication flags, chain validation outcome and byte counters, by forwarding each
 * property read to a wrapped ConnectionInfoCore. Every getter catches InternalException from the
 * core and rethrows it as SecureBlackboxException, so callers only see the public exception type.
 * The wrapper owns the core: Dispose releases it and clears the reference, so no property, Clone
 * or designer method should be called afterwards.
 */
using System;
namespace nsoftware.SecureBlackbox {
#region ConnectionInfo

/// <summary>
/// Besides the properties, it supports disposal, cloning through the core's own copy, and designer
/// metadata passed on from the core.
/// </summary>
public class ConnectionInfo : IDisposable, ICloneable, IDescriptiveObject {
#region Constructors and Desctructors

/// <summary>
/// Set by one of the two constructors and cleared to null only by Dispose.
/// </summary>
private ConnectionInfoCore obj;

/// <summary>
/// Starts from a fresh core, so every property reflects that core's initial state until the core is
/// populated elsewhere.
/// </summary>
public ConnectionInfo() {
obj = new ConnectionInfoCore();
}

/// <summary>
/// Adopts the given core as is rather than copying it, so this wrapper and the caller share one
/// core; Clone relies on this to wrap the duplicate it makes.
/// </summary>
internal ConnectionInfo(ConnectionInfoCore obj) {
this.obj = obj;
}

/// <summary>
/// Hands the wrapped core back to internal code; disposing this wrapper also disposes the object
/// returned here.
/// </summary>
internal ConnectionInfoCore Unwrap() {
return obj;
}

/// <summary>
/// The DefaultValue attributes on these properties are design-time and serialization hints only;
/// the value actually returned always comes from the core.
/// </summary>
[System.ComponentModel.DefaultValueAttribute(false)]
public bool AEADCipher {
get {
try {
return obj.GetAEADCipher();
}
catch(InternalException e) {
throw new SecureBlackboxException(e);
}
}
}


[System.ComponentModel.DefaultValueAttribute(0)]
public int ChainValidationDetails {
get {
try {
return obj.GetChainValidationDetails();
}
catch(InternalException e) {
throw new SecureBlackboxException(e);
}
}
}


[System.ComponentModel.DefaultValueAttribute(ChainValidities.cvtValid)]
public ChainValidities ChainValidationResult {
get {
try {
// The core's raw result is cast to ChainValidities, and the attribute marks cvtValid as the
// default.
return (ChainValidities)obj.GetChainValidationResult();
}
catch(InternalException e) {
throw new SecureBlackboxException(e);
}
}
}


[System.ComponentModel.DefaultValueAttribute("")]
public string Ciphersuite {
get {
try {
return obj.GetCiphersuite();
}
catch(InternalException e) {
throw new SecureBlackboxException(e);
}
}
}


[System.ComponentModel.DefaultValueAttribute(false)]
public bool ClientAuthenticated {
get {
try {
return obj.GetClientAuthenticated();
}
catch(InternalException e) {
throw new SecureBlackboxException(e);
}
}
}


[System.ComponentModel.DefaultValueAttribute(false)]
public bool ClientAuthRequested {
get {
try {
return obj.GetClientAuthRequested();
}
catch(InternalException e) {
throw new SecureBlackboxException(e);
}
}
}


[System.ComponentModel.DefaultValueAttribute(false)]
public bool ConnectionEstablished {
get {
try {
return obj.GetConnectionEstablished();
}
catch(InternalException e) {
throw new SecureBlackboxException(e);
}
}
}


/// <summary>
/// Unlike the other properties, this one has no DefaultValue attribute and returns whatever array
/// the core gives back.
/// </summary>
public byte[] ConnectionID {
get {
try {
return obj.GetConnectionID();
}
catch(InternalException e) {
throw new SecureBlackboxException(e);
}
}
}


[System.ComponentModel.DefaultValueAttribute("")]
public string DigestAlgorithm {
get {
try {
return obj.GetDigestAlgorithm();
}
catch(InternalException e) {
throw new SecureBlackboxException(e);
}
}
}


[System.ComponentModel.DefaultValueAttribute("")]
public string EncryptionAlgorithm {
get {
try {
return obj.GetEncryptionAlgorithm();
}
catch(InternalException e) {
throw new SecureBlackboxException(e);
}
}
}


[System.ComponentModel.DefaultValueAttribute(false)]
public bool Exportable {
get {
try {
return obj.GetExportable();
}
catch(InternalException e) {
throw new SecureBlackboxException(e);
}
}
}


[System.ComponentModel.DefaultValueAttribute("")]
public string KeyExchangeAlgorithm {
get {
try {
return obj.GetKeyExchangeAlgorithm();
}
catch(InternalException e) {
throw new SecureBlackboxException(e);
}
}
}


[System.ComponentModel.DefaultValueAttribute(0)]
public int KeyExchangeKeyBits {
get {
try {
return obj.GetKeyExchangeKeyBits();
}
catch(InternalException e) {
throw new SecureBlackboxException(e);
}
}
}


[System.ComponentModel.DefaultValueAttribute("")]
public string NamedECCurve {
get {
try {
return obj.GetNamedECCurve();
}
catch(InternalException e) {
throw new SecureBlackboxException(e);
}
}
}


[System.ComponentModel.DefaultValueAttribute(false)]
public bool PFSCipher {
get {
try {
return obj.GetPFSCipher();
}
catch(InternalException e) {
throw new SecureBlackboxException(e);
}
}
}


[System.ComponentModel.DefaultValueAttribute("")]
public string PreSharedIdentityHint {
get {
try {
return obj.GetPreSharedIdentityHint();
}
catch(InternalException e) {
throw new SecureBlackboxException(e);
}
}
}


[System.ComponentModel.DefaultValueAttribute(0)]
public int PublicKeyBits {
get {
try {
return obj.GetPublicKeyBits();
}
catch(InternalException e) {
throw new SecureBlackboxException(e);
}
}
}


[System.ComponentModel.DefaultValueAttribute(false)]
public bool ResumedSession {
get {
try {
return obj.GetResumedSession();
}
catch(InternalException e) {
throw new SecureBlackboxException(e);
}
}
}


[System.ComponentModel.DefaultValueAttribute(false)]
public bool SecureConnection {
get {
try {
return obj.GetSecureConnection();
}
catch(InternalException e) {
throw new SecureBlackboxException(e);
}
}
}


[System.ComponentModel.DefaultValueAttribute(false)]
public bool ServerAuthenticated {
get {
try {
return obj.GetServerAuthenticated();
}
catch(InternalException e) {
throw new SecureBlackboxException(e);
}
}
}


[System.ComponentModel.DefaultValueAttribute("")]
public string SignatureAlgorithm {
get {
try {
return obj.GetSignatureAlgorithm();
}
catch(InternalException e) {
throw new SecureBlackboxException(e);
}
}
}


[System.ComponentModel.DefaultValueAttribute(0)]
public int SymmetricBlockSize {
get {
try {
return obj.GetSymmetricBlockSize();
}
catch(InternalException e) {
throw new SecureBlackboxException(e);
}
}
}


[System.ComponentModel.DefaultValueAttribute(0)]
public int SymmetricKeyBits {
get {
try {
return obj.GetSymmetricKeyBits();
}
catch(InternalException e) {
throw new SecureBlackboxException(e);
}
}
}


/// <summary>
/// Counters are long so that byte totals above int range still fit.
/// </summary>
[System.ComponentModel.DefaultValueAttribute(0)]
public long TotalBytesReceived {
get {
try {
return obj.GetTotalBytesReceived();
}
catch(InternalException e) {
throw new SecureBlackboxException(e);
}
}
}


[System.ComponentModel.DefaultValueAttribute(0)]
public long TotalBytesSent {
get {
try {
return obj.GetTotalBytesSent();
}
catch(InternalException e) {
throw new SecureBlackboxException(e);
}
}
}


[System.ComponentModel.DefaultValueAttribute("")]
public string ValidationLog {
get {
try {
return obj.GetValidationLog();
}
catch(InternalException e) {
throw new SecureBlackboxException(e);
}
}
}


[System.ComponentModel.DefaultValueAttribute("")]
public string Version {
get {
try {
return obj.GetVersion();
}
catch(InternalException e) {
throw new SecureBlackboxException(e);
}
}
} 

/// <summary>
/// Disposes the core only while a reference is held, so calling Dispose a second time does nothing
/// more.
/// </summary>
public void Dispose() {
if (obj != null && obj != null)
((IDisposable)(obj)).Dispose();
// Clearing the field makes any later property read fail with a NullReferenceException, which the
// getters do not convert, because they only catch InternalException.
obj = null;
}

/// <summary>
/// The copy comes from the core's CloneObject and is wrapped with the internal constructor, so the
/// clone owns its own core and can be disposed on its own.
/// </summary>
public object Clone() {
return new ConnectionInfo((ConnectionInfoCore)obj.CloneObject());
}

#endregion


#region  UI Designer

[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
public string[] GetDescriptiveProps() {
// When the core does not implement IDescriptiveObject, the result is an empty array rather than
// null.
if ((object)obj is IDescriptiveObject){
return ((IDescriptiveObject)(object)obj).GetDescriptiveProps();
} else { 
return new string[]{};
}
}

/// <summary>
/// Short-circuits to false when the core is not an IDescriptiveObject; otherwise the core makes the
/// decision.
/// </summary>
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
public bool GetShouldSerialize() { return (object)obj is IDescriptiveObject && ((IDescriptiveObject)(object)obj).GetShouldSerialize(); }

#endregion

}
#endregion
}
