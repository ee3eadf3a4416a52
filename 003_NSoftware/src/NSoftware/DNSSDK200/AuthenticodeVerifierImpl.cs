/*
 * Verifies the Authenticode signatures of a file, stream or byte array and keeps the outcome in
 * fields that getters and properties read. Verify resets the earlier results and opens the input
 * with TElAuthenticodeManager. It then walks each signature: it records an
 * AuthenticodeSignatureInfo, checks the signature, optionally validates the signer chain with the
 * validator built by SetupValidator, and handles any timestamp. When the owner is an sbx200as, it
 * receives an event at each step and can turn off signature, timestamp or chain checks through
 * boolean arrays. Trust, revocation and network settings live in validationHelper and are reached
 * through pass-through accessors.
 */
using System;
using System.IO;

namespace Nsoftware.DNSSDK200
{
	public class AuthenticodeVerifierImpl : sbx200kg {
		/// <summary>
		/// Set only when the constructor's owner argument is an sbx200as. Otherwise it stays null,
		/// and each event forwarder below returns without doing anything.
		/// </summary>
		protected sbx200as owner;
		/// <summary>
		/// Holds the trust, revocation, proxy and TLS settings plus the chain result fields that
		/// the matching getters return. Verify writes each validated chain's result here, so after
		/// a run these fields show the last one written.
		/// </summary>
		protected sbx200k2 validationHelper;
		protected int actualChecksum;
		protected sbx200u certificates;
		protected sbx200ac crls;
		protected sbx200ad ocsps;
		protected byte[] inputBytes;
		protected string inputFile;
		protected Stream inputStream;
		/// <summary>
		/// signature, signatureValidationResult, signingCertificate, tsaCertificate and timestamp
		/// are reset at the start of each pass of Verify's loop. After Verify they therefore
		/// describe the last signature processed, while signatures keeps one entry per signature.
		/// </summary>
		protected AuthenticodeSignatureInfo signature;
		protected int signatureValidationResult;
		protected AuthenticodeSignatureList signatures;
		/// <summary>
		/// Set from the manager's Open; while it is false, Verify returns before any signature
		/// processing.
		/// </summary>
		protected bool signed;
		/// <summary>
		/// Set to true at the start of each Verify and cleared when a handler declines a
		/// signature's check or a checked signature's result is not 0. An unsigned input leaves it
		/// true.
		/// </summary>
		protected bool allSignaturesValid;
		protected sbx200w signingCertificate;
		protected int specifiedChecksum;
		protected sbx200w tsaCertificate;
		protected sbx200al timestamp;
		protected sbx200u usedCertificates;
		protected System.DateTime validationMoment;
		/// <summary>
		/// Defaults to 1048576 bytes (1024 × 1024) and is copied to the manager's BufferSize before
		/// the input is opened. It can be changed through the "BufferSize" config name.
		/// </summary>
		protected int bufferSize;
		protected string tempPath;
		/// <summary>
		/// Created by SetupValidator only after the input proved signed, and passed to
		/// ReleaseValidator in a finally block of Verify.
		/// </summary>
		protected SBCertValidator.TElX509CertificateValidator certValidator;
		protected string profile;
		/// <summary>
		/// Prepares the helper with cf, creates the validator, and hands it to the helper and then
		/// to its CertValidatorTuner. If any step throws, ReleaseValidator runs before the
		/// exception is rethrown, so the same teardown happens on failure.
		/// </summary>
		protected void SetupValidator() {
			AuthenticodeVerifierImpl self = this;
			try {
				validationHelper.cf();
				certValidator = new SBCertValidator.TElX509CertificateValidator();
				validationHelper.a(certValidator);
				validationHelper.CertValidatorTuner.a(certValidator);
			}catch(Exception) {
				self.ReleaseValidator();
				throw;
			}
		} 
		
		/// <summary>
		/// Calls the tuner's b with the current validator before the validator field goes through
		/// sbx200jo.a, then calls the helper's cn. It runs from SetupValidator on failure, from
		/// Verify's finally block and from cj, so it can run again after an earlier call.
		/// </summary>
		protected void ReleaseValidator() {
			validationHelper.CertValidatorTuner.b(certValidator);
			object temp = certValidator;
			sbx200jo.a(ref temp);
			certValidator = (SBCertValidator.TElX509CertificateValidator)temp;
			validationHelper.cn();
		} 
		
		/// <summary>
		/// The forwarders below turn library subject and issuer objects into DN strings with
		/// SaveToDNString and pass serial numbers and key identifiers unchanged. Each returns at
		/// once when there is no owner.
		/// </summary>
		protected void OnChainValidated(SBRDN.TElRelativeDistinguishedName subject, int validationResult, int validationDetails) {
			if (owner == null) {
				return;
			}
			
			owner.FireChainValidated(subject.SaveToDNString(), validationResult, validationDetails);
		} 
		
		protected void OnSignatureValidated(SBPKCS7Utils.TElPKCS7Issuer issuer, int validationResult) {
			if (owner == null) {
				return;
			}
			
			owner.FireSignatureValidated(issuer.Issuer.SaveToDNString(), issuer.SerialNumber, issuer.SubjectKeyIdentifier, validationResult);
		} 
		
