/*
 * Records one diagnostic event and renders it as a line of text. The constructor captures the
 * event's level, source names, payload, content type, thread and object identifiers and a flag
 * mask, and stamps the event with the current UTC time from SBUtils. SaveToString reads only these
 * stored fields, and the flag mask decides which parts it emits, always in the same order: time,
 * thread, object, level, source path, content type, content. The properties expose the stored
 * values read-only, and Destroy blanks the payload and text fields before running the base class
 * cleanup.
 */
using System;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using SBStrUtils;
using SBBaseClasses;
using SBSSLCommon;
using SBX509;
using SBX509Ext;
using SBCMSUtils;
using SBPrivateKeyInfo;
using SBPublicKeyInfo;
using SBRDN;
using SBGeneralName;
using SBX509Crl;
using SBCustomCertStorage;
using SBSubjectPublicKeyInfo;
using SBOCSPCommon;
using SBPKCS11;
using SBPKCS12;
using SBJWT;
using SBJOSE;
using SBUtils;
using SBConstants;
using SBStringList;
using SBRandom;
using SBMessages;
using SBDataCoding;
using SBHTTPCommon;
using SBHTTPClient;
using Net = SBDataCoding.Net;
using SBASN1Tree;
using SBSPKAC;

using SBCOMBase;
using SBCOMUtils;
using SBHTTPHelpers;
using SBASN1;
using SBSHA;
using SBPasswords;
using SBRX509;
using SBRDNRFC1779;
using SBRDNRFC2253;
using SBRDNRFC4514;
using SBExtendedKeyUsage;
using SBCertificate;
using SBCertificateChain;
using SBSOAP;
using SBXMLCore;
using SBXMLUtils;
using SBXMLTransform;
using SBXMLEnc;
using SBXAdES;
using SBXAdESCommon;
using SBXAdEST;
using SBXAdESA;
using SBXAdESS;
using SBXAdESXA;
using SBXAdESXL;
using SBDSUtils;
using SBPGPUtils;
using SBPGPKeys;
using SBPGPKeysStorage;
using SBHash;
using SBDER;
using SBPGPMessages;
using SBCRLStorage;
using SBCAPI;
using SBXCHAIN;
using SBCAPICHAIN;
using SBSslClientAuthentication;
using SBMime;
using SBAccessControl;
using Appearance = SBDataCoding.Appearance;
using SBWinCertStorage;
using SBPEReader;
using SBPFXCombiner;
using SBSASLCommon;
using SBChatBase;
using SBIRC;
using SBRADIUSCommon;
using SBPOP3;
using SBIMAP;
using SBSMTP;
using SBHashSpock;
using SBOTPCommon;
using SBAuthU2F;
using SBAuthU2FCommon;
using SBSHA3;
using SBMLDSA;
using SBJSON;
using SBLDAPUtils;
using SBAlgorithm;

using HttpDownloader = SBHTTPClient.Downloader;
using HttpOption = SBHTTPClient.Option;
using HttpStatusCodes = SBAlgorithm.StatusCodes;
using HttpStatusInfo = SBAlgorithm.StatusInfo;
using SBThrowHelpers;

namespace SBDumper
{
	/// <summary>
	///  Describes an event recorder in the SBDumper.
	/// </summary>
	public class TElDumperEvent : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Severity of the event; SaveToString prints it through DetailLevelToStr when the level
		/// flag is set.
		/// </summary>
		protected TSBDumperDetailLevel FLevel;

		protected string FSourcePackage;

		protected string FSourceModule;

		protected string FSourceClass;

		protected string FSourceMethod;

		/// <summary>
		/// Chooses how FContent is rendered: dctString decodes it as UTF-8 and any other value goes
		/// through BinaryToString, while for the type tag only dctBinary prints "(b)" and every
		/// other value prints "(s)".
		/// </summary>
		protected TSBDumperContentType FContentType;

		protected byte[] FContent;

		protected string FThreadID;

		protected string FObjectID;

		protected DateTime FTime;

		/// <summary>
		/// Bit mask of SB_DUMPER_FLAG_WRITE_* values; each set bit switches on one segment of the
		/// text that SaveToString builds.
		/// </summary>
		protected uint FFlags;

