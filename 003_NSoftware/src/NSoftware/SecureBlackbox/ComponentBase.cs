using System;
using System.IO;

namespace nsoftware.SecureBlackbox
{
	// The attributes the readable cores put on their class and members: the glue's component attributes under the
	// readable names (class name and product code sbx200jc, configuration property sbx200ji, method sbx200jg, event
	// sbx200jj, enumeration alias sbx200jl), as the PGP reader core sbx200eq carries them.
	public class ComponentNameAttribute : global::nsoftware.async.ZalreNo.sbx200jc
	{
		public ComponentNameAttribute(string className, int productCode, string options) : base(className, productCode, options)
		{
		}
	}

	public class ConfigPropertyAttribute : global::nsoftware.async.ZalreNo.sbx200ji
	{
	}

	public class MethodNameAttribute : global::nsoftware.async.ZalreNo.sbx200jg
	{
		public MethodNameAttribute(string name) : base(name)
		{
		}
	}

	public class EventNameAttribute : global::nsoftware.async.ZalreNo.sbx200jj
	{
		public EventNameAttribute(string name) : base(name)
		{
		}
	}

	public class EnumNameAttribute : global::nsoftware.async.ZalreNo.sbx200jl
	{
		public EnumNameAttribute(string name) : base(name)
		{
		}
	}

	/// <summary>
	/// Base of the readable component cores (PGPWriterCore): the component core of the glue with the toolkit-wide
	/// settings (sbx200kg, the base of the PGP reader core sbx200eq) under the readable names. GetConfigValue/
	/// SetConfigValue, GetComponentClass, Release and CallHook are its cb/cc, cd, cj and a(int, string, object).
	/// The helpers the cores call (CommonUtils, ComponentUtils, PGPConverter, ComponentRegistry) and their core-side
	/// key list (PGPKeyList) are nested here: a core on this base finds them before the namespace's own types of those
	/// names (nsoftware.SecureBlackbox.PGPKeyList is the public wrapper of the list), and they shadow nothing else.
	/// </summary>
	public class ComponentBase : SBConstants.sbx200kg
	{
		public delegate void KeyPassphraseNeededEventHandler(object sender, string keyID, string userID, bool mainKey, string[] passphrase, bool[] skip);

		public delegate void ProgressEventHandler(object sender, long current, long total, bool[] cancel);

		public ComponentBase(object owner, object context) : base(owner, context)
		{
		}

		/// <summary>Reads a setting by name; names the core does not know go to the toolkit-wide settings.</summary>
		protected virtual string GetConfigValue(string name)
		{
			return base.cb(name);
		}

		protected virtual void SetConfigValue(string name, string value)
		{
			base.cc(name, value);
		}

		protected override string cb(string name)
		{
			return GetConfigValue(name);
		}

		protected override void cc(string name, string value)
		{
			SetConfigValue(name, value);
		}

		/// <summary>Hands an internal hook (e.g. "PGPWriter.AfterPrepareWriter.PGPWriter") to an intercepting owner.</summary>
		protected void CallHook(int kind, string name, object obj)
		{
			a(kind, name, obj);
		}

		public virtual ComponentRegistry.ClassEntry GetComponentClass()
		{
			return null;
		}

		public override sbx200t.lj cd()
		{
			sbx200t.lj entry = GetComponentClass();
			return entry != null ? entry : base.cd();
		}

		/// <summary>Releases what the core owns.</summary>
		public virtual void Release()
		{
			base.cj();
		}

		public override void cj()
		{
			Release();
		}

		/// <summary>The class registry of the cores: the glue's class registration (sbx200t.b/a).</summary>
		public static class ComponentRegistry
		{
			/// <summary>A core class: its type and how to make one (the glue's class info: ce/cf/cg/ch).</summary>
			public abstract class ClassEntry : SBConstants.sbx200kg.li
			{
				public abstract Type GetComponentType();

				public abstract object CreateInstance(object owner, object context);

				public abstract void Register();

				public abstract void Unregister();

				public override Type ce()
				{
					return GetComponentType();
				}

				public override object cf(object A_0, object A_1)
				{
					return CreateInstance(A_0, A_1);
				}

				public override void cg()
				{
					Register();
				}

				public override void ch()
				{
					Unregister();
				}
			}

			public static void Register(ClassEntry entry)
			{
				sbx200t.b(entry);
			}

			public static void Unregister(ClassEntry entry)
			{
				sbx200t.a(entry);
			}
		}

		/// <summary>The class info of a core; also turns setting values into their text form and back.</summary>
		public abstract class ComponentClass : ComponentRegistry.ClassEntry
		{
			public string ValueToStr(int value)
			{
				return a((long)value);
			}

			public string ValueToStr(bool value)
			{
				return a(value);
			}

			public string ValueToStr(string value)
			{
				return a(value);
			}