		protected void OnTimestampValidated(SBPKCS7Utils.TElPKCS7Issuer issuer, System.DateTime signingTime, int validationResult) {
			if (owner != null) {
				// The signing time is turned into a string by sbx200jo.d, and the last two
				// arguments are passed as 0.
				owner.FireTimestampValidated(issuer.Issuer.SaveToDNString(), issuer.SerialNumber, issuer.SubjectKeyIdentifier, sbx200jo.d(signingTime), validationResult, 0, 0);
			}
		} 
		
		/// <summary>
		/// Subscribed to the helper's OnTLSCertValidate in the constructor. The accept array passes
		/// through unchanged, so the owner's handler writes its decision into the array the helper
		/// supplied.
		/// </summary>
		protected void HandleTLSCertValidate(string serverHost, string serverIP, bool[] accept) {
			if (owner != null) {
				owner.FireTLSCertValidate(serverHost, serverIP, accept);
			}
		} 
		
		/// <summary>
		/// The ref flags go to the owner as bool arrays built by sbx200jo.b and are read back with
		/// sbx200jo.a. A handler that changes an element therefore changes whether Verify checks
		/// this signature and its chain. Without an owner, both flags keep the true values Verify
		/// set.
		/// </summary>
		protected void OnSignatureFound(SBPKCS7Utils.TElPKCS7Issuer issuer, bool certFound, ref bool validateSignature, ref bool validateChain) {
			if (owner == null) {
				return;
			}
			
			bool[] validateSignatureBox = sbx200jo.b(validateSignature);
			bool[] validateChainBox = sbx200jo.b(validateChain);
			owner.FireSignatureFound(issuer.Issuer.SaveToDNString(), issuer.SerialNumber, issuer.SubjectKeyIdentifier, certFound, validateSignatureBox, validateChainBox);
			validateSignature = sbx200jo.a(validateSignatureBox);
			validateChain = sbx200jo.a(validateChainBox);
		} 
		
		/// <summary>
		/// Same array round trip as OnSignatureFound, but for a timestamp. Verify treats the first
		/// flag as the decision to process the timestamp at all.
		/// </summary>
		protected void OnTimestampFound(SBPKCS7Utils.TElPKCS7Issuer issuer, bool certFound, ref bool validateTimestamp, ref bool validateChain) {
			if (owner == null) {
				return;
			}
			
			bool[] validateTimestampBox = sbx200jo.b(validateTimestamp);
			bool[] validateChainBox = sbx200jo.b(validateChain);
			owner.FireTimestampFound(issuer.Issuer.SaveToDNString(), issuer.SerialNumber, issuer.SubjectKeyIdentifier, certFound, validateTimestampBox, validateChainBox);
			validateTimestamp = sbx200jo.a(validateTimestampBox);
			validateChain = sbx200jo.a(validateChainBox);
		} 
		
		/// <summary>
		/// Names the helper recognises are answered by the helper first, so a matching helper name
		/// would hide the local BufferSize and TempPath entries. Those two are matched by
		/// StringEquals with its third argument true, and any other name goes to the base class.
		/// </summary>
		protected override string cb(string name) {
			string result;
			if (validationHelper.ck(name)) {
				result = validationHelper.cl(name);
			}else if (SBStrUtils.__Global.StringEquals(name, "BufferSize", true)) {
				result = AuthenticodeVerifierImpl.Descriptor.Instance.a((long)(bufferSize));
			}else if (SBStrUtils.__Global.StringEquals(name, "TempPath", true)) {
				result = AuthenticodeVerifierImpl.Descriptor.Instance.a(tempPath);
			}else {
				result = base.cb(name);
			} 
			return result;
		}
		
		/// <summary>
		/// Setter counterpart of cb with the same lookup order. For BufferSize, the current value
		/// is passed along with the new text to the Descriptor's conversion.
		/// </summary>
		protected override void cc(string name, string value) {
			if (validationHelper.ck(name)) {
				validationHelper.cm(name, value);
			}else if (SBStrUtils.__Global.StringEquals(name, "BufferSize", true)) {
				bufferSize = AuthenticodeVerifierImpl.Descriptor.Instance.a(value, bufferSize);
			}else if (SBStrUtils.__Global.StringEquals(name, "TempPath", true)) {
				tempPath = AuthenticodeVerifierImpl.Descriptor.Instance.b(value);
			}else {
				base.cc(name, value);
			} 
		} 
		
