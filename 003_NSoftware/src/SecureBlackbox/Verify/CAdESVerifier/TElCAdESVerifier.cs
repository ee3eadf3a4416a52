/*
 * Verifies the CAdES signatures in a CMS signed message, reading the signature from a file, a
 * stream or a byte array and, for detached signatures, the signed data from a second source of the
 * same three kinds. Verify and VerifyDetached both run DoVerify. It opens the message, copies the
 * embedded certificates, CRLs and OCSP responses, then handles each signature in turn:
 * ReadSignatureInfo fills the result fields and asks the event logger how to treat the signer
 * certificate, the signature itself is checked, and a processor set up by PrepareProcessor and
 * SetupProcessor may validate the chain, countersignatures and timestamps. The result fields are
 * overwritten for each signature, so after a message with several signatures most of them describe
 * the last one handled, while Verified turns false as soon as any signature fails. In attached
 * mode the encapsulated content is then copied to the output file, the output stream or
 * OutputBytes.
 */
using System;
using System.IO;
using SBCAdES;
using SBCertValidator;
using SBCMS;
using SBCRLStorage;
using SBCustomCertStorage;
using SBHTTPSClient;
using SBOCSPClient;
using SBOCSPStorage;
using SBPKCS7Utils;
using SBPKICommon;
using SBStrUtils;
using SBUtils;
using SBX509;
using SBBaseClasses;

#pragma warning disable
namespace SecureBlackbox.Verify.CAdESVerifier
{
	/// <summary>
	/// Represents a CAdES signature verifier.
	/// </summary>
	[SBComponent("CAdESVerifier", 282, "")]
	public class TElCAdESVerifier : TSBComponentBase
	{
	protected TElSignatureFoundEventHandler onSignatureFound;
	protected TElSignatureValidatedEventHandler onSignatureValidated;
	protected TElChainValidatedEventHandler onChainValidated;
	protected TElCountersignatureValidatedEventHandler onCountersignatureValidated;
	protected TElTimestampValidatedEventHandler onTimestampValidated;
	/// <summary>
	/// Assigned by the constructor when the owner is a TElEventLogger. When it is null no callbacks
	/// fire, and ReadSignatureInfo treats every signer certificate as valid but untrusted.
	/// </summary>
	protected TElEventLogger eventLogger;
	/// <summary>
	/// DoVerify picks the input source in the order file, stream, bytes. A file together with a
	/// stream is rejected, while bytes set alongside either one are ignored. The data sources
	/// follow the same rules in detached mode.
	/// </summary>
	protected byte[] inputBytes;
	/// <summary>
	/// Reset to an empty array by each DoVerify. It is filled only by an attached verification that
	/// has neither an output file nor an output stream.
	/// </summary>
	protected byte[] outputBytes;
	protected byte[] dataBytes;
	protected String inputFile;
	protected String outputFile;
	protected String dataFile;
	/// <summary>
	/// Streams supplied by the caller are read or written but never freed by DoVerify or cj.
	/// Streams that DoVerify opens itself are freed in its finally blocks.
	/// </summary>
	protected System.IO.Stream inputStream;
	protected System.IO.Stream outputStream;
	protected System.IO.Stream dataStream;
	protected String tempPath;
	/// <summary>
	/// Cleared and refilled by ExtractValidationElements for every message. FindCertificate
	/// searches these storages before the known certificates of awg.
	/// </summary>
	protected TElMemoryCertStorage embeddedCertificates;
	protected TElMemoryCRLStorage embeddedCRLs;
	protected TElOCSPResponseStorage embeddedOCSPs;
	/// <summary>
	/// Public copies of the message's certificate, CRL and OCSP storages, returned by the
	/// Certificates, CRLs and OCSPs properties.
	/// </summary>
	protected TCertificateList certificates;
	protected TCRLList crls;
	protected TOCSPResponseList ocsps;
	protected String contentType;
	protected TSBX509Certificate signingCertificate;
	protected TSBX509Certificate tsaCertificate;
	protected TSBX509Certificate countersigningCertificate;
	/// <summary>
	/// Kept as a numeric identifier and converted to a name only when GetPublicKeyAlgorithm reads
	/// it.
	/// </summary>
	protected int publicKeyAlgorithm;
	protected String hashAlgorithm;
	protected bool countersigned;
	protected bool timestamped;
	protected bool pssUsed;
	/// <summary>
	/// Describes the most recent timestamp passed to HandleTimestampValidated. ReadSignatureInfo
	/// clears it at the start of each signature.
	/// </summary>
	protected TElCAdESTimestampedInfo timestamp;
	/// <summary>
	/// The claimed, validated and archival times are kept as XML date-time strings. The validated
	/// and archival times are reset to an empty string for each signature.
	/// </summary>
	protected String claimedSigningTime;
	protected String validatedSigningTime;
	protected String lastArchivalTime;
	protected String messageDigest;
	protected String policyID;
	protected byte[] policyHash;
	protected String policyHashAlgorithm;
	protected String policyURI;
	/// <summary>
	/// Returned as a comma-separated string by GetPolicyUNNumbers. It stays null until the first
	/// signature is read.
	/// </summary>
	protected int[] policyUNNumbers;
	protected String policyUNOrganization;
	protected String policyExplicitText;
	/// <summary>
	/// Set to 1 by ReadSignatureInfo and replaced with a code from MapSignatureValidity only when
	/// the signature is actually validated. DoVerify treats any value other than 0 as a failure.
	/// </summary>
	protected int signatureValidationResult;
	protected bool verified;
	protected int compatibilityErrors;
	protected TElCAdESAttributes signedAttributes;
	protected TElCAdESAttributes unsignedAttributes;
	/// <summary>
	/// Numeric level code chosen by the chain of checks at the end of ReadSignatureInfo. It is 0
	/// when no check matches.
	/// </summary>
	protected int level;
	/// <summary>
	/// An empty date means no moment was set, and SetupProcessor then leaves the processor's own
	/// ValidationMoment unchanged.
	/// </summary>
	protected System.DateTime validationMoment;
	protected String customString;
	/// <summary>
	/// Holds the Qualified result and the TSL settings that cb and cc read and write.
	/// </summary>
	protected TElCAdESRuntimeOptions runtimeOptions;

