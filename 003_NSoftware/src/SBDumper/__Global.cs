/*
 * Holds the package-wide dumper instance, aliases for the dumper enumeration values, the bit flags
 * that TElDumperEvent.SaveToString tests, and helper routines. The helpers format a timestamp,
 * escape control characters for display, and send either a single string or every string of a
 * TElStringList to a file, the console, the system log or the debugger. Each list variant walks
 * the list from index 0 to Count - 1. The console, system log and debugger list variants forward
 * every entry to their single-string counterpart, while the file variant opens the file once and
 * writes all lines through one stream. File output appends UTF-8 text followed by CR LF.
 */
using System;
using System.Text;
using System.IO;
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
    ///  Contains type definitions for SBDumper. 
    ///  Examine this file to find the SBDumper data types and 
    ///  additional constants used.
    /// </summary>
    public class __Global
    {
        /// <summary>
        /// Created once when __Global is initialized, using the file name returned by SBUtils
        /// GetDumperFilename; Unit derives from __Global, so both expose this same instance.
        /// </summary>
        public static TElDumper Dumper = new TElDumper(SBUtils.__Global.GetDumperFilename(), false);//High level dumper
        //constants
        public const TSBDumperDetailLevel  ddlNone = TSBDumperDetailLevel.ddlNone;
        public const TSBDumperDetailLevel  ddlFatal = TSBDumperDetailLevel.ddlFatal;
        public const TSBDumperDetailLevel  ddlError = TSBDumperDetailLevel.ddlError;
        public const TSBDumperDetailLevel  ddlWarning = TSBDumperDetailLevel.ddlWarning;
        public const TSBDumperDetailLevel  ddlInfo = TSBDumperDetailLevel.ddlInfo;
        public const TSBDumperDetailLevel  ddlDebug = TSBDumperDetailLevel.ddlDebug;
        public const TSBDumperDetailLevel  ddlTrace = TSBDumperDetailLevel.ddlTrace;
        public const TSBDumperRotationMode drmNoRotation = TSBDumperRotationMode.drmNoRotation;
        public const TSBDumperRotationMode drmDeleteOlder = TSBDumperRotationMode.drmDeleteOlder;
        public const TSBDumperRotationMode drmKeepOlder = TSBDumperRotationMode.drmKeepOlder;
        public const TSBDumperFlushMode dfmImmediateFlush = TSBDumperFlushMode.dfmImmediateFlush;
        public const TSBDumperFlushMode dfmUponReachingMaxCount = TSBDumperFlushMode.dfmUponReachingMaxCount;
        public const TSBDumperFlushMode dfmManual = TSBDumperFlushMode.dfmManual;
        public const TSBDumperContentType dctString = TSBDumperContentType.dctString;
        public const TSBDumperContentType dctBinary = TSBDumperContentType.dctBinary;
        public const int ERROR_DUMPER_NO_DUMP_FILE = 208897;
        /// <summary>
        /// Each flag is a separate bit, so the flags combine with OR; TIME | LEVEL | CONTENT is
        /// 0x001 | 0x002 | 0x100 = 0x103, and SaveToString tests each bit with (flags &amp; bit) ==
        /// bit.
        /// </summary>
        internal const int SB_DUMPER_FLAG_WRITE_TIME = 0x00000001;
        internal const int SB_DUMPER_FLAG_WRITE_LEVEL = 0x00000002;
        internal const int SB_DUMPER_FLAG_WRITE_PACKAGE = 0x00000004;
        internal const int SB_DUMPER_FLAG_WRITE_MODULE = 0x00000008;
        internal const int SB_DUMPER_FLAG_WRITE_CLASS = 0x00000010;
        internal const int SB_DUMPER_FLAG_WRITE_METHOD = 0x00000020;
        internal const int SB_DUMPER_FLAG_WRITE_THREADID = 0x00000040;
        internal const int SB_DUMPER_FLAG_WRITE_CONTENTTYPE = 0x00000080;
        internal const int SB_DUMPER_FLAG_WRITE_CONTENT = 0x00000100;
        internal const int SB_DUMPER_FLAG_WRITE_OBJECTID = 0x00000200;
        //utility methods
        internal static string DumperDateTimeToStr(DateTime Value)
        {
            // Splits the value into parts, then pads month, day, hour, minute and second to two
            // digits; year and milliseconds are written as IntToStr gives them, so 5 ms ends in
            // ".5" and 250 ms ends in ".250".
            ushort yy = 0, mm = 0, dd = 0, hh = 0, nn = 0, ss = 0, mss = 0;
            SBStrUtils.__Global.DecodeDateTime(Value,out yy,out mm,out dd,out hh,out nn,out ss,out mss);
            string Result = SBStrUtils.__Global.IntToStr(yy) + "-" + SBStrUtils.__Global.StringPadLeft(SBStrUtils.__Global.IntToStr(mm), '0', 2) + "-" + SBStrUtils.__Global.StringPadLeft(SBStrUtils.__Global.IntToStr(dd), '0', 2) + " " + SBStrUtils.__Global.StringPadLeft(SBStrUtils.__Global.IntToStr(hh), '0', 2) + ":" + SBStrUtils.__Global.StringPadLeft(SBStrUtils.__Global.IntToStr(nn), '0', 2) + ":" + SBStrUtils.__Global.StringPadLeft(SBStrUtils.__Global.IntToStr(ss), '0', 2) + "." + SBStrUtils.__Global.IntToStr(mss);
            return Result;
        }
        /// <summary>
        /// Returns the input unchanged, including null, when it holds no character below 0x20 other
        /// than CR and LF. Otherwise each such character becomes \x followed by two upper-case hex
        /// digits, so a tab (0x09) becomes "\x09" and 0x1B becomes "\x1B", and each backslash is
        /// doubled.
        /// </summary>
        internal static string EscapeConsoleString(string Str)
		{
			StringBuilder SB;
		    bool BackslashNeeded = false;
		    int StrLen = (Str != null) ? Str.Length : 0;
		    for (int i = 0; i < StrLen; i++)
		    {
                char ch = Str[i];
		        // The first pass only detects whether escaping is needed, so input with nothing to
		        // escape allocates no StringBuilder.
		        if (ch < 0x20 && ch != 0x0d && ch != 0x0a)
		        {
		            BackslashNeeded = true;
		            break;
		        }
		    }
		    if (!BackslashNeeded) return Str;
		    // Capacity starts at the input length, and escaped characters grow the builder as
		    // needed.
		    SB = new StringBuilder(StrLen);
		    for (int i = 0; i < StrLen; i++)
		    {
                char ch = Str[i];
		        if (ch < 0x20 && ch != 0x0d && ch != 0x0a)
		        {
		            SB.Append("\\x");
		            SB.Append(SBStrUtils.__Global.StringToUpperInvariant(SBUtils.__Global.IntToHex((int)ch, 2)));
		        }
		        else if (ch == '\\')
		        {
		            SB.Append("\\\\");
		        }
		        else
		        {
		            SB.Append(ch);
		        }
		    }
		    string Result = SB.ToString();
		    return Result;
		}
        //file-based output
        public static void WriteStringToFile(string S, string Filename)
        {
            FileStream Stream;
            // An existing file is opened for writing and positioned at its end, so new text is
            // appended, and FileShare.Read lets others read the file meanwhile.
            if (File.Exists(Filename))
            {
                Stream = new FileStream(Filename, FileMode.Open, FileAccess.Write, FileShare.Read);
                Stream.Position = Stream.Length;
            }
            else
            {
                // FileMode.Create is used only when the file does not yet exist.
                Stream = new FileStream(Filename, FileMode.Create, FileAccess.Write, FileShare.Read);
            }
            // The stream is opened before the try, so an exception while opening propagates with
            // nothing to dispose; once the stream is open, Dispose in finally closes it even if a
            // write fails.
            try
            {
                // If StrToUTF8 returns null, zero bytes are written and only the CR LF line break
                // is added.
                byte[] LocalBytes = SBStrUtils.__Global.StrToUTF8(S);
                Stream.Write(LocalBytes, 0, (LocalBytes != null) ? LocalBytes.Length : 0);
                Stream.Write(SBConstants.__Global.CRLFByteArray, 0, 2);
            }
            finally
            {
                Stream.Dispose();
            }
        }
        /// <summary>
        /// Appends every list entry as its own CR LF terminated line through a single stream,
        /// opened the same way as in WriteStringToFile; an empty list still creates the file if it
        /// is absent.
        /// </summary>
        public static void WriteStringsToFile(SBStringList.TElStringList Strings, string Filename)
        {
            FileStream Stream;
            if (File.Exists(Filename))
            {
                Stream = new FileStream(Filename, FileMode.Open, FileAccess.Write, FileShare.Read);
                Stream.Position = Stream.Length;
            }
            else
            {
                Stream = new FileStream(Filename, FileMode.Create, FileAccess.Write, FileShare.Read);
            }
            try
            {
                int i;
                byte[] LocalBytes;
                // Count - 1 is the inclusive upper bound, so a count of 0 gives -1 and the loop
                // body never runs.
                int intLocal1 = Strings.Count - 1;
                for (i = 0; i <= intLocal1; i++)
                {
                    LocalBytes = SBStrUtils.__Global.StrToUTF8(Strings[i]);
                    Stream.Write(LocalBytes, 0, (LocalBytes != null) ? LocalBytes.Length : 0);
                    Stream.Write(SBConstants.__Global.CRLFByteArray, 0, 2);
                }
            }
            finally
            {
                Stream.Dispose();
            }
        }
        //console-based output
        public static void WriteStringToConsole(string S)
        {
        }
        /// <summary>
        /// Forwards each entry, in list order, to WriteStringToConsole.
        /// </summary>
        public static void WriteStringsToConsole(SBStringList.TElStringList Strings)
        {
            var intLocal1 = Strings.Count - 1;
            for (int i = 0; i <= intLocal1; i++)
                WriteStringToConsole(Strings[i]);
        }
        //syslog output
        public static void WriteStringToSystemLog(string S)
        {
        }
        /// <summary>
        /// Forwards each entry, in list order, to WriteStringToSystemLog.
        /// </summary>
        public static void WriteStringsToSystemLog(SBStringList.TElStringList Strings)
        {
            int i;
            var intLocal1 = Strings.Count - 1;
            for (i = 0; i <= intLocal1; i++)
                WriteStringToSystemLog(Strings[i]);
        }
        //debugger output
        public static void WriteStringToDebugger(string S)
        {
        }
        /// <summary>
        /// Forwards each entry, in list order, to WriteStringToDebugger.
        /// </summary>
        public static void WriteStringsToDebugger(SBStringList.TElStringList Strings)
        {
            int i;
            var intLocal1 = Strings.Count - 1;
            for (i = 0; i <= intLocal1; i++)
                WriteStringToDebugger(Strings[i]);
        }
    }
}