		/// <summary>
		/// Builds the collections, the helper and the timestamp holder, and subscribes the TLS
		/// callback before any setting can reach the helper. Results start at 0, false, null or
		/// empty strings, except signatureValidationResult, which starts at 1 like the
		/// per-signature reset in Verify.
		/// </summary>
		public AuthenticodeVerifierImpl(object owner, object parameter) : base (owner, parameter) {
			if (owner is sbx200as) {
				this.owner = (sbx200as)(owner);
			} 
			validationHelper = new sbx200k2();
			validationHelper.OnTLSCertValidate += new sbx200k6(this.HandleTLSCertValidate);
			actualChecksum = 0;
			certificates = new sbx200u();
			crls = new sbx200ac();
			ocsps = new sbx200ad();
			inputFile = "";
			inputStream = null;
			signature = null;
			signatures = new AuthenticodeSignatureList();
			signatureValidationResult = 1;
			signed = false;
			allSignaturesValid = false;
			signingCertificate = null;
			specifiedChecksum = 0;
			tsaCertificate = null;
			timestamp = new sbx200al();
			usedCertificates = new sbx200u();
			validationMoment = sbx200jo.g();
			bufferSize = 1048576;
			tempPath = "";
			profile = "";
			sbx200k8.a().j();
		} 
		
		/// <summary>
		/// ReleaseValidator runs first because it still uses validationHelper, which goes through
		/// sbx200jo.a near the end. Then the timestamp, collections, certificates and helper each
		/// pass through sbx200jo.a with the result written back, and base.cj runs last.
		/// </summary>
		public override void cj() {
			AuthenticodeVerifierImpl self = this;
			self.ReleaseValidator();
			object temp = timestamp;
			sbx200jo.a(ref temp);
			timestamp = (sbx200al)temp;
			temp = certificates;
			sbx200jo.a(ref temp);
			certificates = (sbx200u)temp;
			temp = crls;
			sbx200jo.a(ref temp);
			crls = (sbx200ac)temp;
			temp = ocsps;
			sbx200jo.a(ref temp);
			ocsps = (sbx200ad)temp;
			temp = signatures;
			sbx200jo.a(ref temp);
			signatures = (AuthenticodeSignatureList)temp;
			temp = signingCertificate;
			sbx200jo.a(ref temp);
			signingCertificate = (sbx200w)temp;
			temp = tsaCertificate;
			sbx200jo.a(ref temp);
			tsaCertificate = (sbx200w)temp;
			temp = usedCertificates;
			sbx200jo.a(ref temp);
			usedCertificates = (sbx200u)temp;
			temp = validationHelper;
			sbx200jo.a(ref temp);
			validationHelper = (sbx200k2)temp;
			base.cj();
		}
		
		public static void Detach() {
			AuthenticodeVerifierImpl.DetachDescriptor(AuthenticodeVerifierImpl.Descriptor.Instance);
		}
		
		public static void Attach() {
			AuthenticodeVerifierImpl.AttachDescriptor(AuthenticodeVerifierImpl.Descriptor.Instance);
		}
		