	/// <summary>
	/// Shared body of Verify (detached false) and VerifyDetached (detached true). All input checks
	/// run before any stream is opened. After that every stream or object created here is released
	/// in nested finally blocks, in the order processor, output, message, then source streams.
	/// </summary>
	protected void DoVerify(bool detached)
	{
		// An empty byte array counts as no input, the same as null.
		if (ComponentUtils.IsBlank(this.inputFile) && (this.inputStream == null) && ((this.inputBytes == null) || (this.inputBytes.Length == 0)))
		{
			ComponentUtils.RaiseError(1048578, "Neither input filename nor an input stream have been provided");
		}
		if (!ComponentUtils.IsBlank(this.inputFile) && (this.inputStream != null))
		{
			ComponentUtils.RaiseError(1048578, "Either input filename or input stream should be specified, but not both");
		}
		// Only a named file is checked for existence; a stream or byte array is used as given.
		if (!ComponentUtils.IsBlank(this.inputFile) && !System.IO.File.Exists(this.inputFile))
		{
			ComponentUtils.RaiseError(28311553, "The input file does not exist");
		}
		// Detached mode needs a data source and writes no output, so only attached mode checks the
		// output settings.
		if (detached)
		{
			if (ComponentUtils.IsBlank(this.dataFile) && (this.dataStream == null) && ((this.dataBytes == null) || (this.dataBytes.Length == 0)))
			{
				ComponentUtils.RaiseError(1048578, "Neither data filename nor a data stream have been provided");
			}
			if (!ComponentUtils.IsBlank(this.dataFile) && (this.dataStream != null))
			{
				ComponentUtils.RaiseError(1048578, "Either data filename or data stream should be specified, but not both");
			}
			if (!ComponentUtils.IsBlank(this.dataFile) && !System.IO.File.Exists(this.dataFile))
			{
				ComponentUtils.RaiseError(28311554, "Data file does not exist");
			}
		}
		else
		{
			if (!ComponentUtils.IsBlank(this.outputFile) && (this.outputStream != null))
			{
				ComponentUtils.RaiseError(1048578, "Either output filename or output stream should be specified, but not both");
			}
		}
		// Results of an earlier call are cleared. Verified starts true so that any failing
		// signature below can turn it false; a message with zero signatures therefore ends with
		// Verified true.
		this.outputBytes = new byte[0];
		this.verified = true;
		// Stays null in attached mode, and Open then receives null as its data argument.
		System.IO.Stream dataSource = null;
		System.IO.Stream source;
		if (!ComponentUtils.IsBlank(this.inputFile))
		{
			source = StreamUtils.OpenFileStream(this.inputFile);
		}
		else
		{
			if (this.inputStream == null)
			{
				source = StreamUtils.BytesToStream(this.inputBytes);
			}
			else
			{
				source = this.inputStream;
			}
		}
		try
		{
			TElSignedCMSMessage message = new TElSignedCMSMessage();
			try
			{
				this.a(0, "CAdESVerifier.BeforeOpenCMSMessage.SignedCMSMessage", message);
				if (detached)
				{
					if (!ComponentUtils.IsBlank(this.dataFile))
					{
						dataSource = StreamUtils.OpenFileStream(this.dataFile);
					}
					else
					{
						if (this.dataStream == null)
						{
							dataSource = StreamUtils.BytesToStream(this.dataBytes);
						}
						else
						{
							dataSource = this.dataStream;
						}
					}
				}
				message.ReadOnly = true;
				message.Open(source, dataSource, 0L, 0L);
				// The embedded validation elements are extracted before the loop so that
				// FindCertificate can find signer, countersigner and TSA certificates carried
				// inside the message.
				this.ExtractValidationElements(message);
				int signatureCount = message.SignatureCount;
				for (int i = 0; i < signatureCount; i++)
				{
					TElCMSSignature signature = message[i];
					TElCAdESSignatureProcessor processor = new TElCAdESSignatureProcessor(signature);
					try
					{
						// PrepareProcessor runs before ReadSignatureInfo, so the processor already
						// holds the trusted certificates when the level checks there run.
						this.PrepareProcessor(processor);
						TSigningCertFoundValidity found = this.ReadSignatureInfo(signature, processor);
						// certValid covers Valid and ValidButUntrusted, and checkChain covers
						// Invalid and ValidButUntrusted. With no event logger the result is
						// ValidButUntrusted, so both flags are true and the chain is checked.
						// Invalid makes checkChain true but certValid false, so the else branch
						// marks the failure and no validation runs at all.
						bool certValid = (found == TSigningCertFoundValidity.scfvValid) || (found == TSigningCertFoundValidity.scfvValidButUntrusted);
						bool checkChain = (found == TSigningCertFoundValidity.scfvInvalid) || (found == TSigningCertFoundValidity.scfvValidButUntrusted);
						// Holds the earliest time among the qualifying timestamps. The empty date
						// means none has qualified yet.
						System.DateTime earliestTime = SBUtils.__Global.EmptyDateTime();
						if (certValid)
						{
							this.a(0, "CAdESVerifier.BeforeSignatureValidate.CMSSignature", signature);
							this.a(0, "CAdESVerifier.BeforeSignatureValidate.SignatureProcessor", processor);
							// The signature value is checked first, and HandleSignatureValidated
							// stores the mapped code that the next test reads.
							TSBCMSSignatureValidity signatureValidity = signature.Validate();
							this.HandleSignatureValidated(message[i], signatureValidity);
							if (this.signatureValidationResult != 0)
							{
								this.verified = false;
							}
							// processor.Validate runs only when the chain must be checked or a
							// deep option is set. SetupProcessor has to come first, because it
							// copies the options and known validation elements into the processor.
							if (checkChain || this.DeepTimestampValidation || this.DeepCountersignatureValidation)
							{
								this.SetupProcessor(processor, signature, checkChain);
								this.a(0, "CAdESVerifier.BeforeChainValidate.CMSSignature", signature);
								this.a(0, "CAdESVerifier.BeforeChainValidate.SignatureProcessor", processor);
								// chainValidity is held until HandleChainValidated at the end of
								// this block, so ChainValidated is reported after all
								// countersignature and timestamp events.
								TSBCAdESSignatureValidity chainValidity = processor.Validate();
								if (this.DeepCountersignatureValidation)
								{
									int count = message[i].CountersignatureCount;
									for (int j = 0; j < count; j++)
									{
										this.HandleCountersignatureValidated(message[i], message[i][j]);
									}
								}
								if (this.DeepTimestampValidation)
								{
									int count = message[i].TimestampCount;
									for (int j = 0; j < count; j++)
									{
										// A timestamp counts for the validated signing time only
										// if it validates, has at least one signature, and its
										// first signature's last result is casvValid. The earliest
										// such time wins: with qualifying timestamps at T1 and at
										// an earlier T2, earliestTime ends as T2.
										if (message[i].get_Timestamps(j).Validate() && (message[i].get_Timestamps(j).SignatureCount > 0) && (message[i].get_Timestamps(j)[0].LastValidationResult == TSBCMSAdvancedSignatureValidity.casvValid))
										{
											if ((earliestTime == SBUtils.__Global.EmptyDateTime()) || (SBUtils.__Global.DateTimeCompare(message[i].get_Timestamps(j).Info.Time, earliestTime) < 0))
											{
												earliestTime = message[i].get_Timestamps(j).Info.Time;
											}
										}
										// Every signature timestamp is reported, including those
										// that did not qualify above.
										this.HandleTimestampValidated(message[i], message[i].get_Timestamps(j));
									}
									// Validation and content timestamps are reported in that
									// order, after the signature timestamps. They do not affect
									// earliestTime.
									count = message[i].ValidationTimestampCount;
									for (int j = 0; j < count; j++)
									{
										this.HandleTimestampValidated(message[i], message[i].get_ValidationTimestamps(j));
									}
									count = message[i].ContentTimestampCount;
									for (int j = 0; j < count; j++)
									{
										this.HandleTimestampValidated(message[i], message[i].get_ContentTimestamps(j));
									}
								}
								// When nothing qualifies, including when DeepTimestampValidation
								// is off, validatedSigningTime keeps the empty string that
								// ReadSignatureInfo set.
								if (earliestTime != SBUtils.__Global.EmptyDateTime())
								{
									this.validatedSigningTime = ComponentUtils.DateTimeToXMLString(earliestTime);
								}
								this.lastArchivalTime = ComponentUtils.DateTimeToXMLString(processor.LastArchivalTime);
								// The qualified status is checked only when the signer certificate
								// was found in the message or among the known certificates.
								if (this.signingCertificate != null)
								{
									this.CheckQualifiedStatus(this.signingCertificate.NativeCertificate);
								}
								this.HandleChainValidated(message[i], chainValidity);
							}
						}
						else
						{
							// The signer certificate was classified as not found or invalid. The
							// signature is counted as failed without validating it.
							this.verified = false;
						}
					}
					finally
					{
						// FreeAndNil takes an object reference, so the variable goes through obj
						// and is cast back. The same pattern is used wherever this file frees
						// something.
						Object obj = processor;
						ComponentUtils.FreeAndNil(ref obj);
						processor = (TElCAdESSignatureProcessor) obj;
					}
				}
				if (!detached)
				{
					System.IO.Stream output;
					if (!ComponentUtils.IsBlank(this.outputFile))
					{
						output = StreamUtils.CreateFileStream(this.outputFile);
					}
					else
					{
						if (this.outputStream == null)
						{
							// With no output target the content is collected in a MemoryStream,
							// which the finally block turns into outputBytes and then frees.
							output = new System.IO.MemoryStream();
						}
						else
						{
							output = this.outputStream;
						}
					}
					try
					{
						long position = 0L;
						// The content is copied in 64 KiB chunks. Read takes an explicit position,
						// and the position advances by the number of bytes each read returned
						// until it reaches Content.Size.
						byte[] buffer = new byte[65536];
						while (position < message.Content.Size)
						{
							int read = message.Content.Read(ref buffer, 0, (buffer != null) ? buffer.Length : 0, position);
							output.Write(buffer, 0, read);
							position += read;
						}
					}
					finally
					{
						// Because this runs in finally, OutputBytes holds whatever was copied even
						// when the copy loop throws.
						if (ComponentUtils.IsBlank(this.outputFile) && (this.outputStream == null) && (output != null))
						{
							this.outputBytes = StreamUtils.StreamToBytes(output);
						}
						// A stream supplied by the caller is left open; only a file stream or
						// MemoryStream created here is freed.
						if ((output != null) && (output != this.outputStream))
						{
							Object obj = output;
							ComponentUtils.FreeAndNil(ref obj);
							output = (System.IO.Stream) obj;
						}
					}
				}
			}
			finally
			{
				Object obj = message;
				ComponentUtils.FreeAndNil(ref obj);
				message = (TElSignedCMSMessage) obj;
			}
		}
		finally
		{
			// The input and data streams are freed only when DoVerify opened them, not when the
			// caller supplied them.
			if ((source != null) && (source != this.inputStream))
			{
				Object obj = source;
				ComponentUtils.FreeAndNil(ref obj);
				source = (System.IO.Stream) obj;
			}
			if ((dataSource != null) && (dataSource != this.dataStream))
			{
				Object obj = dataSource;
				ComponentUtils.FreeAndNil(ref obj);
				dataSource = (System.IO.Stream) obj;
			}
		}
	}

