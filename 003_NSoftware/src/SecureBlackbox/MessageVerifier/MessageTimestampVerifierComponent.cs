/*
 * Wraps a message timestamp verifier as a configurable component. The caller supplies the
 * timestamped input, optional detached data and an output target, each as a file name, stream or
 * byte array, then calls Verify or VerifyDetached. Both entry points check the sources, clear
 * earlier results with ResetResults, open the chosen streams and run the inner verifier. They then
 * call ReadTimestampInfo and ProcessVerificationResult in that order. ReadTimestampInfo reads only
 * the first timestamp, while ProcessVerificationResult re-checks the CMS of every timestamp. The
 * cb and cc overrides expose some values by name as strings, and the nested ComponentInfo
 * singleton creates and registers the component.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Resources;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using SBArrayUtils;
using SBASN1;
using SBASN1Tree;
using SBBaseClasses;
using SBBlackbox;
using SBCAdES;
using SBCMSCertSet;
using SBCMSSignatureCommon;
using SBCMSSigner;
using SBCMSStructures;
using SBCMSUtils;
using SBCertificateValidation;
using SBCertificateValidator;
using SBClientXMLBase;
using SBConstants;
using SBCustomCertStorage;
using SBDateTime;
using SBHTTPSClient;
using SBIdentifiers;
using SBLDAPStorage;
using SBLog;
using SBMessages;
using SBPKCS10;
using SBPKCS12;
using SBPublicKeyCrypto;
using SBRDN;
using SBRelativeDistinguishedNameEditor;
using SBSMIMEMessages;
using SBSMIMEUtils;
using SBSignedXML;
using SBSimpleXMLClient;
using SBTSPClient;
using SBURI;
using SBUtils;
using SBW3CCanonicalization;
using SBX509;
using SecureBlackbox.Base;
namespace SecureBlackbox.MessageVerifier
{
	[sbx200jc("MessageTimestampVerifier", 288, "")]
	public partial class MessageTimestampVerifierComponent : sbx200kg
	{
		/// <summary>
		/// Set only when the constructor's owner argument is an sbx200da; otherwise it stays null.
		/// </summary>
		protected sbx200da owner;
		/// <summary>
		/// Created once in the constructor and reused across runs; its timestamp list is read after
		/// each Verify or VerifyDetached call.
		/// </summary>
		protected SBMessages.TElMessageTimestampVerifier verifier;
		/// <summary>
		/// Input, data and output can each come from a file name, a stream or a byte array. The
		/// file name is tried first, then the stream, then the bytes.
		/// </summary>
		protected string inputFile;
		protected string dataFile;
		protected string outputFile;
		protected Stream inputStream;
		protected Stream dataStream;
		protected Stream outputStream;
		protected byte [] inputBytes;
		/// <summary>
		/// Filled only when neither OutputFile nor OutputStream is set, from the memory stream used
		/// as the output target.
		/// </summary>
		protected byte [] outputBytes;
		protected byte [] dataBytes;
		protected string messageImprintAlgorithm;
		protected byte [] messageImprint;
		/// <summary>
		/// Receives the certificates of the first timestamp and is cleared at the start of each
		/// run.
		/// </summary>
		protected sbx200u certificates;
		protected sbx200w signingCertificate;
		/// <summary>
		/// Set by ProcessVerificationResult to 0, 2, 3 or 4.
		/// </summary>
		protected int signatureValidationResult;
		protected string tempPath;

		/// <summary>
		/// Clears everything ReadTimestampInfo fills. A run that finds no timestamp therefore
		/// reports empty values instead of the previous run's.
		/// </summary>
		protected void ResetResults()
		{
			this.ClearCertificates();
			// The field is routed through an object local because a ref argument must match the
			// parameter type exactly. It is set to null afterwards whatever comes back.
			object certificate = this.signingCertificate;
			sbx200jo.a(ref certificate);
			this.signingCertificate = (sbx200w)certificate;
			this.signingCertificate = null;
			this.outputBytes = sbx200jo.h();
			this.messageImprintAlgorithm = "";
			this.messageImprint = sbx200jo.h();
			return;
		}

		protected void ClearCertificates()
		{
			this.certificates.Clear();
			return;
		}

		/// <summary>
		/// Reads only timestamp index 0, and does nothing when the verifier holds no timestamps.
		/// </summary>
		protected void ReadTimestampInfo()
		{
			byte [] algorithmOid = null;
			byte [] imprint = null;
			if (this.verifier.TimestampCount > 0)
			{
				SBTSPClient.TElClientTSPInfo timestampInfo = this.verifier[0];
				// Copies the first timestamp's certificates into the certificates collection,
				// passing both flags as false.
				sbx200kk.a(timestampInfo.Certificates, this.certificates, false, false);
				SBX509.TElX509Certificate signerCertificate = timestampInfo.GetSignerCertificate();
				if (signerCertificate != null)
				{
					this.signingCertificate = new sbx200w();
					// Clones the signer into the NativeCertificate of a fresh wrapper. When no
					// signer is found, SigningCertificate stays null from ResetResults.
					signerCertificate.Clone((SBX509.TElX509Certificate)this.signingCertificate.NativeCertificate, false);
				}
				// The algorithm name and imprint change only when parsing succeeds; otherwise they
				// keep the empty values from ResetResults.
				if (SBMessages.TElMessageTimestampVerifier.ParseMessageImprint(timestampInfo.MessageImprint, ref algorithmOid, ref imprint))
				{
					int algorithm = SBConstants.__Global.GetAlgorithmByOID(algorithmOid, false);
					this.messageImprintAlgorithm = sbx200kj.d(algorithm);
					this.messageImprint = sbx200jo.a(imprint);
				}
			}
			return;
		}

		/// <summary>
		/// Maps the inner verifier's result code to signatureValidationResult. Every branch assigns
		/// it.
		/// </summary>
		protected void ProcessVerificationResult(int result)
		{
			switch (result)
			{
				case 0:
				{
					this.signatureValidationResult = 0;
					byte [] content = null;
					int count = this.verifier.TimestampCount;
					// Each timestamp's CMS is verified on its own, and any failure overwrites the
					// earlier value, so the last failing timestamp decides. Example: index 0
					// returns 8194 (value 3), then index 1 returns 5 (value 2), so the final value
					// is 2.
					for (int index = 0; index < count; index++)
					{
						SBMessages.TElMessageVerifier messageVerifier = new SBMessages.TElMessageVerifier((SBBaseClasses.Component)null);
						try
						{
							byte [] cms = this.verifier[index].CMS;
							// A null CMS gives size 0, so the content buffer is sized to zero
							// instead of reading Length on null.
							int size = (cms != null) ? cms.Length : 0;
							SBUtils.__Global.SetLength(ref content, size);
							int verifyResult = messageVerifier.Verify(cms, ref content, ref size);
							if (verifyResult == 8194)
							{
								this.signatureValidationResult = 3;
							}
							else if (verifyResult != 0)
							{
								this.signatureValidationResult = 2;
							}
						}
						finally
						{
							object disposable = messageVerifier;
							sbx200jo.a(ref disposable);
							messageVerifier = (SBMessages.TElMessageVerifier)disposable;
						}
					}
					break;
				}
				// Code 8218 maps to 2 without checking individual timestamps. Any other nonzero
				// code maps to 4.
				case 8218:
				{
					this.signatureValidationResult = 2;
					break;
				}
				default:
				{
					this.signatureValidationResult = 4;
					break;
				}
			}
			return;
		}

		public string GetMediaType()
		{
			return this.verifier.MediaType;
		}

		public string GetTempPath()
		{
			return this.tempPath;
		}

		public void SetTempPath(string value)
		{
			this.tempPath = value;
			return;
		}

		/// <summary>
		/// Returns a property's string form by name. Names not listed here fall through to base.cb.
		/// </summary>
		protected override string cb(string name)
		{
			string str;
			if (SBStrUtils.__Global.StringEquals(name, "MediaType", true))
			{
				str = ComponentInfo.Instance.a(this.MediaType);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
			{
				str = ComponentInfo.Instance.a(this.TempPath);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "TimestampType", true))
			{
				str = ComponentInfo.Instance.a(this.GetTimestampType());
			}
			else if (SBStrUtils.__Global.StringEquals(name, "CMS", true))
			{
				str = ComponentInfo.Instance.a(this.GetCMS());
			}
			else if (SBStrUtils.__Global.StringEquals(name, "MessageImprintAlgorithm", true))
			{
				str = ComponentInfo.Instance.a(this.messageImprintAlgorithm);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "MessageImprint", true))
			{
				// Passes the length explicitly so a null imprint is converted with length 0.
				int length = (this.messageImprint != null) ? this.messageImprint.Length : 0;
				str = ComponentInfo.Instance.a(sbx200jo.b(this.messageImprint, 0, length));
			}
			else
			{
				str = base.cb(name);
			}
			return str;
		}

		/// <summary>
		/// TempPath is the only name this override writes; all other names go to base.cc.
		/// </summary>
		protected override void cc(string name, string value)
		{
			if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
			{
				this.TempPath = ComponentInfo.Instance.b(value);
			}
			else
			{
				base.cc(name, value);
			}
			return;
		}

		/// <summary>
		/// Returns an empty string when there is no timestamp or the type is none of the three
		/// listed.
		/// </summary>
		protected string GetTimestampType()
		{
			string str;
			if (this.verifier.TimestampCount <= 0)
			{
				str = "";
			}
			else
			{
				switch (this.verifier.TimestampType)
				{
					case SBMessages.TSBMessageTimestamperTimestampType.mttRFC5544:
					{
						str = "RFC5544";
						break;
					}
					case SBMessages.TSBMessageTimestamperTimestampType.mttCMS:
					{
						str = "CMS";
						break;
					}
					case SBMessages.TSBMessageTimestamperTimestampType.mttTSPReply:
					{
						str = "TSPReply";
						break;
					}
					default:
					{
						str = "";
						break;
					}
				}
			}
			return str;
		}

		/// <summary>
		/// Converts the first timestamp's CMS with BinaryToString, or returns an empty string when
		/// no timestamp exists.
		/// </summary>
		protected string GetCMS()
		{
			string str;
			if (this.verifier.TimestampCount <= 0)
			{
				str = "";
			}
			else
			{
				str = SBUtils.__Global.BinaryToString(this.verifier[0].CMS);
			}
			return str;
		}

		[sbx200ji]protected string MediaType
		{
			get 
			{
				return this.GetMediaType();
			}
		}

	
		[sbx200ji]protected string TempPath
		{
			get 
			{
				return this.GetTempPath();
			}
			set 
			{
				this.SetTempPath(value);
			}
		}

		public string GetInputFile()
		{
			return this.inputFile;
		}

		public void SetInputFile(string value)
		{
			this.inputFile = value;
			return;
		}

		public string GetDataFile()
		{
			return this.dataFile;
		}

		public void SetDataFile(string value)
		{
			this.dataFile = value;
			return;
		}

		public string GetOutputFile()
		{
			return this.outputFile;
		}

		public void SetOutputFile(string value)
		{
			this.outputFile = value;
			return;
		}

		public Stream GetInputStream()
		{
			return this.inputStream;
		}

		public void SetInputStream(Stream value)
		{
			this.inputStream = value;
			return;
		}

		public Stream GetDataStream()
		{
			return this.dataStream;
		}

		public void SetDataStream(Stream value)
		{
			this.dataStream = value;
			return;
		}

		public Stream GetOutputStream()
		{
			return this.outputStream;
		}

		public void SetOutputStream(Stream value)
		{
			this.outputStream = value;
			return;
		}

		public byte [] GetInputBytes()
		{
			return this.inputBytes;
		}

		public void SetInputBytes(byte [] value)
		{
			this.inputBytes = sbx200jo.a(value);
			return;
		}

		public byte [] GetDataBytes()
		{
			return this.dataBytes;
		}

		public void SetDataBytes(byte [] value)
		{
			this.dataBytes = sbx200jo.a(value);
			return;
		}

		public byte [] GetOutputBytes()
		{
			return this.outputBytes;
		}

		public string GetDataURI()
		{
			return this.verifier.DataURI;
		}

		public string GetDataFileName()
		{
			return this.verifier.FileName;
		}

		public int GetSignatureValidationResult()
		{
			return this.signatureValidationResult;
		}

		public sbx200w GetSigningCertificate()
		{
			return this.signingCertificate;
		}

		public sbx200u GetCertificates()
		{
			return this.certificates;
		}

		/// <summary>
		/// Uses the time of the first timestamp only, converted through sbx200jo.d. Returns an
		/// empty string when none exists.
		/// </summary>
		public string GetValidatedSigningTime()
		{
			string str;
			if (this.verifier.TimestampCount <= 0)
			{
				str = "";
			}
			else
			{
				str = sbx200jo.d(this.verifier[0].Time);
			}
			return str;
		}

		/// <summary>
		/// The inner verifier is built with a null component argument. File names and the temp path
		/// start empty and the streams start null.
		/// </summary>
		public MessageTimestampVerifierComponent(object owner, object data) : base(owner, data)
		{
			if (owner is sbx200da)
			{
				this.owner = (sbx200da)owner;
			}
			this.inputFile = "";
			this.dataFile = "";
			this.outputFile = "";
			this.tempPath = "";
			this.inputStream = null;
			this.outputStream = null;
			this.verifier = new SBMessages.TElMessageTimestampVerifier((SBBaseClasses.Component)null);
			this.certificates = new sbx200u();
			this.signingCertificate = null;
			sbx200k8.a().j();
			return;
		}

		/// <summary>
		/// Passes the certificates, the signing certificate and the verifier through sbx200jo.a, in
		/// that order, before calling base.cj.
		/// </summary>
		public override void cj()
		{
			object disposable = this.certificates;
			sbx200jo.a(ref disposable);
			this.certificates = (sbx200u)disposable;
			disposable = this.signingCertificate;
			sbx200jo.a(ref disposable);
			this.signingCertificate = (sbx200w)disposable;
			disposable = this.verifier;
			sbx200jo.a(ref disposable);
			this.verifier = (SBMessages.TElMessageTimestampVerifier)disposable;
			base.cj();
			return;
		}

		/// <summary>
		/// Registers the shared ComponentInfo instance through RegisterInfo.
		/// </summary>
		public static void Register()
		{
			RegisterInfo(ComponentInfo.Instance);
			return;
		}

		public static void Unregister()
		{
			UnregisterInfo(ComponentInfo.Instance);
			return;
		}

		/// <summary>
		/// Verifies an enveloping timestamp, writing the extracted content to OutputFile,
		/// OutputStream or OutputBytes.
		/// </summary>
		[sbx200jg("Verify")]public void Verify()
		{
			bool inputMissing;
			// Input counts as missing only when sbx200jo.y accepts inputFile, no stream is set,
			// and inputBytes is null or empty.
			if (sbx200jo.y(this.inputFile) && this.inputStream == null)
			{
				inputMissing = ((this.inputBytes != null) ? this.inputBytes.Length : 0) == 0;
			}
			else
			{
				inputMissing = false;
			}
			if (inputMissing)
			{
				sbx200jo.b(1048578, "Neither input filename nor an input stream have been provided");
			}
			// Giving both a file name and a stream is rejected. Bytes given together with either
			// one are not checked here; they are simply ignored because the file and the stream
			// come first.
			if (!sbx200jo.y(this.inputFile) && this.inputStream != null)
			{
				sbx200jo.b(1048578, "Either input filename or input stream should be specified, but not both");
			}
			if (!sbx200jo.y(this.inputFile) && !System.IO.File.Exists(this.inputFile))
			{
				sbx200jo.b(28311553, "The input file does not exist");
			}
			if (!sbx200jo.y(this.outputFile) && this.outputStream != null)
			{
				sbx200jo.b(1048578, "Either output filename or output stream should be specified, but not both");
			}
			// Results are cleared only after every source check, so a rejected call does not touch
			// earlier results.
			this.ResetResults();
			Stream input;
			if (!sbx200jo.y(this.inputFile))
			{
				input = sbx200ki.e(this.inputFile);
			}
			else if (this.inputStream == null)
			{
				input = sbx200ki.b(this.inputBytes);
			}
			else
			{
				input = this.inputStream;
			}
			object disposable;
			try
			{
				Stream output;
				if (!sbx200jo.y(this.outputFile))
				{
					output = sbx200ki.d(this.outputFile);
				}
				else if (this.outputStream == null)
				{
					// When no output target is given, output goes to a MemoryStream so its
					// contents can later be copied into outputBytes.
					output = new MemoryStream();
				}
				else
				{
					output = this.outputStream;
				}
				try
				{
					// Hands the inner verifier to this.a under a fixed name before verification
					// starts.
					this.a(0, "MessageTimestampVerifier.BeforeVerify.MessageTimestampVerifier", (object)this.verifier);
					int result = this.verifier.Verify(input, output, 0L);
					// Same condition as the MemoryStream branch above. The bytes are copied here,
					// before the finally block releases that stream.
					if (sbx200jo.y(this.outputFile) && this.outputStream == null)
					{
						this.outputBytes = sbx200ki.b(output);
					}
					// Both steps run whatever code Verify returned, so timestamp details are read
					// even when verification fails.
					this.ReadTimestampInfo();
					this.ProcessVerificationResult(result);
				}
				finally
				{
					// Only a stream created here goes through sbx200jo.a. A caller's OutputStream
					// is left to the caller.
					if ((object)output != (object)this.outputStream)
					{
						disposable = output;
						sbx200jo.a(ref disposable);
						output = (Stream)disposable;
					}
				}
			}
			finally
			{
				// Likewise, a caller's InputStream is not passed to sbx200jo.a.
				if ((object)input != (object)this.inputStream)
				{
					disposable = input;
					sbx200jo.a(ref disposable);
					input = (Stream)disposable;
				}
			}
			return;
		}

		/// <summary>
		/// Verifies a detached timestamp against separate data. It uses the same input rules as
		/// Verify plus matching rules for the data source, and produces no output bytes.
		/// </summary>
		[sbx200jg("VerifyDetached")]
		public void VerifyDetached()
		{
			bool inputMissing;
			if (sbx200jo.y(this.inputFile) && this.inputStream == null)
			{
				inputMissing = ((this.inputBytes != null) ? this.inputBytes.Length : 0) == 0;
			}
			else
			{
				inputMissing = false;
			}
			if (inputMissing)
			{
				sbx200jo.b(1048578, "Neither input filename nor an input stream have been provided");
			}
			if (!sbx200jo.y(this.inputFile) && this.inputStream != null)
			{
				sbx200jo.b(1048578, "Either input filename or input stream should be specified, but not both");
			}
			if (!sbx200jo.y(this.inputFile) && !System.IO.File.Exists(this.inputFile))
			{
				sbx200jo.b(28311553, "The input file does not exist");
			}
			bool dataMissing;
			if (sbx200jo.y(this.dataFile) && this.dataStream == null)
			{
				dataMissing = ((this.dataBytes != null) ? this.dataBytes.Length : 0) == 0;
			}
			else
			{
				dataMissing = false;
			}
			if (dataMissing)
			{
				sbx200jo.b(1048578, "Neither data filename nor a data stream have been provided");
			}
			if (!sbx200jo.y(this.dataFile) && this.dataStream != null)
			{
				sbx200jo.b(1048578, "Either data filename or data stream should be specified, but not both");
			}
			// As in Verify, results are cleared only after the input and data checks.
			this.ResetResults();
			Stream input;
			if (!sbx200jo.y(this.inputFile))
			{
				input = sbx200ki.e(this.inputFile);
			}
			else if (this.inputStream == null)
			{
				input = sbx200ki.b(this.inputBytes);
			}
			else
			{
				input = this.inputStream;
			}
			object disposable;
			try
			{
				Stream data;
				// Data source precedence matches input: DataFile, then DataStream, then DataBytes.
				if (!sbx200jo.y(this.dataFile))
				{
					data = sbx200ki.e(this.dataFile);
				}
				else if (this.dataStream == null)
				{
					data = sbx200ki.b(this.dataBytes);
				}
				else
				{
					data = this.dataStream;
				}
				try
				{
					this.a(0, "MessageTimestampVerifier.BeforeVerify.MessageTimestampVerifier", (object)this.verifier);
					// Both offset-like arguments are passed as 0L, as Verify does with its single
					// one.
					int result = this.verifier.VerifyDetached(input, data, 0L, 0L);
					this.ReadTimestampInfo();
					this.ProcessVerificationResult(result);
				}
				finally
				{
					// A caller-supplied DataStream is not passed to sbx200jo.a.
					if ((object)data != (object)this.dataStream)
					{
						disposable = data;
						sbx200jo.a(ref disposable);
						data = (Stream)disposable;
					}
				}
			}
			finally
			{
				if ((object)input != (object)this.inputStream)
				{
					disposable = input;
					sbx200jo.a(ref disposable);
					input = (Stream)disposable;
				}
			}
			return;
		}


		public string InputFile
		{
			get 
			{
				return this.GetInputFile();
			}
			set 
			{
				this.SetInputFile(value);
			}
		}

		public string DataFile
		{
			get 
			{
				return this.GetDataFile();
			}
			set 
			{
				this.SetDataFile(value);
			}
		}

		public string OutputFile
		{
			get 
			{
				return this.GetOutputFile();
			}
			set 
			{
				this.SetOutputFile(value);
			}
		}

		public Stream InputStream
		{
			get 
			{
				return this.GetInputStream();
			}
			set 
			{
				this.SetInputStream(value);
			}
		}

		public Stream DataStream
		{
			get 
			{
				return this.GetDataStream();
			}
			set 
			{
				this.SetDataStream(value);
			}
		}
		
		public Stream OutputStream
		{
			get 
			{
				return this.GetOutputStream();
			}
			set 
			{
				this.SetOutputStream(value);
			}
		}
		
		public byte [] InputBytes
		{
			get 
			{
				return this.GetInputBytes();
			}
			set 
			{
				this.SetInputBytes(value);
			}
		}
	
		public byte [] DataBytes
		{
			get 
			{
				return this.GetDataBytes();
			}
			set 
			{
				this.SetDataBytes(value);
			}
		}

		public byte [] OutputBytes
		{
			get 
			{
				return this.GetOutputBytes();
			}
		}
	
		public string DataURI
		{
			get 
			{
				return this.GetDataURI();
			}
		}
	
		public string DataFileName
		{
			get 
			{
				return this.GetDataFileName();
			}
		}

		
		/// <summary>
		/// Exposed under the name SignatureValidity; the value is the one set by
		/// ProcessVerificationResult.
		/// </summary>
		[sbx200jl("SignatureValidity")]
		public int SignatureValidationResult
		{
			get 
			{
				return this.GetSignatureValidationResult();
			}
		}
	
			
		public sbx200w SigningCertificate
		{
			get 
			{
				return this.GetSigningCertificate();
			}
		}
	
			
		public sbx200u Certificates
		{
			get 
			{
				return this.GetCertificates();
			}
		}
	
		public string ValidatedSigningTime
		{
			get 
			{
				return this.GetValidatedSigningTime();
			}
		}
	
		/// <summary>
		/// Every component returns the single shared ComponentInfo.
		/// </summary>
		public override sbx200t.lj cd()
		{
			return ComponentInfo.Instance;
		}

		public static void RegisterInfo(sbx200t.lj info)
		{
			sbx200t.b(info);
			return;
		}

		public static void UnregisterInfo(sbx200t.lj info)
		{
			sbx200t.a(info);
			return;
		}

		/// <summary>
		/// Factory and registration descriptor for the component. Its only instance is created in
		/// the static constructor.
		/// </summary>
		public class ComponentInfo : sbx200kg.li
		{

			public static readonly ComponentInfo Instance;

			protected ComponentInfo()
			{
			}

			static ComponentInfo()
			{
				Instance = new ComponentInfo();
			}

			public override Type ce()
			{
				return typeof(MessageTimestampVerifierComponent);
			}

			/// <summary>
			/// Creates a new component, passing owner and data straight to its constructor.
			/// </summary>
			public override object cf(object owner, object data)
			{
				return new MessageTimestampVerifierComponent(owner, data);
			}

			/// <summary>
			/// cg and ch route back to the outer class's RegisterInfo and UnregisterInfo, which
			/// call sbx200t.b and sbx200t.a.
			/// </summary>
			public override void cg()
			{
				MessageTimestampVerifierComponent.RegisterInfo(this);
				return;
			}

			public override void ch()
			{
				MessageTimestampVerifierComponent.UnregisterInfo(this);
				return;
			}
		}
	}
}