			/// <summary>The number in the text; the current value when it holds none.</summary>
			public int StrToValue(string value, int defaultValue)
			{
				return a(value, defaultValue);
			}

			/// <summary>"true"/"1"/"yes" or "false"/"0"/"no"; the current value for other text.</summary>
			public bool StrToValue(string value, bool defaultValue)
			{
				return a(value, defaultValue);
			}

			public string ParseString(string value)
			{
				return b(value);
			}
		}

		/// <summary>The core-side PGP key list (the glue's list sbx200eo of glue keys PGPKey/sbx200el).</summary>
		public class PGPKeyList : SBUtils.sbx200eo
		{
			/// <summary>Copies the keys of the other list (the glue list's copy).</summary>
			public void Assign(sbx200jp source)
			{
				c(source);
			}
		}

		/// <summary>Value helpers of the cores, on the glue's helpers (sbx200jo).</summary>
		public static class CommonUtils
		{
			public static bool IsEmpty(string value)
			{
				return sbx200jo.y(value);
			}

			/// <summary>Raises the core exception with the code and text.</summary>
			public static void RaiseError(int code, string message)
			{
				sbx200jo.b(code, message);
			}

			/// <summary>Disposes the object (when disposable) and clears the reference.</summary>
			public static void Free(ref object obj)
			{
				sbx200jo.a(ref obj);
			}

			// one-element cells an event handler writes its answer into
			public static string[] ToRef(string value)
			{
				return sbx200jo.p(value);
			}

			public static bool[] ToRef(bool value)
			{
				return sbx200jo.b(value);
			}

			public static string FromRef(string[] cell)
			{
				return sbx200jo.a(cell);
			}

			public static bool FromRef(bool[] cell)
			{
				return sbx200jo.a(cell);
			}

			public static string IntToStr(int value)
			{
				return sbx200jo.a(value);
			}

			/// <summary>ISO 8601 text of the time; the empty time gives "".</summary>
			public static string DateToStr(DateTime value)
			{
				return sbx200jo.d(value);
			}

			/// <summary>The time of ISO 8601 text; "" gives the empty time.</summary>
			public static DateTime StrToDate(string value)
			{
				return sbx200jo.w(value);
			}

			/// <summary>Hexadecimal text of the byte range (the form the PGP reader core reads back non-armoured text in).</summary>
			public static string BytesToStr(byte[] data, int offset, int count)
			{
				return sbx200jo.b(data, offset, count);
			}

			/// <summary>Deletes the file when it is there.</summary>
			public static void DeleteFile(string path)
			{
				sbx200jo.l(path);
			}
		}

		/// <summary>Stream and error helpers of the cores (on sbx200ki).</summary>
		public static class ComponentUtils
		{
			/// <summary>Creates (or empties) a work file for reading and writing.</summary>
			public static Stream CreateFileStream(string path)
			{
				return sbx200ki.c(path);
			}

			/// <summary>Raises the failure as the core exception with the context text before its message (its code kept).</summary>
			public static void HandleError(Exception error, string message)
			{
				sbx200ki.a(error, message);
			}
		}

		/// <summary>PGP setting values to their names/codes and back (PGPValueConverter under the cores' names).</summary>
		public static class PGPConverter
		{
			public static string CompressionAlgorithmToStr(int value)
			{
				return PGPValueConverter.CompressionAlgorithmToName(value);
			}

			public static int StrToCompressionAlgorithm(string value)
			{
				return PGPValueConverter.NameToCompressionAlgorithm(value);
			}

			public static string HashAlgorithmToStr(int value)
			{
				return PGPValueConverter.HashAlgorithmToName(value);
			}

			public static int StrToHashAlgorithm(string value)
			{
				return PGPValueConverter.NameToHashAlgorithm(value);
			}

			public static string SymmetricAlgorithmToStr(int value)
			{
				return PGPValueConverter.SymmetricAlgorithmToName(value);
			}

			public static int StrToSymmetricAlgorithm(string value)
			{
				return PGPValueConverter.NameToSymmetricAlgorithm(value);
			}

			public static int ProtectionToInt(SBPGPConstants.TSBPGPProtectionType value)
			{
				return PGPValueConverter.ProtectionTypeToValue(value);
			}

			public static SBPGPConstants.TSBPGPProtectionType IntToProtection(int value)
			{
				return PGPValueConverter.ValueToProtectionType(value);
			}

			public static int SignBufferingMethodToInt(SBPGP.TSBPGPSignBufferingMethod value)
			{
				return PGPValueConverter.SignBufferingMethodToValue(value);
			}

			public static SBPGP.TSBPGPSignBufferingMethod IntToSignBufferingMethod(int value)
			{
				return PGPValueConverter.ValueToSignBufferingMethod(value);
			}
		}
	}
}