	/// <summary>
	/// Resets the per-signature results, fills them from the signature and its signing policy,
	/// classifies the CAdES level, and returns how DoVerify should treat the signer certificate.
	/// The certificates of the previous signature are freed first so that none of them carries
	/// over.
	/// </summary>
	protected TSigningCertFoundValidity ReadSignatureInfo(TElCMSSignature signature, TElCAdESSignatureProcessor processor)
	{
		Object obj = this.signingCertificate;
		ComponentUtils.FreeAndNil(ref obj);
		this.signingCertificate = (TSBX509Certificate) obj;
		obj = this.tsaCertificate;
		ComponentUtils.FreeAndNil(ref obj);
		this.tsaCertificate = (TSBX509Certificate) obj;
		obj = this.countersigningCertificate;
		ComponentUtils.FreeAndNil(ref obj);
		this.countersigningCertificate = (TSBX509Certificate) obj;
		this.timestamp.s();
		// A found certificate is cloned into a new TSBX509Certificate owned by this component,
		// which frees it when the next signature is read or in cj. If nothing is found,
		// SigningCertificate stays null.
		TElX509Certificate cert = this.FindCertificate(signature.Signer);
		if (cert != null)
		{
			this.signingCertificate = new TSBX509Certificate();
			cert.Clone(this.signingCertificate.NativeCertificate, false);
		}
		bool certFound = (this.signingCertificate != null);
		this.publicKeyAlgorithm = signature.PublicKeyAlgorithm;
		this.hashAlgorithm = ConversionUtils.HashAlgorithmToName(signature.DigestAlgorithm);
		this.countersigned = (signature.CountersignatureCount > 0);
		this.timestamped = (signature.TimestampCount > 0);
		this.claimedSigningTime = ComponentUtils.DateTimeToXMLString(signature.SigningTime);
		this.messageDigest = ComponentUtils.BytesToHex(signature.MessageDigest, 0, ((signature.MessageDigest != null) ? signature.MessageDigest.Length : 0));
		// If the content type cannot be turned into a string, ContentType becomes empty instead of
		// failing the verification.
		try
		{
			this.contentType = SBStrUtils.__Global.OIDToStr(signature.ContentType);
		}
		catch (Exception)
		{
			this.contentType = "";
		}
		// The policy fields are reset so that a signature without a policy does not show the
		// policy of an earlier signature. The hash algorithm reads "Unknown" in that case.
		this.policyID = "";
		this.policyHash = new byte[0];
		this.policyHashAlgorithm = "Unknown";
		this.policyURI = "";
		this.policyUNNumbers = new int[0];
		this.policyUNOrganization = "";
		this.policyExplicitText = "";
		if (signature.SignaturePolicy.Included)
		{
			this.policyID = SBStrUtils.__Global.OIDToStr(signature.SignaturePolicy.PolicyIdentifier);
			this.policyHash = signature.SignaturePolicy.PolicyHash.HashValue;
			this.policyHashAlgorithm = ConversionUtils.HashAlgorithmToName(signature.SignaturePolicy.PolicyHash.HashAlgorithm);
			// The qualifiers overwrite the fields, so with several URI or user-notice qualifiers
			// the last of each kind wins. A user notice replaces both the number array and the
			// texts.
			int qualifierCount = signature.SignaturePolicy.QualifierCount;
			for (int i = 0; i < qualifierCount; i++)
			{
				if (signature.SignaturePolicy[i].QualifierType == TSBSigPolicyQualifierType.spqtURI)
				{
					this.policyURI = signature.SignaturePolicy[i].URI;
				}
				else
				{
					if (signature.SignaturePolicy[i].QualifierType == TSBSigPolicyQualifierType.spqtUserNotice)
					{
						int noticeNumberCount = signature.SignaturePolicy[i].NoticeNumberCount;
						// Math.Max keeps the array length at zero or more even if a negative count
						// is reported.
						this.policyUNNumbers = new int[Math.Max(noticeNumberCount, 0)];
						for (int j = 0; j < noticeNumberCount; j++)
						{
							this.policyUNNumbers[j] = signature.SignaturePolicy[i][j];
						}
						this.policyUNOrganization = signature.SignaturePolicy[i].Organization;
						this.policyExplicitText = signature.SignaturePolicy[i].ExplicitText;
					}
				}
			}
		}
		// Stays 1 if DoVerify never validates the signature, which happens when the signer
		// certificate is not accepted.
		this.signatureValidationResult = 1;
		this.compatibilityErrors = 0;
		this.awg.ce();
		this.validatedSigningTime = "";
		this.lastArchivalTime = "";
		this.runtimeOptions.e();
		this.a(signature.CustomSignedAttributes, this.signedAttributes, true);
		this.a(signature.CustomUnsignedAttributes, this.unsignedAttributes, true);
		this.pssUsed = signature.UsePSS;
		// Checks run from the most extended forms down to the basic one, and the first match sets
		// level. A signature that passes both IsBaselineLTA and IsBaselineLT gets 12, not 11, and
		// one that matches none of the checks gets 0.
		if (processor.IsBaselineLTA(false))
		{
			this.level = 12;
		}
		else if (processor.IsExtendedA(false))
		{
			this.level = 21;
		}
		else if (processor.IsA(false))
		{
			this.level = 22;
		}
		else if (processor.IsBaselineLT(false))
		{
			this.level = 11;
		}
		else if (processor.IsExtendedXLType2(false))
		{
			this.level = 20;
		}
		else if (processor.IsExtendedXLType1(false))
		{
			this.level = 19;
		}
		else if (processor.IsXLType2(false))
		{
			this.level = 8;
		}
		else if (processor.IsXLType1(false))
		{
			this.level = 7;
		}
		else if (processor.IsExtendedXType2(false))
		{
			this.level = 18;
		}
		else if (processor.IsExtendedXType1(false))
		{
			this.level = 17;
		}
		else if (processor.IsXType2(false))
		{
			this.level = 6;
		}
		else if (processor.IsXType1(false))
		{
			this.level = 5;
		}
		else if (processor.IsExtendedC(false))
		{
			this.level = 16;
		}
		else if (processor.IsC(false))
		{
			this.level = 4;
		}
		else if (processor.IsBaselineT())
		{
			this.level = 10;
		}
		else if (processor.IsExtendedT())
		{
			this.level = 15;
		}
		else if (processor.IsT())
		{
			this.level = 3;
		}
		else if (processor.IsExtendedEPES())
		{
			this.level = 14;
		}
		else if (processor.IsEPES())
		{
			this.level = 2;
		}
		else if (processor.IsBaselineB())
		{
			this.level = 9;
		}
		else if (processor.IsExtendedBES())
		{
			this.level = 13;
		}
		else if (processor.IsBES())
		{
			this.level = 1;
		}
		else
		{
			this.level = 0;
		}
		TSigningCertFoundValidity result;
		// The logger may change both flags, which start true. Valid and untrusted give
		// ValidButUntrusted, valid and trusted give Valid, invalid and untrusted give Invalid, and
		// invalid and trusted give NotFound. A handler that leaves both flags unchanged yields
		// ValidButUntrusted.
		if (this.eventLogger != null)
		{
			bool[] certValidFlag = new bool[] { true };
			bool[] certUntrustedFlag = new bool[] { true };
			this.eventLogger.FireSignatureFound(signature.Signer.Issuer.SaveToDNString(), signature.Signer.SerialNumber, signature.Signer.SubjectKeyIdentifier, certFound, certValidFlag, certUntrustedFlag);
			bool certValid = certValidFlag[0];
			bool certUntrusted = certUntrustedFlag[0];
			if (certValid)
			{
				if (certUntrusted)
				{
					result = TSigningCertFoundValidity.scfvValidButUntrusted;
				}
				else
				{
					result = TSigningCertFoundValidity.scfvValid;
				}
			}
			else
			{
				if (certUntrusted)
				{
					result = TSigningCertFoundValidity.scfvInvalid;
				}
				else
				{
					result = TSigningCertFoundValidity.scfvNotFound;
				}
			}
		}
		else
		{
			// Without a logger the certificate is accepted as valid but untrusted, so DoVerify
			// both validates the signature and checks the chain.
			result = TSigningCertFoundValidity.scfvValidButUntrusted;
		}
		return result;
	}

	/// <summary>
	/// Stores the mapped signature code that DoVerify tests next, then reports it with the signer's
	/// issuer, serial number and key identifier.
	/// </summary>
	protected void HandleSignatureValidated(TElCMSSignature signature, TSBCMSSignatureValidity validity)
	{
		this.signatureValidationResult = this.MapSignatureValidity(validity);
		if (this.eventLogger != null)
		{
			this.eventLogger.FireSignatureValidated(signature.Signer.Issuer.SaveToDNString(), signature.Signer.SerialNumber, signature.Signer.SubjectKeyIdentifier, this.signatureValidationResult);
		}
	}