		/// <summary>
		/// The three checks call sbx200jo.b with the code and message shown: for missing input, for
		/// both a file and a stream, and for a named file that does not exist. The previous run's
		/// lists, certificate collections, checksums and flags are then cleared before opening, so
		/// a failed open does not leave old signatures visible.
		/// </summary>
		public void Verify() {
			AuthenticodeVerifierImpl self = this;
			if (sbx200jo.y(inputFile) && inputStream == null && (((inputBytes == null ? 0 : ((System.Array)(inputBytes)).Length) == 0))) {sbx200jo.b(1048578, "Neither input filename nor an input stream have been provided");};
			if (!sbx200jo.y(inputFile) && !(inputStream == null)) {sbx200jo.b(1048578, "Either input filename or input stream should be specified, but not both");};
			if (!sbx200jo.y(inputFile) && !File.Exists(inputFile)) {sbx200jo.b(28311553, "The input file does not exist");};
			allSignaturesValid = true;
			actualChecksum = 0;
			certificates.Clear();
			crls.Clear();
			ocsps.Clear();
			signatures.Clear();
			signature = null;
			signed = false;
			specifiedChecksum = 0;
			usedCertificates.Clear();
			object temp = signingCertificate;
			sbx200jo.a(ref temp);
			signingCertificate = (sbx200w)temp;
			temp = tsaCertificate;
			sbx200jo.a(ref temp);
			tsaCertificate = (sbx200w)temp;
			timestamp.s();
			// With no file name, stream is the caller's inputStream if set, otherwise the result
			// of sbx200ki.b on inputBytes. With a file name it stays null and the manager opens
			// the file itself.
			Stream stream = null;
			if (sbx200jo.y(inputFile))
			{
				if (inputStream == null)
				{
					stream = sbx200ki.b(inputBytes);
				}else {
					stream = inputStream;
				} 
			} 
			try {
				SBAuthenticode.TElAuthenticodeManager manager = new SBAuthenticode.TElAuthenticodeManager();
				try {
					manager.BufferSize = bufferSize;
					try {
						// Open's result becomes the signed flag. An exception from either Open
						// call is passed to sbx200ki.a instead of leaving this block directly.
						if (!sbx200jo.y(inputFile))
						{
							signed = manager.Open(inputFile);
						}else {
							signed = manager.Open(stream);
						} 
					}catch(Exception ex) {
						sbx200ki.a(ex);
					}
					try {
						// The checksums are read before the signed test, so they are reported for
						// unsigned inputs as well.
						actualChecksum = (int)(manager.ActualChecksum);
						specifiedChecksum = (int)(manager.SpecifiedChecksum);
						self.a(((int)(0)), "AuthenticodeVerifier.Manager", manager);
						// Returning here still runs the outer finally blocks, so the manager is
						// closed and a stream built from inputBytes is handled. SetupValidator has
						// not run yet, and its release block is not reached either.
						if (!signed) {
							return;
						} 
						self.SetupValidator();
						try {
							// Walks index 0 through SignatureCount - 1. lastIndex is raised by one
							// and the do-while stops when index equals it. Example: a count of 3
							// gives lastIndex 2, then 3, with passes for 0, 1 and 2. A count of 0
							// gives lastIndex -1, and the body is skipped.
							int lastIndex = manager.SignatureCount - 1;
							int index = 0;
							if (index <= lastIndex)
							{
								lastIndex++;
								do {
									// Clears the per-signature results so that values from the
									// previous signature cannot be reported for this one.
									temp = signingCertificate;
									sbx200jo.a(ref temp);
									signingCertificate = (sbx200w)temp;
									temp = tsaCertificate;
									sbx200jo.a(ref temp);
									tsaCertificate = (sbx200w)temp;
									timestamp.s();
									validationHelper.ce();
									signature = null;
									signatureValidationResult = 1;
									SBAuthenticode.TElAuthenticodeSignature authSignature;
									authSignature = manager[index];
									self.a(((int)(0)), "AuthenticodeVerifier.Signature", authSignature);
									// certificates is cleared only at the start of Verify. Here
									// each signature's embedded certificates are passed with it to
									// sbx200kk.a.
									sbx200kk.a(((SBCustomCertStorage.TElCustomCertStorage)authSignature.Certificates), certificates, ((bool)(false)));
									// Both flags start true, so without an owner, or with a
									// handler that leaves them alone, the signature and its chain
									// are checked.
									bool validateSignature = ((bool)(true));
									bool validateChain = ((bool)(true));
									self.OnSignatureFound(authSignature.Signer, !(authSignature.SigningCertificate == null), ref validateSignature, ref validateChain);
									AuthenticodeSignatureInfo signatureInfo = new AuthenticodeSignatureInfo();
									// If LoadFrom throws, the new info object goes through
									// sbx200jo.a before the rethrow, so it never reaches the list.
									try {
										signatureInfo.LoadFrom(authSignature);
									}catch(Exception) {
										temp = signatureInfo;
										sbx200jo.a(ref temp);
										signatureInfo = (AuthenticodeSignatureInfo)temp;
										throw;
									}
									signatures.d(signatureInfo);
									// The entry just given to signatures.d is read back as the
									// last list item and becomes the current signature. Its chain
									// and timestamp fields are filled in below.
									signature = signatures.GetItem(signatures.Count - 1);
									// A declined signature marks the run as not all valid and
									// skips the chain and timestamp handling for it too.
									// signatureValidationResult stays at 1 in that case.
									if (validateSignature == ((bool)(false))) {
										allSignaturesValid = ((bool)(false));
									}else {
										signatureValidationResult = sbx200me.a(authSignature.Validity);
										if (authSignature.SigningCertificate != null)
										{
											signingCertificate = new sbx200w();
											// The signing certificate is cloned into the native
											// certificate of a new sbx200w rather than kept as the
											// manager's object.
											authSignature.SigningCertificate.Clone(((SBX509.TElX509Certificate)signingCertificate.NativeCertificate), ((bool)(false)));
										} 
										self.OnSignatureValidated(authSignature.Signer, signatureValidationResult);
										if (signatureValidationResult != (int)0)
										{
											allSignaturesValid = ((bool)(false));
										} 
										// Chain validation needs both the handler's consent and a
										// signing certificate inside the signature.
										if (validateChain == ((bool)(true)) && !(authSignature.SigningCertificate == null))
										{
											self.a(((int)(0)), "AuthenticodeVerifier.BeforeSignatureChainValidate.Validator", certValidator);
											System.DateTime validationTime;
											// The time is chosen in this order: validationMoment
											// when sbx200jo.e returns false for it, then the
											// signing time of a timestamp whose Validity is 1,
											// otherwise the current UTC time. So when the moment
											// is not used, a valid timestamp moves the check to
											// the time it records instead of now.
											if (!sbx200jo.e(validationMoment))
											{
												validationTime = validationMoment;
											}else if (!(authSignature.Timestamp == null) && (int)authSignature.Timestamp.Validity == 1)
											{
												validationTime = authSignature.Timestamp.SigningTime;
											}else {
												validationTime = SBUtils.__Global.UTCNow();
											} 
											// validity and reason start at cvChainUnvalidated and
											// 0 and are filled by Validate through ref. sbx200kj.a
											// and sbx200kj.q map them to the integers stored in
											// the helper and then copied into the current
											// signature.
											SBX509.TSBCertificateValidity validity = SBX509.TSBCertificateValidity.cvChainUnvalidated;
											int reason = 0;
											certValidator.Validate(authSignature.SigningCertificate, ((SBCustomCertStorage.TElCustomCertStorage)authSignature.Certificates), ((bool)(false)), validationTime, ref validity, ref reason);
											validationHelper.ChainValidationResult = sbx200kj.a(validity);
											validationHelper.ChainValidationDetails = sbx200kj.q(reason);
											validationHelper.ValidationLog = certValidator.InternalLogger.Log.Text;
											signature.chainValidationResult = validationHelper.ChainValidationResult;
											signature.chainValidationDetails = validationHelper.ChainValidationDetails;
											signature.validationLog = validationHelper.ValidationLog;
											// The validator's used certificates go to sbx200kk.a
											// together with usedCertificates, which is cleared
											// only at the start of Verify.
											sbx200kk.a(((SBCustomCertStorage.TElCustomCertStorage)certValidator.UsedCertificates), usedCertificates, ((bool)(false)));
											self.OnChainValidated(authSignature.SigningCertificate.SubjectRDN, validationHelper.ChainValidationResult, validationHelper.ChainValidationDetails);
										}
										// Timestamp handling runs whenever the signature itself
										// was checked, whether or not its chain was validated.
										if (!(authSignature.Timestamp == null))
										{
											self.a(((int)(0)), "AuthenticodeVerifier.Timestamp", authSignature.Timestamp);
											// The flags are reused for the timestamp and set back
											// to true, so the choices made for the signature do
											// not carry over.
											validateSignature = ((bool)(true));
											validateChain = ((bool)(true));
											self.OnTimestampFound(authSignature.Timestamp.Signer, !(authSignature.Timestamp.SigningCertificate == null), ref validateSignature, ref validateChain);
											if (validateSignature == ((bool)(true)))
											{
												timestamp.HashAlgorithm = sbx200kj.d(authSignature.Timestamp.SignatureDigestAlgorithm);
												timestamp.a(authSignature.Timestamp.SigningTime);
												// The library's timestamp type is stored one higher,
												// so the library's first value (0) is reported as 1.
												timestamp.TimestampType = (int)authSignature.Timestamp.TimestampType + 1;
												timestamp.ValidationResult = sbx200me.a(authSignature.Timestamp.Validity);
												timestamp.ValidationResult = sbx200me.a(authSignature.Timestamp.Validity);
												// validatedSigningTime is set only when the
												// timestamp's Validity is 1; otherwise it keeps the
												// value from Reset.
												if ((int)authSignature.Timestamp.Validity == 1)
												{
													signature.validatedSigningTime = authSignature.Timestamp.SigningTime;
												} 
												// tsaCertificate stays null when the timestamp
												// carries no signing certificate, and Timestamped
												// then reports false even though a timestamp was
												// found.
												if (authSignature.Timestamp.SigningCertificate != null) 
												{
													tsaCertificate = new sbx200w();
													authSignature.Timestamp.SigningCertificate.Clone(((SBX509.TElX509Certificate)tsaCertificate.NativeCertificate), ((bool)(false)));
												} 
												self.OnTimestampValidated(authSignature.Timestamp.Signer, authSignature.Timestamp.SigningTime, timestamp.ValidationResult);
												// The timestamp's chain is checked at the
												// timestamp's own signing time against the
												// signature's certificate store. Here validity and
												// reason stay local to this block.
												if (validateChain == ((bool)(true)) && authSignature.Timestamp.SigningCertificate != null) 
												{
													self.a(((int)(0)), "AuthenticodeVerifier.BeforeTimestampChainValidate.Validator", certValidator);
													SBX509.TSBCertificateValidity validity = SBX509.TSBCertificateValidity.cvChainUnvalidated;
													int reason = 0;
													certValidator.Validate(authSignature.Timestamp.SigningCertificate, ((SBCustomCertStorage.TElCustomCertStorage)authSignature.Certificates), ((bool)(false)), authSignature.Timestamp.SigningTime, ref validity, ref reason);
												}
											}  
										}
									}  
									index++;
								}while (index != lastIndex) ;
							} 
						}finally {
							// These finally blocks unwind in order, also when an exception leaves
							// the loop: release the validator, close the manager, pass the manager
							// to sbx200jo.a, then handle the stream.
							self.ReleaseValidator();
						} 
					}finally {
						manager.Close();
					} 
				}finally {
					temp = manager;
					sbx200jo.a(ref temp);
					manager = (SBAuthenticode.TElAuthenticodeManager)temp;
				} 
			}finally {
				// Only a stream built here from inputBytes goes through sbx200jo.a. The caller's
				// inputStream is left alone, and with a file input, stream is null.
				if (!(stream == null) && stream != inputStream) {
					temp = stream;
					sbx200jo.a(ref temp);
					stream = (Stream)temp;
					stream = null;
				}
			} 
		} 
		