		public TElDumperEvent(TSBDumperDetailLevel Level, string SourcePackage, string SourceModule, string SourceClass, string SourceMethod, byte[] Content, TSBDumperContentType ContentType, string ThreadID, string ObjectID, uint Flags) : base()
		{
			FLevel = Level;
			FSourcePackage = SourcePackage;
			FSourceModule = SourceModule;
			FSourceClass = SourceClass;
			FSourceMethod = SourceMethod;
			// The array reference is stored as given, so changes the caller makes to that array
			// afterwards show up in Content and in SaveToString.
			FContent = Content;
			FContentType = ContentType;
			FThreadID = ThreadID;
			FObjectID = ObjectID;
			// The timestamp is taken at construction rather than when the event is written out, so
			// SaveToString reports when the event was created.
			FTime = SBUtils.__Global.UTCNow();
			FFlags = Flags;
		}

		public override void Destroy()
		{
			// Replaces the payload with an empty array and the source and thread strings with
			// empty strings before the base cleanup runs.
			FContent = SBUtils.__Global.EmptyArray();
			FSourcePackage = "";
			FSourceModule = "";
			FSourceClass = "";
			FSourceMethod = "";
			FThreadID = "";
			base.Destroy();
		}

		/// <summary>
		/// Builds the line by appending segments, each followed by a space, in a fixed order; for
		/// example, flags 0x103 (time, level, content) on an info event with string content "hello"
		/// give "[time] (info) hello".
		/// </summary>
		public string SaveToString()
		{
			string TimeLabel;
			string Result = "";
			if ((FFlags & __Global.SB_DUMPER_FLAG_WRITE_TIME) == __Global.SB_DUMPER_FLAG_WRITE_TIME)
			{
				// DumperDateTimeToStr formats the value as year-month-day
				// hour:minute:second.milliseconds.
				TimeLabel = __Global.DumperDateTimeToStr(FTime);
				Result = Result + "[" + TimeLabel + "] ";
			}

			if ((FFlags & __Global.SB_DUMPER_FLAG_WRITE_THREADID) == __Global.SB_DUMPER_FLAG_WRITE_THREADID)
			{
				Result = Result + "(" + FThreadID + ") ";
			}

			if ((FFlags & __Global.SB_DUMPER_FLAG_WRITE_OBJECTID) == __Global.SB_DUMPER_FLAG_WRITE_OBJECTID)
			{
				// When StringIsEmpty reports the object ID as empty, the fixed "(------)" marker
				// keeps the column present instead of printing "()".
				if (SBStrUtils.__Global.StringIsEmpty(FObjectID))
				{
					Result = Result + "(------) ";
				}
				else
				{
					Result = Result + "(" + FObjectID + ") ";
				}
			}

			if ((FFlags & __Global.SB_DUMPER_FLAG_WRITE_LEVEL) == __Global.SB_DUMPER_FLAG_WRITE_LEVEL)
			{
				Result = Result + "(" + DetailLevelToStr(FLevel) + ") ";
			}

			// The four source flags share one segment, so that segment is emitted when any of them
			// is set.
			if (((((FFlags & __Global.SB_DUMPER_FLAG_WRITE_PACKAGE) == __Global.SB_DUMPER_FLAG_WRITE_PACKAGE)
			 || ((FFlags & __Global.SB_DUMPER_FLAG_WRITE_MODULE) == __Global.SB_DUMPER_FLAG_WRITE_MODULE))
			 || ((FFlags & __Global.SB_DUMPER_FLAG_WRITE_CLASS) == __Global.SB_DUMPER_FLAG_WRITE_CLASS))
			 || ((FFlags & __Global.SB_DUMPER_FLAG_WRITE_METHOD) == __Global.SB_DUMPER_FLAG_WRITE_METHOD))
			{
				// TimeLabel is reused here as a buffer for the colon-joined source path.
				TimeLabel = "";
				if ((FFlags & __Global.SB_DUMPER_FLAG_WRITE_PACKAGE) == __Global.SB_DUMPER_FLAG_WRITE_PACKAGE)
				{
					// Null or empty names appear as "<null>", so every flagged element still takes
					// its own colon-separated position.
					TimeLabel = TimeLabel + _DisplayEmptyElementPlaceholder(FSourcePackage) + ":";
				}

				if ((FFlags & __Global.SB_DUMPER_FLAG_WRITE_MODULE) == __Global.SB_DUMPER_FLAG_WRITE_MODULE)
				{
					TimeLabel = TimeLabel + _DisplayEmptyElementPlaceholder(FSourceModule) + ":";
				}

				if ((FFlags & __Global.SB_DUMPER_FLAG_WRITE_CLASS) == __Global.SB_DUMPER_FLAG_WRITE_CLASS)
				{
					TimeLabel = TimeLabel + _DisplayEmptyElementPlaceholder(FSourceClass) + ":";
				}

				if ((FFlags & __Global.SB_DUMPER_FLAG_WRITE_METHOD) == __Global.SB_DUMPER_FLAG_WRITE_METHOD)
				{
					// No colon follows the method name because it is always the last element.
					TimeLabel = TimeLabel + _DisplayEmptyElementPlaceholder(FSourceMethod);
				}

				// Drops the trailing colon left when the method flag is off; for example, package
				// "P" and class "C" build "P:C:", which is trimmed to "P:C".
				if (SBStrUtils.__Global.StringEndsWith(TimeLabel, ":"))
				{
					TimeLabel = SBStrUtils.__Global.StringSubstring(TimeLabel, 0, ((TimeLabel != null) ? TimeLabel.Length : 0) - 1);
				}

				Result = Result + TimeLabel + " ";
			}

			if ((FFlags & __Global.SB_DUMPER_FLAG_WRITE_CONTENTTYPE) == __Global.SB_DUMPER_FLAG_WRITE_CONTENTTYPE)
			{
				if (FContentType == TSBDumperContentType.dctBinary)
				{
					Result = Result + "(b) ";
				}
				else
				{
					Result = Result + "(s) ";
				}
			}

			if ((FFlags & __Global.SB_DUMPER_FLAG_WRITE_CONTENT) == __Global.SB_DUMPER_FLAG_WRITE_CONTENT)
			{
				if (FContentType == TSBDumperContentType.dctString)
				{
					Result = Result + SBStrUtils.__Global.UTF8ToStr(FContent);
				}
				else
				{
					// Non-string content is converted by BinaryToString rather than decoded as
					// UTF-8 text.
					Result = Result + SBUtils.__Global.BinaryToString(FContent);
				}
			}

			return Result;
		}