	/// <summary>
	/// Stores the mapped chain result in awg.ChainValidationResult. The reported subject is null
	/// when the signer certificate was not found.
	/// </summary>
	protected void HandleChainValidated(TElCMSSignature signature, TSBCAdESSignatureValidity validity)
	{
		String subjectRDN = null;
		this.awg.ChainValidationResult = this.MapCAdESValidity(validity);
		if (this.eventLogger != null)
		{
			if (this.signingCertificate != null)
			{
				subjectRDN = this.signingCertificate.SubjectRDN;
			}
			this.eventLogger.FireChainValidated(subjectRDN, this.awg.ChainValidationResult, 0);
		}
	}

	/// <summary>
	/// Replaces the countersigning certificate for each countersignature, so
	/// CountersigningCertificate describes the last one reported. Its LastValidationResult is
	/// reported through MapAdvancedSignatureValidity.
	/// </summary>
	protected void HandleCountersignatureValidated(TElCMSSignature signature, TElCMSSignature countersignature)
	{
		Object obj = this.countersigningCertificate;
		ComponentUtils.FreeAndNil(ref obj);
		this.countersigningCertificate = (TSBX509Certificate) obj;
		TElX509Certificate cert = this.FindCertificate(countersignature.Signer);
		if (cert != null)
		{
			this.countersigningCertificate = new TSBX509Certificate();
			cert.Clone(this.countersigningCertificate.NativeCertificate, false);
		}
		if (this.eventLogger != null)
		{
			this.eventLogger.FireCountersignatureValidated(countersignature.Signer.Issuer.SaveToDNString(), countersignature.Signer.SerialNumber, countersignature.Signer.SubjectKeyIdentifier, this.MapAdvancedSignatureValidity(countersignature.LastValidationResult));
		}
	}

	/// <summary>
	/// A timestamp with no signature is skipped entirely, and otherwise only its first signature is
	/// used. Timestamp and TSACertificate are overwritten on each call, so afterwards they describe
	/// the last timestamp reported, which is the last content timestamp when there are any.
	/// </summary>
	protected void HandleTimestampValidated(TElCMSSignature signature, TElCMSTimestamp cmsTimestamp)
	{
		if (cmsTimestamp.SignatureCount > 0)
		{
			Object obj = this.tsaCertificate;
			ComponentUtils.FreeAndNil(ref obj);
			this.tsaCertificate = (TSBX509Certificate) obj;
			this.timestamp.s();
			this.timestamp.a(cmsTimestamp.Info);
			this.timestamp.TimestampType = this.MapTimestampType(cmsTimestamp.TimestampType);
			this.timestamp.ValidationResult = this.MapAdvancedSignatureValidity(cmsTimestamp[0].LastValidationResult);
			this.timestamp.ChainValidationResult = ConversionUtils.CSVToCADESValidity(cmsTimestamp[0].LastValidatorValidity);
			this.timestamp.ChainValidationDetails = ConversionUtils.CSVReasonToCADESCompatibilityError(cmsTimestamp[0].LastValidatorReason);
			TElX509Certificate cert = this.FindCertificate(cmsTimestamp[0].Signer);
			if (cert != null)
			{
				this.tsaCertificate = new TSBX509Certificate();
				cert.Clone(this.tsaCertificate.NativeCertificate, false);
			}
			if (this.eventLogger != null)
			{
				this.eventLogger.FireTimestampValidated(cmsTimestamp[0].Signer.Issuer.SaveToDNString(), cmsTimestamp[0].Signer.SerialNumber, cmsTimestamp[0].Signer.SubjectKeyIdentifier, ComponentUtils.DateTimeToXMLString(cmsTimestamp.Info.Time), this.timestamp.ValidationResult, this.timestamp.ChainValidationResult, this.timestamp.ChainValidationDetails);
			}
		}
	}