		public int GetActualChecksum() {
			int result = actualChecksum;
			return result;
		} 
		
		public sbx200u GetBlockedCertificates() {
			sbx200u result = validationHelper.BlockedCertificates;
			return result;
		} 
		
		public sbx200u GetCertificates() {
			sbx200u result = certificates;
			return result;
		} 
		
		/// <summary>
		/// The chain results and log come from the helper, so they show the last chain written in
		/// Verify. Each signature keeps its own copy of these values.
		/// </summary>
		public int GetChainValidationDetails() {
			int result = validationHelper.ChainValidationDetails;
			return result;
		} 
		
		public int GetChainValidationResult() {
			int result = validationHelper.ChainValidationResult;
			return result;
		} 
		
		public string GetValidationLog() {
			string result = validationHelper.ValidationLog;
			return result;
		} 
		
		public byte[] GetInputBytes() {
			byte[] result = inputBytes;
			return result;
		} 
		
		public string GetInputFile() {
			string result = inputFile;
			return result;
		} 
		
		public Stream GetInputStream() {
			Stream result = inputStream;
			return result;
		} 
		
		public sbx200u GetKnownCertificates() {
			sbx200u result = validationHelper.KnownCertificates;
			return result;
		} 
		
		public sbx200ac GetKnownCRLs() {
			sbx200ac result = validationHelper.KnownCRLs;
			return result;
		} 
		