		/// <summary>
		///  The detail level of the event.
		/// </summary>
		public TSBDumperDetailLevel Level
		{
			get
			{
				return FLevel;
			}
		}

		public string SourcePackage
		{
			get
			{
				return FSourcePackage;
			}
		}

		public string SourceModule
		{
			get
			{
				return FSourceModule;
			}
		}

		public string SourceClass
		{
			get
			{
				return FSourceClass;
			}
		}

		public string SourceMethod
		{
			get
			{
				return FSourceMethod;
			}
		}

		public byte[] Content
		{
			get
			{
				return FContent;
			}
		}

		public string ThreadID
		{
			get
			{
				return FThreadID;
			}
		}

		public string ObjectID
		{
			get
			{
				return FObjectID;
			}
		}

		public DateTime Time
		{
			get
			{
				return FTime;
			}
		}

		/// <summary>
		/// Returns "&lt;null&gt;" for a null or zero-length string and the string itself otherwise,
		/// so a missing source name stays visible in the path.
		/// </summary>
		private static string _DisplayEmptyElementPlaceholder(string Element)
		{
			string
			OBrace = Element;
			string Result;
			if ((OBrace != null ? OBrace.Length : 0) == 0)
			{
				Result = "<null>";
			}
			else
			{
				Result = Element;
			}

			return Result;
		}

		/// <summary>
		/// Maps each level to a lower-case word; any value outside the seven listed cases yields
		/// "unknown".
		/// </summary>
		private static string DetailLevelToStr(TSBDumperDetailLevel Level)
		{
			string Result;
			switch (Level)
			{
				case TSBDumperDetailLevel.ddlFatal:
					Result = "fatal";
					break;
				case TSBDumperDetailLevel.ddlError:
					Result = "error";
					break;
				case TSBDumperDetailLevel.ddlWarning:
					Result = "warning";
					break;
				case TSBDumperDetailLevel.ddlInfo:
					Result = "info";
					break;
				case TSBDumperDetailLevel.ddlDebug:
					Result = "debug";
					break;
				case TSBDumperDetailLevel.ddlTrace:
					Result = "trace";
					break;
				case TSBDumperDetailLevel.ddlNone:
					Result = "none";
					break;
				default:
					Result = "unknown";
					break;
			}

			return Result;
		}
	}
}