	/// <summary>
	/// Returns true at the first certificate in the list that matches the issuer, either by issuer
	/// name and serial number or by subject key identifier. An empty list gives false.
	/// </summary>
	protected bool IssuerInList(TElPKCS7Issuer issuer, TCertificateList list)
	{
		bool result = false;
		int count = list.Count;
		for (int i = 0; i < count; i++)
		{
			TElX509Certificate cert = list.a(i).NativeCertificate;
			// The key identifier comparison is attempted only when the mask 2 is set in
			// cert.Extensions.Included; otherwise that certificate cannot match by key identifier.
			if (((issuer.IssuerType == TSBPKCS7IssuerType.itIssuerAndSerialNumber) && SBUtils.__Global.CompareContent(issuer.SerialNumber, cert.SerialNumber) && SBRDN.__Global.CompareRDN(issuer.Issuer, cert.IssuerRDN))
				|| ((issuer.IssuerType == TSBPKCS7IssuerType.itSubjectKeyIdentifier) && ((2 & cert.Extensions.Included) == 2) && SBUtils.__Global.CompareContent(issuer.SubjectKeyIdentifier, cert.Extensions.SubjectKeyIdentifier.KeyIdentifier)))
			{
				result = true;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Turns the CMS signature check into the component's integer code. Valid gives 0, so
	/// csvSignerNotFound gives 3, and both general failure and any unlisted value give 4.
	/// </summary>
	protected int MapSignatureValidity(TSBCMSSignatureValidity validity)
	{
		int result;
		switch (validity)
		{
			case TSBCMSSignatureValidity.csvValid:
				result = 0;
				break;
			case TSBCMSSignatureValidity.csvInvalid:
				result = 2;
				break;
			case TSBCMSSignatureValidity.csvSignerNotFound:
				result = 3;
				break;
			case TSBCMSSignatureValidity.csvGeneralFailure:
				result = 4;
				break;
			default:
				result = 4;
				break;
		}
		return result;
	}

	/// <summary>
	/// Groups advanced results into codes: valid 0, corrupted signature and certificate failures 2,
	/// signer not found 3, incomplete chain or missing trust, revocation or timestamp information
	/// 1. Unlisted values give 4.
	/// </summary>
	protected int MapAdvancedSignatureValidity(TSBCMSAdvancedSignatureValidity validity)
	{
		int result;
		switch (validity)
		{
			case TSBCMSAdvancedSignatureValidity.casvValid:
				result = 0;
				break;
			case TSBCMSAdvancedSignatureValidity.casvSignatureCorrupted:
				result = 2;
				break;
			case TSBCMSAdvancedSignatureValidity.casvSignerNotFound:
				result = 3;
				break;
			case TSBCMSAdvancedSignatureValidity.casvIncompleteChain:
				result = 1;
				break;
			case TSBCMSAdvancedSignatureValidity.casvChainValidationFailed:
			case TSBCMSAdvancedSignatureValidity.casvCertificateExpired:
			case TSBCMSAdvancedSignatureValidity.casvCertificateRevoked:
			case TSBCMSAdvancedSignatureValidity.casvCertificateMalformed:
			case TSBCMSAdvancedSignatureValidity.casvCertificateCorrupted:
				result = 2;
				break;
			case TSBCMSAdvancedSignatureValidity.casvUntrustedCA:
			case TSBCMSAdvancedSignatureValidity.casvRevInfoNotFound:
			case TSBCMSAdvancedSignatureValidity.casvTimestampInfoNotFound:
			case TSBCMSAdvancedSignatureValidity.casvUnknown:
				result = 1;
				break;
			default:
				result = 4;
				break;
		}
		return result;
	}

	/// <summary>
	/// Unlisted values give 3, the same code as asvIncomplete.
	/// </summary>
	protected int MapCAdESValidity(TSBCAdESSignatureValidity validity)
	{
		int result;
		switch (validity)
		{
			case TSBCAdESSignatureValidity.asvValid:
				result = 0;
				break;
			case TSBCAdESSignatureValidity.asvInvalid:
				result = 2;
				break;
			case TSBCAdESSignatureValidity.asvIncomplete:
				result = 3;
				break;
			default:
				result = 3;
				break;
		}
		return result;
	}

	/// <summary>
	/// Timestamp types without a case here map to 0.
	/// </summary>
	protected int MapTimestampType(TSBCMSTimestampType timestampType)
	{
		int result;
		switch (timestampType)
		{
			case TSBCMSTimestampType.cvtGeneric:
				result = 3;
				break;
			case TSBCMSTimestampType.cvtESC:
				result = 4;
				break;
			case TSBCMSTimestampType.cvtCertsAndCRLs:
				result = 6;
				break;
			case TSBCMSTimestampType.cvtArchive:
				result = 7;
				break;
			case TSBCMSTimestampType.cvtArchive2:
				result = 8;
				break;
			case TSBCMSTimestampType.cvtArchive3:
				result = 9;
				break;
			case TSBCMSTimestampType.cvtContent:
				result = 5;
				break;
			default:
				result = 0;
				break;
		}
		return result;
	}

	/// <summary>
	/// Clears the embedded storages so that nothing from an earlier message remains. OCSP responses
	/// come back as a plain list and are added one at a time. The message's own storages are then
	/// copied into the public certificate, CRL and OCSP lists.
	/// </summary>
	protected void ExtractValidationElements(TElSignedCMSMessage message)
	{
		this.embeddedCertificates.Clear();
		this.embeddedCRLs.Clear();
		this.embeddedOCSPs.Clear();
		SBLists.ArrayList responses = new SBLists.ArrayList();
		try
		{
			message.ExtractAllValidationElements(this.embeddedCertificates, this.embeddedCRLs, responses);
			int count = responses.Count;
			for (int i = 0; i < count; i++)
			{
				this.embeddedOCSPs.Add(responses[i] as TElOCSPResponse);
			}
		}
		finally
		{
			Object obj = responses;
			ComponentUtils.FreeAndNil(ref obj);
			responses = (SBLists.ArrayList) obj;
		}
		StorageUtils.ExtractCertificatesFromCertStorage(message.Certificates, this.certificates, true);
		StorageUtils.ExtractCRLListFromCRLStorage((TElCustomCRLStorage) message.CRLs, this.crls, true);
		StorageUtils.ExtractOCSPsFromOCSPStorage(message.OCSPResponses, this.ocsps, true);
	}

	/// <summary>
	/// Hands the trusted certificates held by awg to a freshly created processor before
	/// ReadSignatureInfo uses it.
	/// </summary>
	protected void PrepareProcessor(TElCAdESSignatureProcessor processor)
	{
		this.awg.cf();
		processor.TrustedCertificates = this.awg.NativeTrustedCertificates;
		this.awg.ce();
		this.runtimeOptions.e();
	}

	protected void SetupProcessor(TElCAdESSignatureProcessor processor, TElCMSSignature signature, bool forceChain)
	{
		// A complete chain check is forced only when the option is on and DoVerify asked for a
		// chain check. With the option on and a ValidButUntrusted signer it is true; when only a
		// deep option triggered validation, it is false.
		processor.ForceCompleteChainValidation = (this.awg.ForceCompleteChainValidation && forceChain);
		processor.IgnoreChainValidationErrors = this.awg.IgnoreChainValidationErrors;
		processor.DeepTimestampValidation = this.awh;
		processor.DeepCountersignatureValidation = this.awi;
		processor.AllowPartialValidationInfo = this.awj;
		processor.SkipValidationTimestampedSignatures = this.awk;
		processor.ReportInvalidTimestamps = this.awl;
		processor.AddReferenceToSigningCert = this.awm;
		processor.AddReferencesToIrrevocableCerts = this.awn;
		processor.AddReferencesToAllUsedCertsAndRevInfo = this.awo;
		processor.UseArchivalTimestampV3 = this.awp;
		// Any nonzero RevocationCheck setting turns revocation checking on.
		processor.PerformRevocationCheck = (this.awg.RevocationCheck != 0);
		processor.OfflineMode = this.awg.OfflineMode;
		processor.GracePeriod = this.awg.GracePeriod;
		if (this.validationMoment != SBUtils.__Global.EmptyDateTime())
		{
			processor.ValidationMoment = this.validationMoment;
		}
		this.awg.cf();
		SBLists.ArrayList responses = new SBLists.ArrayList();
		try
		{
			// The validation elements carried by the signature's own message are added to the
			// known certificates, CRLs and OCSP responses of awg before the trusted certificates
			// are handed to the processor.
			signature.GetSignedCMSMessage().ExtractAllValidationElements(this.awg.NativeKnownCertificates, this.awg.NativeKnownCRLs, responses);
			int count = responses.Count;
			for (int i = 0; i < count; i++)
			{
				this.awg.NativeKnownOCSPs.Add(responses[i] as TElOCSPResponse);
			}
		}
		finally
		{
			Object obj = responses;
			ComponentUtils.FreeAndNil(ref obj);
			responses = (SBLists.ArrayList) obj;
		}
		processor.TrustedCertificates = this.awg.NativeTrustedCertificates;
		// The handlers are attached to this processor instance, which DoVerify frees after the
		// signature.
		processor.OnCertValidatorPrepared += new TSBCAdESCertValidatorPreparedEvent(this.a);
		processor.OnCertValidatorFinished += new TSBCAdESCertValidatorFinishedEvent(this.a);
		this.awg.ce();
		this.runtimeOptions.e();
	}

	/// <summary>
	/// Looks for the certificate named by a CMS signer identifier, first among the certificates
	/// embedded in the message and then among the known certificates of awg. Returns null when
	/// neither has a match. The result stays in the storage it came from, so callers clone it
	/// before keeping it.
	/// </summary>
	protected TElX509Certificate FindCertificate(TElPKCS7Issuer issuer)
	{
		TElX509Certificate result = null;
		TElCertificateLookup lookup = new TElCertificateLookup((SBBaseClasses.Component) null);
		try
		{
			// Any issuer type other than issuer and serial number is looked up by subject key
			// identifier.
			if (issuer.IssuerType == TSBPKCS7IssuerType.itIssuerAndSerialNumber)
			{
				lookup.SerialNumber = issuer.SerialNumber;
				lookup.IssuerRDN.Assign(issuer.Issuer);
				lookup.Criteria = 1025;
			}
			else
			{
				lookup.SubjectKeyIdentifier = issuer.SubjectKeyIdentifier;
				lookup.Criteria = 128;
			}
			int index = this.embeddedCertificates.FindFirst(lookup);
			if (index >= 0)
			{
				result = this.embeddedCertificates[index];
			}
			if ((result == null) && (this.awg.KnownCertificates != null))
			{
				index = this.awg.KnownCertificates.a(issuer);
				if (index >= 0)
				{
					result = this.awg.KnownCertificates.a(index).NativeCertificate;
				}
			}
		}
		finally
		{
			Object obj = lookup;
			ComponentUtils.FreeAndNil(ref obj);
			lookup = (TElCertificateLookup) obj;
		}
		return result;
	}

	/// <summary>
	/// Sets Qualified to 1 for a missing certificate. Otherwise it sets 0 and lets runtimeOptions
	/// decide, passing an HTTPS client and a certificate validator only when runtimeOptions asks
	/// for them and null otherwise.
	/// </summary>
	protected void CheckQualifiedStatus(TElX509Certificate certificate)
	{
		this.runtimeOptions.e();
		if (certificate == null)
		{
			this.runtimeOptions.Qualified = 1;
			return;
		}
		this.runtimeOptions.Qualified = 0;
		TElHTTPSClient httpClient;
		if (this.runtimeOptions.f())
		{
			httpClient = new TElHTTPSClient();
		}
		else
		{
			httpClient = null;
		}
		TElX509CertificateValidator validator;
		if (this.runtimeOptions.g())
		{
			validator = new TElX509CertificateValidator();
		}
		else
		{
			validator = null;
		}
		try
		{
			if (httpClient != null)
			{
				this.am(httpClient);
				this.awg.ConnectionInfo.ah();
				this.awg.a(httpClient);
				this.awg.b(httpClient);
				// The client does not validate TLS certificates itself, and
				// TLSCertificateValidByDefault stays true only for this check; the finally block
				// sets it back to false.
				httpClient.AutoValidateCertificates = false;
				this.awg.TLSCertificateValidByDefault = true;
			}
			if (validator != null)
			{
				this.awg.CertValidatorTuner.a(validator);
				this.awg.a(validator);
				validator.LookupCRLByNameIfDPNotPresent = true;
			}
			this.runtimeOptions.a(certificate, httpClient, validator, this.validationMoment);
		}
		finally
		{
			this.awg.TLSCertificateValidByDefault = false;
			Object obj;
			if (validator != null)
			{
				this.awg.CertValidatorTuner.b(validator);
				obj = validator;
				ComponentUtils.FreeAndNil(ref obj);
				validator = (TElX509CertificateValidator) obj;
			}
			obj = httpClient;
			ComponentUtils.FreeAndNil(ref obj);
			httpClient = (TElHTTPSClient) obj;
		}
	}

	/// <summary>
	/// Subscribed to awg.OnTLSCertValidate in the constructor. The logger can set accept[0];
	/// without a logger the value passed in is left as it is.
	/// </summary>
	protected void HandleTLSCertValidate(String host, String certificateInfo, bool[] accept)
	{
		if (this.eventLogger != null)
		{
			this.eventLogger.FireTLSCertValidate(host, certificateInfo, accept);
		}
	}

	public String GetInputFile()
	{
		String result;
		result = inputFile;
		return result;
	}

	public void SetInputFile(String value)
	{
		this.inputFile = value;
	}

	public String GetOutputFile()
	{
		String result;
		result = outputFile;
		return result;
	}

	public void SetOutputFile(String value)
	{
		this.outputFile = value;
	}

	public String GetDataFile()
	{
		String result;
		result = dataFile;
		return result;
	}

	public void SetDataFile(String value)
	{
		this.dataFile = value;
	}

	public System.IO.Stream GetInputStream()
	{
		System.IO.Stream result;
		result = inputStream;
		return result;
	}

	public void SetInputStream(System.IO.Stream value)
	{
		this.inputStream = value;
	}

	public System.IO.Stream GetOutputStream()
	{
		System.IO.Stream result;
		result = outputStream;
		return result;
	}

	public void SetOutputStream(System.IO.Stream value)
	{
		this.outputStream = value;
	}

	public System.IO.Stream GetDataStream()
	{
		System.IO.Stream result;
		result = dataStream;
		return result;
	}

	public void SetDataStream(System.IO.Stream value)
	{
		this.dataStream = value;
	}

	public byte[] GetInputBytes()
	{
		byte[] result;
		result = inputBytes;
		return result;
	}

	/// <summary>
	/// Stores a copy, so later changes to the caller's array do not affect the input; null clears
	/// the input.
	/// </summary>
	public void SetInputBytes(byte[] value)
	{
		if (value != null)
		{
			this.inputBytes = new byte[value.Length];
			Array.Copy(value, this.inputBytes, value.Length);
		}
		else
		{
			this.inputBytes = null;
		}
	}

	/// <summary>
	/// Returns the stored array itself rather than a copy.
	/// </summary>
	public byte[] GetOutputBytes()
	{
		byte[] result;
		result = outputBytes;
		return result;
	}

	public byte[] GetDataBytes()
	{
		byte[] result;
		result = dataBytes;
		return result;
	}

	/// <summary>
	/// Like SetInputBytes, keeps a copy of the detached data; null clears it.
	/// </summary>
	public void SetDataBytes(byte[] value)
	{
		if (value != null)
		{
			this.dataBytes = new byte[value.Length];
			Array.Copy(value, this.dataBytes, value.Length);
		}
		else
		{
			this.dataBytes = null;
		}
	}

	public String GetPublicKeyAlgorithm()
	{
		String result;
		result = ConversionUtils.PublicKeyAlgorithmToName(this.publicKeyAlgorithm);
		return result;
	}

	public bool GetTimestamped()
	{
		bool result;
		result = timestamped;
		return result;
	}

	public TElCAdESTimestampedInfo GetTimestamp()
	{
		TElCAdESTimestampedInfo result;
		result = timestamp;
		return result;
	}

	public bool GetCountersigned()
	{
		bool result;
		result = countersigned;
		return result;
	}

	public String GetContentType()
	{
		String result;
		result = contentType;
		return result;
	}

	public int GetSignatureValidationResult()
	{
		int result;
		result = signatureValidationResult;
		return result;
	}

	/// <summary>
	/// Indicates whether the signature is verified successfully.
	/// </summary>
	public bool GetVerified()
	{
		bool result;
		result = verified;
		return result;
	}

	public String GetClaimedSigningTime()
	{
		String result;
		result = claimedSigningTime;
		return result;
	}

	public String GetValidatedSigningTime()
	{
		String result;
		result = validatedSigningTime;
		return result;
	}

	public String GetMessageDigest()
	{
		String result;
		result = messageDigest;
		return result;
	}

	public String GetHashAlgorithm()
	{
		String result;
		result = hashAlgorithm;
		return result;
	}

	public TCertificateList GetCertificates()
	{
		TCertificateList result;
		result = certificates;
		return result;
	}

	public TCRLList GetCRLs()
	{
		TCRLList result;
		result = crls;
		return result;
	}

	public TOCSPResponseList GetOCSPs()
	{
		TOCSPResponseList result;
		result = ocsps;
		return result;
	}

	public TSBX509Certificate GetSigningCertificate()
	{
		TSBX509Certificate result;
		result = signingCertificate;
		return result;
	}

	public TSBX509Certificate GetTSACertificate()
	{
		TSBX509Certificate result;
		result = tsaCertificate;
		return result;
	}

	public TSBX509Certificate GetCountersigningCertificate()
	{
		TSBX509Certificate result;
		result = countersigningCertificate;
		return result;
	}

	public TElCAdESAttributes GetSignedAttributes()
	{
		TElCAdESAttributes result;
		result = signedAttributes;
		return result;
	}

	public TElCAdESAttributes GetUnsignedAttributes()
	{
		TElCAdESAttributes result;
		result = unsignedAttributes;
		return result;
	}

	public int GetLevel()
	{
		int result;
		result = level;
		return result;
	}

	/// <summary>
	/// The empty date stands for no moment set and is converted to a string like any other value.
	/// </summary>
	public String GetValidationMoment()
	{
		String result;
		result = ComponentUtils.DateTimeToXMLString(validationMoment);
		return result;
	}

	public void SetValidationMoment(String value)
	{
		this.validationMoment = ComponentUtils.XMLStringToDateTime(value);
	}

	public int GetCompatibilityErrors()
	{
		int result;
		result = compatibilityErrors;
		return result;
	}

	public String GetLastArchivalTime()
	{
		String result;
		result = lastArchivalTime;
		return result;
	}

	public int GetQualified()
	{
		int result;
		result = this.runtimeOptions.Qualified;
		return result;
	}

	public String GetPolicyID()
	{
		String result;
		result = policyID;
		return result;
	}

	/// <summary>
	/// Hex of the policy hash. A null hash is converted with length 0, like an empty one.
	/// </summary>
	public String GetPolicyHash()
	{
		String result;
		result = ComponentUtils.BytesToHex(this.policyHash, 0, ((this.policyHash != null) ? this.policyHash.Length : 0));
		return result;
	}

	public String GetPolicyURI()
	{
		String result;
		result = policyURI;
		return result;
	}

	public String GetPolicyUNOrganization()
	{
		String result;
		result = policyUNOrganization;
		return result;
	}

	/// <summary>
	/// Builds a leading-comma list and then drops the first character. For [1, 2] it builds ",1,2"
	/// and returns "1,2"; an empty or null array returns "".
	/// </summary>
	public String GetPolicyUNNumbers()
	{
		String result = "";
		int count = (this.policyUNNumbers != null) ? this.policyUNNumbers.Length : 0;
		for (int i = 0; i < count; i++)
		{
			result = result + "," + ComponentUtils.IntToStr(policyUNNumbers[i]);
		}
		if (((result != null) ? result.Length : 0) > 0)
		{
			result = ComponentUtils.ExtractFrom(result, ComponentUtils.StringStartOffset() + 1, ((result != null) ? result.Length : 0) - 1);
		}
		return result;
	}

	public String GetPolicyExplicitText()
	{
		String result;
		result = policyExplicitText;
		return result;
	}

	public String GetTempPath()
	{
		String result;
		result = tempPath;
		return result;
	}

	public void SetTempPath(String value)
	{
		this.tempPath = value;
	}

	public String GetCustomString()
	{
		String result;
		result = customString;
		return result;
	}

	public void SetCustomString(String value)
	{
		this.customString = value;
	}

	/// <summary>
	/// Provides access to some less frequently used configuration properties.
	/// </summary>
	protected override String cb(String name)
	{
		String result;
		if (SBStrUtils.__Global.StringEquals(name, "ContentType", true))
		{
			result = ComponentInfo.Instance.a(this.contentType);
		}
		else
		{
			if (SBStrUtils.__Global.StringEquals(name, "PolicyUNOrganization", true))
			{
				result = ComponentInfo.Instance.a(this.policyUNOrganization);
			}
			else
			{
				if (SBStrUtils.__Global.StringEquals(name, "PolicyUNNumbers", true))
				{
					result = ComponentInfo.Instance.a(this.policyUNNumbers);
				}
				else
				{
					if (SBStrUtils.__Global.StringEquals(name, "PolicyExplicitText", true))
					{
						result = ComponentInfo.Instance.a(this.policyExplicitText);
					}
					else
					{
						if (SBStrUtils.__Global.StringEquals(name, "UseDefaultTSLs", true))
						{
							result = ComponentInfo.Instance.a(this.runtimeOptions.UseDefaultTSLs);
						}
						else
						{
							if (SBStrUtils.__Global.StringEquals(name, "CustomTSLs", true))
							{
								result = ComponentInfo.Instance.a(this.runtimeOptions.CustomTSLs);
							}
							else
							{
								if (TSLConfigUtils.IsTSLConfig(name))
								{
									result = this.runtimeOptions.b(name);
								}
								else
								{
									if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
									{
										result = ComponentInfo.Instance.a(this.TempPath);
									}
									else
									{
										if (SBStrUtils.__Global.StringEquals(name, "PSSUsed", true))
										{
											result = ComponentInfo.Instance.a(this.pssUsed);
										}
										else
										{
											result = base.cb(name);
										}
									}
								}
							}
						}
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Setter counterpart of cb. PSSUsed, and TSL-config names other than UseDefaultTSLs and
	/// CustomTSLs, are not handled here and go to base.cc.
	/// </summary>
	protected override void cc(String name, String value)
	{
		if (SBStrUtils.__Global.StringEquals(name, "ContentType", true))
		{
			this.contentType = ComponentInfo.Instance.b(value);
		}
		else
		{
			if (SBStrUtils.__Global.StringEquals(name, "PolicyUNOrganization", true))
			{
				this.policyUNOrganization = ComponentInfo.Instance.b(value);
			}
			else
			{
				if (SBStrUtils.__Global.StringEquals(name, "PolicyUNNumbers", true))
				{
					// An unparsable value is replaced by an empty array.
					this.policyUNNumbers = ComponentInfo.Instance.a(value, new int[0]);
				}
				else
				{
					if (SBStrUtils.__Global.StringEquals(name, "PolicyExplicitText", true))
					{
						this.policyExplicitText = ComponentInfo.Instance.b(value);
					}
					else
					{
						if (SBStrUtils.__Global.StringEquals(name, "UseDefaultTSLs", true))
						{
							// UseDefaultTSLs is parsed with true as the default value.
							this.runtimeOptions.UseDefaultTSLs = ComponentInfo.Instance.a(value, true);
						}
						else
						{
							if (SBStrUtils.__Global.StringEquals(name, "CustomTSLs", true))
							{
								this.runtimeOptions.CustomTSLs = ComponentInfo.Instance.b(value);
							}
							else
							{
								if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
								{
									this.TempPath = ComponentInfo.Instance.b(value);
								}
								else
								{
									base.cc(name, value);
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Read-only configuration views of the policy user-notice results.
	/// </summary>
	[SBConfigProperty]
	protected String PolicyUNOrganization
	{
		get
		{
			return GetPolicyUNOrganization();
		}
	}

	[SBConfigProperty]
	protected String PolicyUNNumbers
	{
		get
		{
			return GetPolicyUNNumbers();
		}
	}

	[SBConfigProperty]
	protected String PolicyExplicitText
	{
		get
		{
			return GetPolicyExplicitText();
		}
	}

	/// <summary>
	/// The path to a directory used to store temporary files that may be created during the component's execution.
	/// </summary>
	[SBConfigProperty]
	protected String TempPath
	{
		get
		{
			return GetTempPath();
		}
		set
		{
			SetTempPath(value);
		}
	}

	/// <summary>
	/// Creates a CAdES signature verifier.
	/// </summary>
	public TElCAdESVerifier(System.Object owner, System.Object parameter) : base(owner, parameter)
	{
		// The event logger is taken from the owner; any other owner leaves it null.
		if (owner is TElEventLogger)
		{
			this.eventLogger = (TElEventLogger) (owner);
		}
		this.inputFile = "";
		this.outputFile = "";
		this.dataFile = "";
		this.inputStream = null;
		this.outputStream = null;
		this.dataStream = null;
		this.tempPath = "";
		this.embeddedCertificates = new TElMemoryCertStorage();
		this.embeddedCRLs = new TElMemoryCRLStorage();
		this.embeddedOCSPs = new TElOCSPResponseStorage();
		this.certificates = new TCertificateList();
		this.crls = new TCRLList();
		this.ocsps = new TOCSPResponseList();
		this.signingCertificate = null;
		this.tsaCertificate = null;
		this.countersigningCertificate = null;
		// policyHash and policyUNNumbers are not set here and stay null until the first signature
		// is read; their getters treat null as empty.
		this.publicKeyAlgorithm = 32767;
		this.hashAlgorithm = "Unknown";
		this.countersigned = false;
		this.timestamped = false;
		this.pssUsed = false;
		this.timestamp = new TElCAdESTimestampedInfo();
		this.claimedSigningTime = "";
		this.messageDigest = "";
		// Verified stays false and the validation result 1 until a Verify call sets them.
		this.signatureValidationResult = 1;
		this.verified = false;
		this.compatibilityErrors = 0;
		this.signedAttributes = new TElCAdESAttributes();
		this.unsignedAttributes = new TElCAdESAttributes();
		this.level = 0;
		this.contentType = "";
		this.policyID = "";
		this.policyHashAlgorithm = "";
		this.policyURI = "";
		this.policyUNOrganization = "";
		this.policyExplicitText = "";
		this.customString = "";
		// The TLS handler is hooked once here and lasts for the component's lifetime.
		this.awg.OnTLSCertValidate += new sbx200k6(this.HandleTLSCertValidate);
		this.runtimeOptions = new TElCAdESRuntimeOptions();
		ComponentEnvironment.Instance().Initialize();
	}

	/// <summary>
	/// Destroys an instance of the TElCAdESVerifier class.
	/// Releases all the resources, allocated for this instance.
	/// </summary>
	public override void cj()
	{
		Object obj;
		obj = timestamp;
		ComponentUtils.FreeAndNil(ref obj);
		timestamp = (TElCAdESTimestampedInfo) (obj);
		obj = embeddedCertificates;
		ComponentUtils.FreeAndNil(ref obj);
		embeddedCertificates = (TElMemoryCertStorage) (obj);
		obj = embeddedCRLs;
		ComponentUtils.FreeAndNil(ref obj);
		embeddedCRLs = (TElMemoryCRLStorage) (obj);
		obj = embeddedOCSPs;
		ComponentUtils.FreeAndNil(ref obj);
		embeddedOCSPs = (TElOCSPResponseStorage) (obj);
		obj = certificates;
		ComponentUtils.FreeAndNil(ref obj);
		certificates = (TCertificateList) (obj);
		obj = crls;
		ComponentUtils.FreeAndNil(ref obj);
		crls = (TCRLList) (obj);
		obj = ocsps;
		ComponentUtils.FreeAndNil(ref obj);
		ocsps = (TOCSPResponseList) (obj);
		obj = signingCertificate;
		ComponentUtils.FreeAndNil(ref obj);
		signingCertificate = (TSBX509Certificate) (obj);
		obj = tsaCertificate;
		ComponentUtils.FreeAndNil(ref obj);
		tsaCertificate = (TSBX509Certificate) (obj);
		obj = countersigningCertificate;
		ComponentUtils.FreeAndNil(ref obj);
		countersigningCertificate = (TSBX509Certificate) (obj);
		obj = signedAttributes;
		ComponentUtils.FreeAndNil(ref obj);
		signedAttributes = (TElCAdESAttributes) (obj);
		obj = unsignedAttributes;
		ComponentUtils.FreeAndNil(ref obj);
		unsignedAttributes = (TElCAdESAttributes) (obj);
		obj = runtimeOptions;
		ComponentUtils.FreeAndNil(ref obj);
		runtimeOptions = (TElCAdESRuntimeOptions) (obj);
		base.cj();
	}

	/// <summary>
	/// Verifies the CAdES compliant signature.
	/// </summary>
	[SBRequiredMethod("Verify")]
	public void Verify()
	{
		// Attached mode: the content is copied to the output after the signatures are checked.
		this.DoVerify(false);
	}

	/// <summary>
	/// Verifies the CAdES compliant detached signature.
	/// </summary>
	[SBRequiredMethod("VerifyDetached")]
	public void VerifyDetached()
	{
		// Detached mode: a data file, stream or byte array must be set, and no output is written.
		this.DoVerify(true);
	}

	/// <summary>
	/// The name of the file with the signature to be verified.
	/// </summary>
	public System.String InputFile
	{
		get
		{
			return GetInputFile();
		}
		set
		{
			SetInputFile(value);
		}
	}

	/// <summary>
	/// The name of the file to save data to.
	/// </summary>
	public System.String OutputFile
	{
		get
		{
			return GetOutputFile();
		}
		set
		{
			SetOutputFile(value);
		}
	}

	/// <summary>
	/// The name of the file with data to be verified.
	/// </summary>
	public System.String DataFile
	{
		get
		{
			return GetDataFile();
		}
		set
		{
			SetDataFile(value);
		}
	}

	/// <summary>
	/// The input stream.
	/// </summary>
	public System.IO.Stream InputStream
	{
		get
		{
			return GetInputStream();
		}
		set
		{
			SetInputStream(value);
		}
	}

	/// <summary>
	/// The output stream.
	/// </summary>
	public System.IO.Stream OutputStream
	{
		get
		{
			return GetOutputStream();
		}
		set
		{
			SetOutputStream(value);
		}
	}

	/// <summary>
	/// The data stream.
	/// </summary>
	public System.IO.Stream DataStream
	{
		get
		{
			return GetDataStream();
		}
		set
		{
			SetDataStream(value);
		}
	}

	/// <summary>
	/// The input data.
	/// </summary>
	public System.Byte[] InputBytes
	{
		get
		{
			return GetInputBytes();
		}
		// The setter copies the array through SetInputBytes.
		set
		{
			SetInputBytes(value);
		}
	}

	/// <summary>
	/// The output data.
	/// </summary>
	public System.Byte[] OutputBytes
	{
		// Read-only; the array is replaced on each DoVerify.
		get
		{
			return GetOutputBytes();
		}
	}

	/// <summary>
	/// The data to use during detached signature verification.
	/// </summary>
	public System.Byte[] DataBytes
	{
		get
		{
			return GetDataBytes();
		}
		set
		{
			SetDataBytes(value);
		}
	}

	/// <summary>
	/// The date for which the signature validity is to be checked.
	/// </summary>
	public System.String ValidationMoment
	{
		get
		{
			return GetValidationMoment();
		}
		// Parsed from an XML date-time string by SetValidationMoment.
		set
		{
			SetValidationMoment(value);
		}
	}

	/// <summary>
	/// The hash algorithm used by the signature.
	/// </summary>
	public System.String HashAlgorithm
	{
		get
		{
			return GetHashAlgorithm();
		}
	}

	/// <summary>
	/// The certificates embedded into the signature.
	/// </summary>
	public TCertificateList Certificates
	{
		get
		{
			return GetCertificates();
		}
	}

	/// <summary>
	/// The CRLs embedded into the signature.
	/// </summary>
	public TCRLList CRLs
	{
		get
		{
			return GetCRLs();
		}
	}

	/// <summary>
	/// The OCSP responses embedded into the signature.
	/// </summary>
	public TOCSPResponseList OCSPs
	{
		get
		{
			return GetOCSPs();
		}
	}

	/// <summary>
	/// The signed data type object identifier.
	/// </summary>
	public System.String ContentType
	{
		get
		{
			return GetContentType();
		}
	}

	/// <summary>
	/// The certificate of the signer.
	/// </summary>
	public TSBX509Certificate SigningCertificate
	{
		get
		{
			return GetSigningCertificate();
		}
	}

	/// <summary>
	/// The public key algorithm that has been used for signature generation.
	/// </summary>
	public System.String PublicKeyAlgorithm
	{
		get
		{
			return GetPublicKeyAlgorithm();
		}
	}

	/// <summary>
	/// Indicates whether the signature contains at least one timestamp.
	/// </summary>
	public bool Timestamped
	{
		get
		{
			return GetTimestamped();
		}
	}

	/// <summary>
	/// Returns the timestamped information.
	/// </summary>
	public TElCAdESTimestampedInfo Timestamp
	{
		get
		{
			return GetTimestamp();
		}
	}

	/// <summary>
	/// The certificate of the timestamp signer.
	/// </summary>
	public TSBX509Certificate TSACertificate
	{
		get
		{
			return GetTSACertificate();
		}
	}

	/// <summary>
	/// Indicates whether the signature has been countersigned.
	/// </summary>
	public bool Countersigned
	{
		get
		{
			return GetCountersigned();
		}
	}

	/// <summary>
	/// The certificate of the signature countersigner.
	/// </summary>
	public TSBX509Certificate CountersigningCertificate
	{
		get
		{
			return GetCountersigningCertificate();
		}
	}

	/// <summary>
	/// Indicates the CAdES level of the signature.
	/// </summary>
	[SBEnumProperty("CAdESSignatureLevel")]
	public int Level
	{
		get
		{
			// Taken from the signature handled last when a message has several.
			return GetLevel();
		}
	}

	/// <summary>
	/// The signature validity.
	/// </summary>
	[SBEnumProperty("SignatureValidity")]
	public int SignatureValidationResult
	{
		get
		{
			return GetSignatureValidationResult();
		}
	}

	/// <summary>
	/// Returns the compatibility errors detected during verification.
	/// </summary>
	[SBEnumProperty("CAdESCompatibilityErrors")]
	public int CompatibilityErrors
	{
		get
		{
			return GetCompatibilityErrors();
		}
	}

	/// <summary>
	/// Indicates the time of signing data according to the 'signing time' attribute of the signature.
	/// </summary>
	public System.String ClaimedSigningTime
	{
		get
		{
			return GetClaimedSigningTime();
		}
	}

	/// <summary>
	/// Indicates the time of signing data according to the earliest valid timestamp.
	/// </summary>
	public System.String ValidatedSigningTime
	{
		get
		{
			// Empty unless deep timestamp validation found at least one qualifying timestamp.
			return GetValidatedSigningTime();
		}
	}

	/// <summary>
	/// The time of the last archivation imprint.
	/// </summary>
	public System.String LastArchivalTime
	{
		get
		{
			return GetLastArchivalTime();
		}
	}

	/// <summary>
	/// The CAdES message imprint.
	/// </summary>
	public System.String MessageDigest
	{
		get
		{
			return GetMessageDigest();
		}
	}

	/// <summary>
	/// Returns the signer's signature policy identifier object identifier.
	/// </summary>
	public System.String PolicyID
	{
		get
		{
			return GetPolicyID();
		}
	}

	/// <summary>
	/// Returns the signer's signature policy hash.
	/// </summary>
	public System.String PolicyHash
	{
		get
		{
			return GetPolicyHash();
		}
	}

	/// <summary>
	/// Returns the signer's signature policy location specified as a URI.
	/// </summary>
	public System.String PolicyURI
	{
		get
		{
			return GetPolicyURI();
		}
	}

	/// <summary>
	/// Indicates the signature's qualification status.
	/// </summary>
	[SBEnumProperty("QualifiedStatus")]
	public int Qualified
	{
		get
		{
			return GetQualified();
		}
	}

	/// <summary>
	/// The signed attributes.
	/// </summary>
	public TElCAdESAttributes SignedAttributes
	{
		get
		{
			return GetSignedAttributes();
		}
	}

	/// <summary>
	/// The unsigned attributes.
	/// </summary>
	public TElCAdESAttributes UnsignedAttributes
	{
		get
		{
			return GetUnsignedAttributes();
		}
	}

	/// <summary>
	/// Fires when signature information is retrieved.
	/// </summary>
	[SBEvent("SignatureFound")]
	public event TElSignatureFoundEventHandler OnSignatureFound
	{
		add
		{
			// Handlers are combined into and removed from the delegate field with Delegate.Combine
			// and Delegate.Remove. The other events follow the same pattern.
			onSignatureFound = (TElSignatureFoundEventHandler) (System.Delegate.Combine(onSignatureFound, value));
		}
		remove
		{
			onSignatureFound = (TElSignatureFoundEventHandler) (System.Delegate.Remove(onSignatureFound, value));
		}
	}

	/// <summary>
	/// Fires when signature verification is completed.
	/// </summary>
	[SBEvent("SignatureValidated")]
	public event TElSignatureValidatedEventHandler OnSignatureValidated
	{
		add
		{
			onSignatureValidated = (TElSignatureValidatedEventHandler) (System.Delegate.Combine(onSignatureValidated, value));
		}
		remove
		{
			onSignatureValidated = (TElSignatureValidatedEventHandler) (System.Delegate.Remove(onSignatureValidated, value));
		}
	}

	/// <summary>
	/// Fires when the certificate chain validation is completed.
	/// </summary>
	[SBEvent("ChainValidated")]
	public event TElChainValidatedEventHandler OnChainValidated
	{
		add
		{
			onChainValidated = (TElChainValidatedEventHandler) (System.Delegate.Combine(onChainValidated, value));
		}
		remove
		{
			onChainValidated = (TElChainValidatedEventHandler) (System.Delegate.Remove(onChainValidated, value));
		}
	}

	/// <summary>
	/// Fires when the signature countersignature verification is completed.
	/// </summary>
	[SBEvent("CountersignatureValidated")]
	public event TElCountersignatureValidatedEventHandler OnCountersignatureValidated
	{
		add
		{
			onCountersignatureValidated = (TElCountersignatureValidatedEventHandler) (System.Delegate.Combine(onCountersignatureValidated, value));
		}
		remove
		{
			onCountersignatureValidated = (TElCountersignatureValidatedEventHandler) (System.Delegate.Remove(onCountersignatureValidated, value));
		}
	}

	/// <summary>
	/// Fires when timestamp verification is completed.
	/// </summary>
	[SBEvent("TimestampValidated")]
	public event TElTimestampValidatedEventHandler OnTimestampValidated
	{
		add
		{
			onTimestampValidated = (TElTimestampValidatedEventHandler) (System.Delegate.Combine(onTimestampValidated, value));
		}
		remove
		{
			onTimestampValidated = (TElTimestampValidatedEventHandler) (System.Delegate.Remove(onTimestampValidated, value));
		}
	}

	/// <summary>
	/// Returns the shared ComponentInfo singleton for this component type.
	/// </summary>
	public override TSBObject.lj cd()
	{
		return ComponentInfo.Instance;
	}

	/// <summary>
	/// Singleton created once in the static constructor. ce reports TElCAdESVerifier as the type,
	/// and cf builds a new verifier with the given owner and parameter, so an event logger passed
	/// as owner is picked up by the constructor.
	/// </summary>
	public class ComponentInfo : TSBComponentBase.lw
	{
		public static readonly TElCAdESVerifier.ComponentInfo Instance;
		protected ComponentInfo() : base()
		{
		}
		static ComponentInfo()
		{
			Instance = new TElCAdESVerifier.ComponentInfo();
		}
		public override System.Type ce()
		{
			return typeof(TElCAdESVerifier);
		}
		public override Object cf(Object owner, Object parameter)
		{
			return new TElCAdESVerifier(owner, parameter);
		}
	}

	}
}