		public sbx200ad GetKnownOCSPs() {
			sbx200ad result = validationHelper.KnownOCSPs;
			return result;
		} 
		
		public AuthenticodeSignatureInfo GetSignature() {
			AuthenticodeSignatureInfo result = signature;
			return result;
		} 
		
		public AuthenticodeSignatureList GetSignatures() {
			AuthenticodeSignatureList result = signatures;
			return result;
		} 
		
		public int GetSignatureValidationResult() {
			int result = signatureValidationResult;
			return result;
		} 
		
		public bool GetSigned() {
			bool result = signed;
			return result;
		} 
		
		public bool GetAllSignaturesValid() {
			bool result = allSignaturesValid;
			return result;
		} 
		
		public sbx200w GetSigningCertificate() {
			sbx200w result = signingCertificate;
			return result;
		} 
		
		public int GetSpecifiedChecksum() {
			int result = specifiedChecksum;
			return result;
		} 
		
		public sbx200u GetTrustedCertificates() {
			sbx200u result = validationHelper.TrustedCertificates;
			return result;
		} 
		
		public sbx200w GetTSACertificate() {
			sbx200w result = tsaCertificate;
			return result;
		} 
		
		/// <summary>
		/// Derived from tsaCertificate, so it reflects only the last signature processed. It is
		/// true only when that signature's timestamp was processed and carried a signing
		/// certificate.
		/// </summary>
		public bool GetTimestamped() {
			bool result = !(tsaCertificate == null);
			return result;
		} 
		
		public sbx200al GetTimestamp() {
			sbx200al result = timestamp;
			return result;
		} 
		
		public sbx200u GetUsedCertificates() {
			sbx200u result = usedCertificates;
			return result;
		} 
		
		public string GetValidationMoment() {
			string result = sbx200jo.d(validationMoment);
			return result;
		} 
		
		public sbx200ae GetProxy() {
			sbx200ae result = validationHelper.Proxy;
			return result;
		} 
		
		public sbx200af GetSocketSettings() {
			sbx200af result = validationHelper.SocketSettings;
			return result;
		} 
		
		public sbx200ag GetTLSSettings() {
			sbx200ag result = validationHelper.TLSSettings;
			return result;
		} 
		
		public sbx200u GetTLSClientChain() {
			sbx200u result = validationHelper.TLSClientChain;
			return result;
		} 
		
		public sbx200u GetTLSServerChain() {
			sbx200u result = validationHelper.TLSServerChain;
			return result;
		} 
		
		public int GetRevocationCheck() {
			int result = validationHelper.RevocationCheck;
			return result;
		} 
		
		public bool GetOfflineMode() {
			bool result = validationHelper.OfflineMode;
			return result;
		} 
		
		public bool GetIgnoreChainValidationErrors() {
			bool result = validationHelper.IgnoreChainValidationErrors;
			return result;
		} 
		
		/// <summary>
		/// Reads from the current signature, which is the last one Verify processed. Returns ""
		/// when there is none, as before Verify or for an unsigned input.
		/// </summary>
		public string GetClaimedSigningTime() {
			string result;
			if (!(signature == null)) {
				result = sbx200jo.d(signature.claimedSigningTime);
			}else {
				result = "";
			} 
			return result;
		} 
		
		/// <summary>
		/// Same as GetClaimedSigningTime, but for the time set only by a timestamp whose Validity
		/// is 1.
		/// </summary>
		public string GetValidatedSigningTime() {
			string result;
			if (!(signature == null)) {
				result = sbx200jo.d(signature.validatedSigningTime);
			}else {
				result = "";
			} 
			return result;
		} 
		
		public sbx200ac GetCRLs() {
			sbx200ac result = crls;
			return result;
		} 
		
		public sbx200ad GetOCSPs() {
			sbx200ad result = ocsps;
			return result;
		} 
		
		public string GetProfile() {
			string result = profile;
			return result;
		} 
		
		public void SetBlockedCertificates(sbx200u value) {
			validationHelper.BlockedCertificates = value;
		} 
		
