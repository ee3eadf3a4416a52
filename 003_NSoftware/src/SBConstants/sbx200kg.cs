/*
 * Maps named, string-valued settings onto process-wide state: logging switches on the global
 * dumper, cookie sharing, the hardware crypto policy, the OCSP hash algorithm, and flags and
 * limits held in other libraries' globals. The override cb reads a setting by name and the
 * override cc writes one. Both walk the same chain of 24 names, and anything unmatched goes to the
 * base class. Text is converted through the single li.a instance, and composite settings go
 * through paired helpers that render state as comma-separated names and parse it back. Apart from
 * the cookie mode kept per instance in ajx, every setting lives in static globals, so a write
 * through one instance is seen by all others.
 */
using System.IO;
using SBDumper;
using SBCookieMgr;
using SBCryptoProvBuiltInEx;
using SBCryptoProvBuiltIn;
using SBCertValidator;
using SBHTTPSClient;
using SBOCSPClient;
using SBPublicKeyCrypto;
using SBRandom;
using SBStreams;
using SBStrUtils;
using SBSSLCommon;
using SBASN1Tree;
using SBSSLServer;
using SBSocket;
using SBSymmetricCrypto;
using SBUtils;

namespace SBConstants
{
	/// <summary>
	/// Extends sbx200t with the extra setting names; the nested li type serves as both its factory
	/// and the converter instance used by cb and cc.
	/// </summary>
	public class sbx200kg : sbx200t
	{
		/// <summary>
		/// Values stored in ajx. The constructor starts it at 0, al only ever stores 0 or 2, and fn
		/// also has a name for 1.
		/// </summary>
		private const int CookieCachingOff = 0;
		private const int CookieCachingLocal = 1;
		private const int CookieCachingGlobal = 2;

		/// <summary>Cookie caching mode.</summary>
		protected int ajx;

		/// <summary>Retrieves a set of values which determine the logging destination(s).</summary>
		protected string fh()
		{
			// Destination names come out in the fixed order file, console, systemlog, debugger,
			// whatever order they were given to b4. With no dumper the empty starting value is
			// returned unchanged.
			string result = "";
			if (SBDumper.__Global.Dumper == null)
			{
				return result;
			}

			if (SBDumper.__Global.Dumper.DumpToFile)
			{
				result = "file";
			}

			if (SBDumper.__Global.Dumper.DumpToConsole)
			{
				if (!sbx200jo.y(result))
				{
					result = result + ",";
				}

				result = result + "console";
			}

			if (SBDumper.__Global.Dumper.DumpToSystemLog)
			{
				if (!sbx200jo.y(result))
				{
					result = result + ",";
				}

				result = result + "systemlog";
			}

			if (SBDumper.__Global.Dumper.DumpToDebugger)
			{
				if (!sbx200jo.y(result))
				{
					result = result + ",";
				}

				result = result + "debugger";
			}

			return result;
		}