		/// <summary>
		/// The array goes through sbx200jo.a before it is stored. Verify turns it into a stream
		/// only when inputStream is null and the file branch is not taken.
		/// </summary>
		public void SetInputBytes(byte[] value) {
			inputBytes = sbx200jo.a(value);
		} 
		
		public void SetInputFile(string value) {
			inputFile = value;
		} 
		
		public void SetInputStream(Stream value) {
			inputStream = value;
		} 
		
		public void SetKnownCertificates(sbx200u value) {
			validationHelper.KnownCertificates = value;
		} 
		
		public void SetKnownCRLs(sbx200ac value) {
			validationHelper.KnownCRLs = value;
		} 
		
		public void SetKnownOCSPs(sbx200ad value) {
			validationHelper.KnownOCSPs = value;
		} 
		
		public void SetTrustedCertificates(sbx200u value) {
			validationHelper.TrustedCertificates = value;
		} 
		
		/// <summary>
		/// The text is parsed with sbx200jo.w. Verify tests the parsed value, not the string, when
		/// it picks the chain validation time.
		/// </summary>
		public void SetValidationMoment(string value) {
			validationMoment = sbx200jo.w(value);
		} 
		
		public void SetRevocationCheck(int value) {
			validationHelper.RevocationCheck = value;
		} 
		
		public void SetOfflineMode(bool value) {
			validationHelper.OfflineMode = value;
		} 
		
		public void SetIgnoreChainValidationErrors(bool value) {
			validationHelper.IgnoreChainValidationErrors = value;
		} 
		
		public void SetTLSClientChain(sbx200u value) {
			validationHelper.TLSClientChain = value;
		} 
		
		public void SetProfile(string value) {
			profile = value;
		} 
		