		/// <summary>Sets a value which determines the logging destination.</summary>
		protected void b4(string value)
		{
			if (SBDumper.__Global.Dumper == null)
			{
				return;
			}

			try
			{
				// Semicolons are turned into commas first, so either character works as a
				// separator. The whole value then passes through sbx200jo.v and sbx200jo.f before
				// any comparison.
				string item = sbx200jo.f(sbx200jo.v(SBStrUtils.__Global.StringReplace(value, ";", ",")));
				// All four destinations are cleared before parsing, so the new value replaces the
				// earlier set instead of adding to it, and a value of none leaves every
				// destination off.
				SBDumper.__Global.Dumper.DumpToFile = false;
				SBDumper.__Global.Dumper.DumpToConsole = false;
				SBDumper.__Global.Dumper.DumpToSystemLog = false;
				SBDumper.__Global.Dumper.DumpToDebugger = false;
				if (sbx200jo.y(item) || SBStrUtils.__Global.StringEquals(item, "none", true))
				{
					return;
				}

				string[] parts = SBStrUtils.__Global.StringSplit(item, ',', true);
				if (parts != null)
				{
					for (int i = 0; i < parts.Length; i++)
					{
						item = sbx200jo.v(parts[i]);
						if (SBStrUtils.__Global.StringEquals(item, "file", true))
						{
							SBDumper.__Global.Dumper.DumpToFile = true;
						}
						else if (SBStrUtils.__Global.StringEquals(item, "console", true))
						{
							SBDumper.__Global.Dumper.DumpToConsole = true;
						}
						else if (SBStrUtils.__Global.StringEquals(item, "systemlog", true))
						{
							SBDumper.__Global.Dumper.DumpToSystemLog = true;
						}
						else if (SBStrUtils.__Global.StringEquals(item, "debugger", true))
						{
							SBDumper.__Global.Dumper.DumpToDebugger = true;
						}
						else
						{
							// An unknown name stops the loop, but destinations switched on by
							// earlier names stay on. For file,bogus, DumpToFile ends true and the
							// other three remain false once the exception is caught below and
							// handed to sbx200ki.a.
							throw new sbx200n(1048580, "Invalid value");
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				sbx200ki.a(ex);
			}
		}

		/// <summary>Retrieves a set of values which determine logging details to be included.</summary>
		protected string fi()
		{
			// The ten detail flags are rendered in the fixed order time, level, package, module,
			// class, method, threadid, objectid, contenttype, content; b5 accepts exactly these
			// names.
			string result = "";
			if (SBDumper.__Global.Dumper == null)
			{
				return result;
			}

			if (SBDumper.__Global.Dumper.IncludeTime)
			{
				result = "time";
			}

			if (SBDumper.__Global.Dumper.IncludeLevel)
			{
				if (!sbx200jo.y(result))
				{
					result = result + ",";
				}

				result = result + "level";
			}

			if (SBDumper.__Global.Dumper.IncludePackage)
			{
				if (!sbx200jo.y(result))
				{
					result = result + ",";
				}

				result = result + "package";
			}

			if (SBDumper.__Global.Dumper.IncludeModule)
			{
				if (!sbx200jo.y(result))
				{
					result = result + ",";
				}

				result = result + "module";
			}

			if (SBDumper.__Global.Dumper.IncludeClass)
			{
				if (!sbx200jo.y(result))
				{
					result = result + ",";
				}

				result = result + "class";
			}

			if (SBDumper.__Global.Dumper.IncludeMethod)
			{
				if (!sbx200jo.y(result))
				{
					result = result + ",";
				}

				result = result + "method";
			}

			if (SBDumper.__Global.Dumper.IncludeThreadID)
			{
				if (!sbx200jo.y(result))
				{
					result = result + ",";
				}

				result = result + "threadid";
			}

			if (SBDumper.__Global.Dumper.IncludeObjectID)
			{
				if (!sbx200jo.y(result))
				{
					result = result + ",";
				}

				result = result + "objectid";
			}

			if (SBDumper.__Global.Dumper.IncludeContentType)
			{
				if (!sbx200jo.y(result))
				{
					result = result + ",";
				}

				result = result + "contenttype";
			}

			if (SBDumper.__Global.Dumper.IncludeContent)
			{
				if (!sbx200jo.y(result))
				{
					result = result + ",";
				}

				result = result + "content";
			}

			return result;
		}

		/// <summary>Sets a value which determines logging details to be included.</summary>
		protected void b5(string value)
		{
			if (SBDumper.__Global.Dumper == null)
			{
				return;
			}

			try
			{
				string item = sbx200jo.f(sbx200jo.v(SBStrUtils.__Global.StringReplace(value, ";", ",")));
				// Every flag is reset first, so the parsed list fully replaces the earlier
				// selection rather than merging with it.
				SBDumper.__Global.Dumper.IncludeTime = false;
				SBDumper.__Global.Dumper.IncludeLevel = false;
				SBDumper.__Global.Dumper.IncludePackage = false;
				SBDumper.__Global.Dumper.IncludeModule = false;
				SBDumper.__Global.Dumper.IncludeClass = false;
				SBDumper.__Global.Dumper.IncludeMethod = false;
				SBDumper.__Global.Dumper.IncludeThreadID = false;
				SBDumper.__Global.Dumper.IncludeObjectID = false;
				SBDumper.__Global.Dumper.IncludeContentType = false;
				SBDumper.__Global.Dumper.IncludeContent = false;
				if (sbx200jo.y(item) || SBStrUtils.__Global.StringEquals(item, "none"))
				{
					return;
				}

				// all switches on every one of the ten flags and returns without splitting. It is
				// recognised only as the whole value, so a list such as time,all reaches the loop,
				// where all is not among the names and raises the invalid-value exception.
				if (SBStrUtils.__Global.StringEquals(item, "all"))
				{
					SBDumper.__Global.Dumper.IncludeTime = true;
					SBDumper.__Global.Dumper.IncludeLevel = true;
					SBDumper.__Global.Dumper.IncludePackage = true;
					SBDumper.__Global.Dumper.IncludeModule = true;
					SBDumper.__Global.Dumper.IncludeClass = true;
					SBDumper.__Global.Dumper.IncludeMethod = true;
					SBDumper.__Global.Dumper.IncludeThreadID = true;
					SBDumper.__Global.Dumper.IncludeObjectID = true;
					SBDumper.__Global.Dumper.IncludeContentType = true;
					SBDumper.__Global.Dumper.IncludeContent = true;
					return;
				}

				string[] parts = SBStrUtils.__Global.StringSplit(item, ',', true);
				if (parts != null)
				{
					for (int i = 0; i < parts.Length; i++)
					{
						item = sbx200jo.v(parts[i]);
						if (SBStrUtils.__Global.StringEquals(item, "time", true))
						{
							SBDumper.__Global.Dumper.IncludeTime = true;
						}
						else if (SBStrUtils.__Global.StringEquals(item, "level", true))
						{
							SBDumper.__Global.Dumper.IncludeLevel = true;
						}
						else if (SBStrUtils.__Global.StringEquals(item, "package", true))
						{
							SBDumper.__Global.Dumper.IncludePackage = true;
						}
						else if (SBStrUtils.__Global.StringEquals(item, "module", true))
						{
							SBDumper.__Global.Dumper.IncludeModule = true;
						}
						else if (SBStrUtils.__Global.StringEquals(item, "class", true))
						{
							SBDumper.__Global.Dumper.IncludeClass = true;
						}
						else if (SBStrUtils.__Global.StringEquals(item, "method", true))
						{
							SBDumper.__Global.Dumper.IncludeMethod = true;
						}
						else if (SBStrUtils.__Global.StringEquals(item, "threadid", true))
						{
							SBDumper.__Global.Dumper.IncludeThreadID = true;
						}
						else if (SBStrUtils.__Global.StringEquals(item, "objectid", true))
						{
							SBDumper.__Global.Dumper.IncludeObjectID = true;
						}
						else if (SBStrUtils.__Global.StringEquals(item, "contenttype", true))
						{
							SBDumper.__Global.Dumper.IncludeContentType = true;
						}
						else if (SBStrUtils.__Global.StringEquals(item, "content", true))
						{
							SBDumper.__Global.Dumper.IncludeContent = true;
						}
						else
						{
							// As in b4, flags set by names before an unknown one stay set after
							// the exception is caught.
							throw new sbx200n(1048580, "Invalid value");
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				sbx200ki.a(ex);
			}

		}

		/// <summary>Gets the list of filters applied to the log before saving.</summary>
		protected string fj()
		{
			string result;
			// With no dumper or no filters, the result is empty.
			if (SBDumper.__Global.Dumper == null || SBDumper.__Global.Dumper.Filters.Count == 0)
			{
				result = "";
				return result;
			}

			// Joins the filters with commas. With filters a, b, c: result starts as a, end is 2,
			// index 1 is within range so end becomes 3, the loop appends b (index 2) and c (index
			// 3 equals end, stop), giving a,b,c. With one filter, end is 0, the loop is skipped
			// and the result is just that filter.
			result = SBDumper.__Global.Dumper.Filters[0];
			int end = SBDumper.__Global.Dumper.Filters.Count - 1;
			int index = 1;
			if (index <= end)
			{
				end++;
				do
				{
					result = result + "," + SBDumper.__Global.Dumper.Filters[index];
				}
				while (++index != end);
			}

			return result;
		}

		/// <summary>Sets the list of filters to applied to the log before saving.</summary>
		protected void b6(string value)
		{
			if (SBDumper.__Global.Dumper == null)
			{
				return;
			}

			try
			{
				string item = sbx200jo.f(sbx200jo.v(SBStrUtils.__Global.StringReplace(value, ";", ",")));
				// The list is cleared before adding, so the value replaces all earlier filters. No
				// name is checked here, so any text becomes a filter.
				SBDumper.__Global.Dumper.Filters.Clear();
				if (sbx200jo.y(item))
				{
					return;
				}

				string[] parts = SBStrUtils.__Global.StringSplit(item, ',', true);
				if (parts != null)
				{
					for (int i = 0; i < parts.Length; i++)
					{
						item = sbx200jo.v(parts[i]);
						// Each part is stored after passing through sbx200jo.v. fj rejoins them
						// with commas, so a value written with semicolons reads back with commas.
						SBDumper.__Global.Dumper.Filters.Add(item);
					}
				}
			}
			catch (System.Exception ex)
			{
				sbx200ki.a(ex);
			}
		}

		/// <summary>Retrieves a value which logging detail level.</summary>
		protected string fk()
		{
			string result;
			// With no dumper the level reads as none. ddlNone and any level not listed also fall
			// to the default and read as none, which b7 maps back to ddlNone.
			if (SBDumper.__Global.Dumper == null)
			{
				result = "none";
				return result;
			}

			switch (SBDumper.__Global.Dumper.Level)
			{
				case TSBDumperDetailLevel.ddlFatal:
					result = "fatal";
					break;
				case TSBDumperDetailLevel.ddlError:
					result = "error";
					break;
				case TSBDumperDetailLevel.ddlWarning:
					result = "warning";
					break;
				case TSBDumperDetailLevel.ddlInfo:
					result = "info";
					break;
				case TSBDumperDetailLevel.ddlDebug:
					result = "debug";
					break;
				case TSBDumperDetailLevel.ddlTrace:
					result = "trace";
					break;
				default:
					result = "none";
					break;
			}

			return result;
		}

		/// <summary>Sets a value which logging detail level.</summary>
		protected void b7(string value)
		{
			if (SBDumper.__Global.Dumper == null)
			{
				return;
			}

			// Matching happens after normalising the text; nothing is reset beforehand, so an
			// invalid value leaves the current level untouched.
			value = sbx200jo.f(sbx200jo.v(value));
			if (sbx200jo.y(value) || SBStrUtils.__Global.StringEquals(value, "none", true))
			{
				SBDumper.__Global.Dumper.Level = TSBDumperDetailLevel.ddlNone;
			}
			else if (SBStrUtils.__Global.StringEquals(value, "fatal", true))
			{
				SBDumper.__Global.Dumper.Level = TSBDumperDetailLevel.ddlFatal;
			}
			else if (SBStrUtils.__Global.StringEquals(value, "error", true))
			{
				SBDumper.__Global.Dumper.Level = TSBDumperDetailLevel.ddlError;
			}
			else if (SBStrUtils.__Global.StringEquals(value, "warning", true))
			{
				SBDumper.__Global.Dumper.Level = TSBDumperDetailLevel.ddlWarning;
			}
			else if (SBStrUtils.__Global.StringEquals(value, "info", true))
			{
				SBDumper.__Global.Dumper.Level = TSBDumperDetailLevel.ddlInfo;
			}
			else if (SBStrUtils.__Global.StringEquals(value, "debug", true))
			{
				SBDumper.__Global.Dumper.Level = TSBDumperDetailLevel.ddlDebug;
			}
			else if (SBStrUtils.__Global.StringEquals(value, "trace", true))
			{
				SBDumper.__Global.Dumper.Level = TSBDumperDetailLevel.ddlTrace;
			}
			else
			{
				// Unlike b4, b5 and b6, there is no try block here, so this exception reaches
				// whoever called cc with LogLevel.
				throw new sbx200n(1048580, "Invalid value");
			}

		}

		/// <summary>Retrieves a value which determines the way the log file should be rotated when passing the max event count mark.</summary>
		protected string fl()
		{
			string result;
			if (SBDumper.__Global.Dumper == null)
			{
				result = "none";
				return result;
			}

			// drmNoRotation has no case of its own and reads as none, the same text b8 turns back
			// into drmNoRotation.
			switch (SBDumper.__Global.Dumper.RotationMode)
			{
				case TSBDumperRotationMode.drmDeleteOlder:
					result = "deleteolder";
					break;
				case TSBDumperRotationMode.drmKeepOlder:
					result = "keepolder";
					break;
				default:
					result = "none";
					break;
			}

			return result;
		}

		/// <summary>Sets a value which determines the way the log file should be rotated when passing the max event count mark.</summary>
		protected void b8(string value)
		{
			if (SBDumper.__Global.Dumper == null)
			{
				return;
			}

			value = sbx200jo.f(sbx200jo.v(value));
			if (sbx200jo.y(value) || SBStrUtils.__Global.StringEquals(value, "none", true))
			{
				SBDumper.__Global.Dumper.RotationMode = TSBDumperRotationMode.drmNoRotation;
			}
			else if (SBStrUtils.__Global.StringEquals(value, "deleteolder", true))
			{
				SBDumper.__Global.Dumper.RotationMode = TSBDumperRotationMode.drmDeleteOlder;
			}
			else if (SBStrUtils.__Global.StringEquals(value, "keepolder", true))
			{
				SBDumper.__Global.Dumper.RotationMode = TSBDumperRotationMode.drmKeepOlder;
			}
			else
			{
				// As in b7, this exception is not caught here, and the rotation mode keeps its
				// earlier value.
				throw new sbx200n(1048580, "Invalid value");
			}

		}

		/// <summary>Retrieves a value which determines the way the log file should be flushed to disk.</summary>
		protected string fm()
		{
			string result;
			if (SBDumper.__Global.Dumper == null)
			{
				result = "none";
				return result;
			}

			// dfmManual has no case of its own and reads as none, which b9 maps back to dfmManual;
			// immediate and maxcount round-trip unchanged.
			switch (SBDumper.__Global.Dumper.FlushMode)
			{
				case TSBDumperFlushMode.dfmImmediateFlush:
					result = "immediate";
					break;
				case TSBDumperFlushMode.dfmUponReachingMaxCount:
					result = "maxcount";
					break;
				default:
					result = "none";
					break;
			}

			return result;
		}

		/// <summary>Sets a value which determines the way the log file should be flushed to disk.</summary>
		protected void b9(string value)
		{
			if (SBDumper.__Global.Dumper == null)
			{
				return;
			}

			value = sbx200jo.f(sbx200jo.v(value));
			if (sbx200jo.y(value) || SBStrUtils.__Global.StringEquals(value, "none", true))
			{
				SBDumper.__Global.Dumper.FlushMode = TSBDumperFlushMode.dfmManual;
			}
			else if (SBStrUtils.__Global.StringEquals(value, "immediate", true))
			{
				SBDumper.__Global.Dumper.FlushMode = TSBDumperFlushMode.dfmImmediateFlush;
			}
			else if (SBStrUtils.__Global.StringEquals(value, "maxcount", true))
			{
				SBDumper.__Global.Dumper.FlushMode = TSBDumperFlushMode.dfmUponReachingMaxCount;
			}
			else
			{
				// An unknown flush mode propagates to the caller and leaves FlushMode as it was.
				throw new sbx200n(1048580, "Invalid value");
			}

		}

		/// <summary>Retrieves a value which determines currently whether a shared cookie storage should be used by all cryptographic SecureBlackbox components.</summary>
		protected string fn()
		{
			string result;
			// Reads only this instance's ajx, not global state. A value outside 0 to 2 yields
			// whatever sbx200jo.i returns.
			switch (ajx)
			{
				case CookieCachingOff:
					result = "off";
					break;
				case CookieCachingLocal:
					result = "local";
					break;
				case CookieCachingGlobal:
					result = "global";
					break;
				default:
					result = sbx200jo.i();
					break;
			}

			return result;
		}

		/// <summary>Determines currently whether a shared cookie storage should be used by all cryptographic SecureBlackbox components.</summary>
		protected virtual void al(string value)
		{
			// Only off and global are accepted. local, though fn can report it, is rejected with
			// the same invalid-value code as any other text, and the exception is not caught here.
			// The method is virtual, so a subclass can accept more.
			if (SBStrUtils.__Global.StringEqualsIgnoreCase(value, "off"))
			{
				ajx = CookieCachingOff;
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(value, "global"))
			{
				ajx = CookieCachingGlobal;
			}
			else
			{
				throw new sbx200n(1048580, "Invalid value");
			}

		}

		/// <summary>Allows to access the shared cookie storage as binary data.</summary>
		protected string fo()
		{
			// The result starts as sbx200jo.i, and that value is returned unchanged when there is
			// no shared cookie storage.
			string result = sbx200jo.i();
			if (SBCookieMgr.__Global.GlobalCookies == null)
			{
				return result;
			}

			System.IO.MemoryStream stream = new System.IO.MemoryStream();
			try
			{
				// The cookies are serialised into a fresh memory stream, read back as bytes and
				// turned into a string with StringOfBytes; ca uses BytesOfString for the opposite
				// direction.
				SBCookieMgr.__Global.GlobalCookies.SaveToStream(stream);
				byte[] data = SBStreams.__Global.StreamReadAll(stream);
				result = SBUtils.__Global.StringOfBytes(data);
			}
			finally
			{
				// The stream is handed to sbx200jo.a by reference on every path, including when
				// saving throws, and the possibly replaced reference is cast back.
				object disposable = stream;
				sbx200jo.a(ref disposable);
				stream = (System.IO.MemoryStream)disposable;
			}

			return result;
		}

		/// <summary>Allows to access the shared cookie storage as binary data.</summary>
		protected void ca(string value)
		{
			// Without shared cookie storage, the write is dropped with no error.
			if (SBCookieMgr.__Global.GlobalCookies == null)
			{
				return;
			}

			byte[] data = SBUtils.__Global.BytesOfString(value);
			System.IO.MemoryStream stream = new System.IO.MemoryStream();
			try
			{
				SBStreams.__Global.StreamWrite(stream, data);
				// Writing leaves the position at the end of the data, so it is rewound to 0.
				// Otherwise LoadFromStream would start past the bytes just written.
				SBStreams.__Global.SetStreamPosition(stream, 0L);
				try
				{
					// Only load failures are caught and handed to sbx200ki.a. Errors while
					// building the stream fall outside this inner try and reach the caller.
					SBCookieMgr.__Global.GlobalCookies.LoadFromStream(stream);
				}
				catch (System.Exception ex)
				{
					sbx200ki.a(ex);
				}
			}
			finally
			{
				object disposable = stream;
				sbx200jo.a(ref disposable);
				stream = (System.IO.MemoryStream)disposable;
			}
		}

		/// <summary>Retrieves a value which determines the preferred usage policy for third-party hardware cryptography subsystems.</summary>
		protected string fp()
		{
			string result;
			// Reads the policy from the options of the built-in extended crypto provider. A policy
			// with no case here reads as an empty string rather than raising an error.
			switch ((SBCryptoProvBuiltInEx.__Global.BuiltInCryptoProviderEx().Options as TElBuiltInCryptoProviderOptions).HardwareCryptoUsePolicy)
			{
				case TSBHardwareCryptoUsePolicy.hcupAuto:
					result = "auto";
					break;
				case TSBHardwareCryptoUsePolicy.hcupEnable:
					result = "enable";
					break;
				case TSBHardwareCryptoUsePolicy.hcupDisable:
					result = "disable";
					break;
				default:
					result = "";
					break;
			}

			return result;
		}

		/// <summary>Determines the preferred usage policy for third-party hardware cryptography subsystems.</summary>
		protected void cc(string value)
		{
			// Accepts auto, enable or disable. Any other value changes nothing and raises no
			// error, unlike the logging setters.
			if (SBStrUtils.__Global.StringEquals(value, "auto", true))
			{
				(SBCryptoProvBuiltInEx.__Global.BuiltInCryptoProviderEx().Options as TElBuiltInCryptoProviderOptions).HardwareCryptoUsePolicy = TSBHardwareCryptoUsePolicy.hcupAuto;
			}
			else if (SBStrUtils.__Global.StringEquals(value, "enable", true))
			{
				(SBCryptoProvBuiltInEx.__Global.BuiltInCryptoProviderEx().Options as TElBuiltInCryptoProviderOptions).HardwareCryptoUsePolicy = TSBHardwareCryptoUsePolicy.hcupEnable;
			}
			else if (SBStrUtils.__Global.StringEquals(value, "disable", true))
			{
				(SBCryptoProvBuiltInEx.__Global.BuiltInCryptoProviderEx().Options as TElBuiltInCryptoProviderOptions).HardwareCryptoUsePolicy = TSBHardwareCryptoUsePolicy.hcupDisable;
			}
		}

		/// <summary>Specifies the default hash algorithm used for issuing OCSP requests.</summary>
		protected string fq()
		{
			// The global OCSP hash algorithm is passed through sbx200kj.d; cd writes it back
			// through sbx200kj.e.
			string result = sbx200kj.d(SBOCSPClient.__Global.GetOCSPHashAlgorithm());
			return result;
		}

		/// <summary>Specifies the default hash algorithm used for issuing OCSP requests.</summary>
		protected void cd(string value)
		{
			SBOCSPClient.__Global.SetOCSPHashAlgorithm(sbx200kj.e(value));
		}

		/// <summary>Override for GetKeyword</summary>
		protected override string cb(string name)
		{
			string result;
			// Names are tested in sequence and the first match wins. The same 24 names appear in
			// the same order in cc, so a new setting has to be added to both. Every result passes
			// through li.a, the instance cd() returns.
			if (SBStrUtils.__Global.StringEquals(name, "UseSharedSystemStorages", true))
			{
				result = ((sbx200t.lj)li.a).a(SBCertValidator.__Global.G_UseSharedSystemStorages);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "IgnoreExpiredMSCTLSigningCert", true))
			{
				result = ((sbx200t.lj)li.a).a(SBCertValidator.__Global.G_IgnoreExpiredMSCTLSigningCert);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "CheckKeyIntegrityBeforeUse", true))
			{
				result = ((sbx200t.lj)li.a).a(SBPublicKeyCrypto.__Global.G_CheckKeyIntegrityBeforeUse);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "UseSystemRandom", true))
			{
				result = ((sbx200t.lj)li.a).a(SBRandom.__Global.G_UseSystemRandom);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "DefDeriveKeyIterations", true))
			{
				// Integer globals are cast to long, so the long overload of the converter is
				// chosen.
				result = ((sbx200t.lj)li.a).a((long)SBSymmetricCrypto.__Global.G_DefDeriveKeyIterations);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "EnableClientSideSSLFFDHE", true))
			{
				result = ((sbx200t.lj)li.a).a(SBSSLCommon.__Global.SSLEnvironment().EnableClientSideFFDHE);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "MaxASN1BufferLength", true))
			{
				result = ((sbx200t.lj)li.a).a((long)SBASN1Tree.__Global.G_MaxASN1BufferLength);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "MaxASN1TreeDepth", true))
			{
				result = ((sbx200t.lj)li.a).a((long)SBASN1Tree.__Global.G_MaxASN1TreeDepth);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "ASN1UseGlobalTagCache", true))
			{
				result = ((sbx200t.lj)li.a).a(SBASN1Tree.__Global.G_ASN1UseGlobalTagCache);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "ServerSSLDHKeyLength", true))
			{
				result = ((sbx200t.lj)li.a).a((long)SBSSLServer.__Global.G_SSLDHKeyLength);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "HardwareCryptoUsePolicy", true))
			{
				// Composite settings are first rendered as text by their helper methods, then
				// passed through the same converter as the scalar ones.
				result = ((sbx200t.lj)li.a).a(fp());
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "HttpUserAgent"))
			{
				result = ((sbx200t.lj)li.a).a(SBHTTPSClient.__Global.HTTPGetUserAgent());
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "CookieCaching"))
			{
				result = ((sbx200t.lj)li.a).a(fn());
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "GlobalCookies"))
			{
				result = ((sbx200t.lj)li.a).a(fo());
			}
			else if (SBStrUtils.__Global.StringEquals(name, "LogFile", true))
			{
				// With no dumper, the log file name reads as empty.
				result = ((sbx200t.lj)li.a).a(SBDumper.__Global.Dumper != null ? SBDumper.__Global.Dumper.DumpFile : "");
			}
			else if (SBStrUtils.__Global.StringEquals(name, "LogDestination", true))
			{
				result = ((sbx200t.lj)li.a).a(fh());
			}
			else if (SBStrUtils.__Global.StringEquals(name, "LogDetails", true))
			{
				result = ((sbx200t.lj)li.a).a(fi());
			}
			else if (SBStrUtils.__Global.StringEquals(name, "LogLevel", true))
			{
				result = ((sbx200t.lj)li.a).a(fk());
			}
			else if (SBStrUtils.__Global.StringEquals(name, "LogRotationMode", true))
			{
				result = ((sbx200t.lj)li.a).a(fl());
			}
			else if (SBStrUtils.__Global.StringEquals(name, "LogFlushMode", true))
			{
				result = ((sbx200t.lj)li.a).a(fm());
			}
			else if (SBStrUtils.__Global.StringEquals(name, "LogMaxEventCount", true))
			{
				if (SBDumper.__Global.Dumper != null)
				{
					// The event count is read from the dumper only when one exists; otherwise it
					// reads as 0.
					result = ((sbx200t.lj)li.a).a((long)SBDumper.__Global.Dumper.MaxEventCount);
				}
				else
				{
					result = ((sbx200t.lj)li.a).a(0L);
				}

			}
			else if (SBStrUtils.__Global.StringEquals(name, "LogFilters", true))
			{
				result = ((sbx200t.lj)li.a).a(fj());
			}
			else if (SBStrUtils.__Global.StringEquals(name, "OCSPHashAlgorithm", true))
			{
				result = ((sbx200t.lj)li.a).a(fq());
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "UseOwnDNSResolver"))
			{
				result = ((sbx200t.lj)li.a).a(SBSocket.__Global.G_UseOwnDNSResolver);
			}
			else
			{
				// Any name not matched above is left to the base class.
				result = base.cb(name);
			}

			return result;
		}

		/// <summary>Override for SetKeyword</summary>
		protected override void cc(string name, string value)
		{
			if (SBStrUtils.__Global.StringEquals(name, "UseSharedSystemStorages", true))
			{
				// Scalar settings hand both the incoming text and the current global value to
				// li.a, and the returned value replaces the global.
				SBCertValidator.__Global.G_UseSharedSystemStorages = ((sbx200t.lj)li.a).a(value, SBCertValidator.__Global.G_UseSharedSystemStorages);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "IgnoreExpiredMSCTLSigningCert", true))
			{
				SBCertValidator.__Global.G_IgnoreExpiredMSCTLSigningCert = ((sbx200t.lj)li.a).a(value, SBCertValidator.__Global.G_IgnoreExpiredMSCTLSigningCert);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "CheckKeyIntegrityBeforeUse", true))
			{
				SBPublicKeyCrypto.__Global.G_CheckKeyIntegrityBeforeUse = ((sbx200t.lj)li.a).a(value, SBPublicKeyCrypto.__Global.G_CheckKeyIntegrityBeforeUse);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "UseSystemRandom", true))
			{
				SBRandom.__Global.G_UseSystemRandom = ((sbx200t.lj)li.a).a(value, SBRandom.__Global.G_UseSystemRandom);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "DefDeriveKeyIterations", true))
			{
				SBSymmetricCrypto.__Global.G_DefDeriveKeyIterations = ((sbx200t.lj)li.a).a(value, SBSymmetricCrypto.__Global.G_DefDeriveKeyIterations);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "EnableClientSideSSLFFDHE", true))
			{
				SBSSLCommon.__Global.SSLEnvironment().EnableClientSideFFDHE = ((sbx200t.lj)li.a).a(value, SBSSLCommon.__Global.SSLEnvironment().EnableClientSideFFDHE);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "MaxASN1BufferLength", true))
			{
				SBASN1Tree.__Global.G_MaxASN1BufferLength = ((sbx200t.lj)li.a).a(value, SBASN1Tree.__Global.G_MaxASN1BufferLength);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "MaxASN1TreeDepth", true))
			{
				SBASN1Tree.__Global.G_MaxASN1TreeDepth = ((sbx200t.lj)li.a).a(value, SBASN1Tree.__Global.G_MaxASN1TreeDepth);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "ASN1UseGlobalTagCache", true))
			{
				SBASN1Tree.__Global.G_ASN1UseGlobalTagCache = ((sbx200t.lj)li.a).a(value, SBASN1Tree.__Global.G_ASN1UseGlobalTagCache);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "ServerSSLDHKeyLength", true))
			{
				SBSSLServer.__Global.G_SSLDHKeyLength = ((sbx200t.lj)li.a).a(value, SBSSLServer.__Global.G_SSLDHKeyLength);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "HardwareCryptoUsePolicy", true))
			{
				// Text-valued settings go through li.a.b before reaching their helper. Here the
				// single-argument cc overload is chosen, not this method.
				cc(li.a.b(value));
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "HttpUserAgent"))
			{
				SBHTTPSClient.__Global.HTTPSetUserAgent(li.a.b(value));
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "CookieCaching"))
			{
				al(li.a.b(value));
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "GlobalCookies"))
			{
				ca(li.a.b(value));
			}
			else if (SBStrUtils.__Global.StringEquals(name, "LogFile", true))
			{
				// Setting the log file with no dumper does nothing.
				if (SBDumper.__Global.Dumper != null)
				{
					SBDumper.__Global.Dumper.DumpFile = li.a.b(value);
				}
			}
			else if (SBStrUtils.__Global.StringEquals(name, "LogDestination", true))
			{
				// Each logging helper returns without effect when no dumper exists. b4, b5 and b6
				// catch their own parse errors, while b7, b8 and b9 let them reach this method's
				// caller.
				b4(li.a.b(value));
			}
			else if (SBStrUtils.__Global.StringEquals(name, "LogDetails", true))
			{
				b5(li.a.b(value));
			}
			else if (SBStrUtils.__Global.StringEquals(name, "LogLevel", true))
			{
				b7(li.a.b(value));
			}
			else if (SBStrUtils.__Global.StringEquals(name, "LogRotationMode", true))
			{
				b8(li.a.b(value));
			}
			else if (SBStrUtils.__Global.StringEquals(name, "LogFlushMode", true))
			{
				b9(li.a.b(value));
			}
			else if (SBStrUtils.__Global.StringEquals(name, "LogMaxEventCount", true))
			{
				if (SBDumper.__Global.Dumper != null)
				{
					// Without a dumper, the event count write is skipped silently.
					SBDumper.__Global.Dumper.MaxEventCount = ((sbx200t.lj)li.a).a(value, SBDumper.__Global.Dumper.MaxEventCount);
				}

			}
			else if (SBStrUtils.__Global.StringEquals(name, "LogFilters", true))
			{
				b6(li.a.b(value));
			}
			else if (SBStrUtils.__Global.StringEquals(name, "OCSPHashAlgorithm", true))
			{
				cd(li.a.b(value));
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "UseOwnDNSResolver"))
			{
				SBSocket.__Global.G_UseOwnDNSResolver = ((sbx200t.lj)li.a).a(value, SBSocket.__Global.G_UseOwnDNSResolver);
			}
			else
			{
				// Names not matched above go to the base setter.
				base.cc(name, value);
			}

		}

		/// <summary>Assigns the shared cookie storage to the provided client instance when global caching is on.</summary>
		protected virtual void am(TElHTTPSClient client)
		{
			// A null client is ignored.
			if (client == null)
			{
				return;
			}

			// Only the global mode attaches the shared cookie manager. Off, local and any other
			// value set the client's manager to null, so calling this again after a mode change
			// detaches shared storage from that client.
			if (ajx == CookieCachingGlobal)
			{
				client.CookieManager = SBCookieMgr.__Global.GlobalCookies;
			}
			else
			{
				client.CookieManager = null;
			}

		}

		public sbx200kg(object A_0, object A_1) : base(A_0, A_1)
		{
			// Each new instance starts with cookie caching off, so am gives clients no shared
			// cookie manager until al stores global.
			ajx = CookieCachingOff;
		}

		public override sbx200t.lj cd()
		{
			// Every instance returns the same static li instance, which cb and cc also use for
			// conversions.
			return li.a;
		}

		/// <summary>
		/// Factory tied to sbx200kg: ce reports the sbx200kg type and cf builds a new instance from
		/// the two constructor arguments.
		/// </summary>
		public class li : sbx200t.lj
		{
			/// <summary>
			/// The one shared instance, created once by the static constructor before li is first
			/// used.
			/// </summary>
			public static readonly sbx200kg.li a;

			/// <summary>
			/// Protected, so only li itself and subclasses can create further instances.
			/// </summary>
			protected li() { }

			static li()
			{
				a = new sbx200kg.li();
			}

			public override System.Type ce()
			{
				return typeof(sbx200kg);
			}

			public override object cf(object A_0, object A_1)
			{
				return new sbx200kg(A_0, A_1);
			}
		}
	}
}