		public int ActualChecksum {
			get {
				AuthenticodeVerifierImpl self = this;
				return self.GetActualChecksum();
			}		
		}
		
		
		public sbx200u Certificates {
			get {
				AuthenticodeVerifierImpl self = this;
				return self.GetCertificates();
			}		
		}
		
		
		public byte[] InputBytes {
			get {
				AuthenticodeVerifierImpl self = this;
				return self.GetInputBytes();
			}
			set {
				AuthenticodeVerifierImpl self = this;
				self.SetInputBytes(value);
			}
		}
		
		
		public string InputFile {
			get {
				AuthenticodeVerifierImpl self = this;
				return self.GetInputFile();
			}
			set {
				AuthenticodeVerifierImpl self = this;
				self.SetInputFile(value);
			}
		}
		
		
		public Stream InputStream {
			get {
				AuthenticodeVerifierImpl self = this;
				return self.GetInputStream();
			}
			set {
				AuthenticodeVerifierImpl self = this;
				self.SetInputStream(value);
			}
		}
		
		
		public sbx200u TrustedCertificates {
			get {
				AuthenticodeVerifierImpl self = this;
				return self.GetTrustedCertificates();
			}
			set {
				AuthenticodeVerifierImpl self = this;
				self.SetTrustedCertificates(value);
			}
		}
		
		
		public sbx200u KnownCertificates {
			get {
				AuthenticodeVerifierImpl self = this;
				return self.GetKnownCertificates();
			}
			set {
				AuthenticodeVerifierImpl self = this;
				self.SetKnownCertificates(value);
			}
		}
		
		
		public sbx200u BlockedCertificates {
			get {
				AuthenticodeVerifierImpl self = this;
				return self.GetBlockedCertificates();
			}
			set {
				AuthenticodeVerifierImpl self = this;
				self.SetBlockedCertificates(value);
			}
		}
		
		
		public sbx200ac KnownCRLs {
			get {
				AuthenticodeVerifierImpl self = this;
				return self.GetKnownCRLs();
			}
			set {
				AuthenticodeVerifierImpl self = this;
				self.SetKnownCRLs(value);
			}
		}
		
		
		public sbx200ad KnownOCSPs {
			get {
				AuthenticodeVerifierImpl self = this;
				return self.GetKnownOCSPs();
			}
			set {
				AuthenticodeVerifierImpl self = this;
				self.SetKnownOCSPs(value);
			}
		}
		
		
		public AuthenticodeSignatureInfo Signature {
			get {
				AuthenticodeVerifierImpl self = this;
				return self.GetSignature();
			}		
		}
		
		
		public AuthenticodeSignatureList Signatures {
			get {
				AuthenticodeVerifierImpl self = this;
				return self.GetSignatures();
			}		
		}
		
		
		[sbx200jl("SignatureValidity")]
		public int SignatureValidationResult {
			get {
				AuthenticodeVerifierImpl self = this;
				return self.GetSignatureValidationResult();
			}		
		}
		
		
		public bool Signed {
			get {
				AuthenticodeVerifierImpl self = this;
				return self.GetSigned();
			}		
		}
		
		
		public bool AllSignaturesValid {
			get {
				AuthenticodeVerifierImpl self = this;
				return self.GetAllSignaturesValid();
			}		
		}
		
		
		public sbx200w SigningCertificate {
			get {
				AuthenticodeVerifierImpl self = this;
				return self.GetSigningCertificate();
			}		
		}
		
		
		public int SpecifiedChecksum {
			get {
				AuthenticodeVerifierImpl self = this;
				return self.GetSpecifiedChecksum();
			}		
		}
		
		
		public sbx200w TSACertificate {
			get {
				AuthenticodeVerifierImpl self = this;
				return self.GetTSACertificate();
			}		
		}
		
		
		public bool Timestamped {
			get {
				AuthenticodeVerifierImpl self = this;
				return self.GetTimestamped();
			}		
		}
		
		
		public sbx200al Timestamp {
			get {
				AuthenticodeVerifierImpl self = this;
				return self.GetTimestamp();
			}		
		}
		
		
		public sbx200u UsedCertificates {
			get {
				AuthenticodeVerifierImpl self = this;
				return self.GetUsedCertificates();
			}		
		}
		
		
		public string ValidationMoment {
			get {
				AuthenticodeVerifierImpl self = this;
				return self.GetValidationMoment();
			}
			set {
				AuthenticodeVerifierImpl self = this;
				self.SetValidationMoment(value);
			}
		}
		
		
		public bool IgnoreChainValidationErrors {
			get {
				AuthenticodeVerifierImpl self = this;
				return self.GetIgnoreChainValidationErrors();
			}
			set {
				AuthenticodeVerifierImpl self = this;
				self.SetIgnoreChainValidationErrors(value);
			}
		}
		
		
		public string ClaimedSigningTime {
			get {
				AuthenticodeVerifierImpl self = this;
				return self.GetClaimedSigningTime();
			}		
		}
		
		
		public sbx200ac CRLs {
			get {
				AuthenticodeVerifierImpl self = this;
				return self.GetCRLs();
			}		
		}
		
		
		public sbx200ad OCSPs {
			get {
				AuthenticodeVerifierImpl self = this;
				return self.GetOCSPs();
			}		
		}
		
		
		[sbx200jl("ChainValidity")]
		public int ChainValidationResult {
			get {
				AuthenticodeVerifierImpl self = this;
				return self.GetChainValidationResult();
			}		
		}
		
		
		public int ChainValidationDetails {
			get {
				AuthenticodeVerifierImpl self = this;
				return self.GetChainValidationDetails();
			}		
		}
		
		
		public string ValidationLog {
			get {
				AuthenticodeVerifierImpl self = this;
				return self.GetValidationLog();
			}		
		}
		
		
		public sbx200ae Proxy {
			get {
				AuthenticodeVerifierImpl self = this;
				return self.GetProxy();
			}		
		}
		
		
		public sbx200af SocketSettings {
			get {
				AuthenticodeVerifierImpl self = this;
				return self.GetSocketSettings();
			}		
		}
		
		
		public sbx200ag TLSSettings {
			get {
				AuthenticodeVerifierImpl self = this;
				return self.GetTLSSettings();
			}		
		}
		
		
		public sbx200u TLSClientChain {
			get {
				AuthenticodeVerifierImpl self = this;
				return self.GetTLSClientChain();
			}
			set {
				AuthenticodeVerifierImpl self = this;
				self.SetTLSClientChain(value);
			}
		}
		
		
		public sbx200u TLSServerChain {
			get {
				AuthenticodeVerifierImpl self = this;
				return self.GetTLSServerChain();
			}		
		}
		
		
		public string Profile {
			get {
				AuthenticodeVerifierImpl self = this;
				return self.GetProfile();
			}
			set {
				AuthenticodeVerifierImpl self = this;
				self.SetProfile(value);
			}
		}
		/// <summary>
		/// Returns the shared Descriptor.Instance, the same object Attach and Detach pass to
		/// sbx200t.
		/// </summary>
		public override sbx200t.lj cd() { return AuthenticodeVerifierImpl.Descriptor.Instance; } 
		
		public static void DetachDescriptor(sbx200t.lj descriptor) { sbx200t.b(descriptor); }
		public static void AttachDescriptor(sbx200t.lj descriptor) { sbx200t.a(descriptor); }
		
		/// <summary>
		/// The protected constructor and the static constructor leave Instance as the single
		/// descriptor. cf creates a verifier for a given owner and parameter, ce reports the type,
		/// and cg and ch forward to the static detach and attach helpers.
		/// </summary>
		public class Descriptor : sbx200kg.li {
			
			public static readonly AuthenticodeVerifierImpl.Descriptor Instance;
			
			protected Descriptor() {
			} 
			
			static Descriptor() {
				Instance = new AuthenticodeVerifierImpl.Descriptor();
				} 
			
			public override System.Type ce() { return typeof(AuthenticodeVerifierImpl); }
			public override object cf(object owner, object parameter) { return new AuthenticodeVerifierImpl(owner, parameter); }
			public override void cg() { AuthenticodeVerifierImpl.DetachDescriptor(this); }
			public override void ch() { AuthenticodeVerifierImpl.AttachDescriptor(this); }
		} 
	} 
}
