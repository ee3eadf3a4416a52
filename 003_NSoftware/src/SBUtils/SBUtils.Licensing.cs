using System;
using SBBaseClasses;
using SBLists;

namespace SBUtils
{
	/// <summary>
	/// The licence functions of the unit, joined to its processing units (SBSWISupport, SB_SWS_C_*, TElSwS*):
	/// SetLicenseKey runs the key through the registered units; a key counts as set only when the chain
	/// ends in the licence-information check with success. With no key set, CheckLicenseKey raises
	/// EElLicenseError, and the package checks refuse.
	/// </summary>
	public partial class __Global
	{
		// Which unit answers which code of the chain is not written in the files; only the entry unit (the outer
		// envelope check) and the final licence check are placed. Every other code reaches a failing unit.
		const int SwSEntryUnit = 0;
		const int SwSFinalUnit = 1;
		const int SwSFinalSuccess = 36;
		const int SwSMaxSteps = 256;

		internal static TElSwSBaseProcessingUnit[] G_SwSProcessingUnits = new TElSwSBaseProcessingUnit[128];
		internal static uint G_SwSID = SwSNewID();
		internal static NeoExchangeState G_NeoExchangeState;
		internal static IOuterLayer G_NeoExchangeIntf;

		static readonly object G_SwSLock = new object();
		static TElSwSLicenseInformation G_SwSLicense;
		static bool G_SwSKeySet;
		static string G_SwSRuntimeKey = "";
		static bool G_SwSUnitsRegistered;

		static uint SwSNewID()
		{
			byte[] b = new byte[4];
			System.Security.Cryptography.RandomNumberGenerator.Fill(b);
			return BitConverter.ToUInt32(b, 0);
		}

		static void SwSRegisterUnits()
		{
			if (G_SwSUnitsRegistered) return;
			G_SwSUnitsRegistered = true;
			for (int i = 0; i < G_SwSProcessingUnits.Length; i++)
				G_SwSProcessingUnits[i] = new TElSwSFailingProcessingUnit();
			RegisterProcessingUnit(SwSEntryUnit, TElSwSOuterEnvelopeUnit.MetaClass.Instance);
			RegisterProcessingUnit(SwSFinalUnit, SB_SWS_C_787AF4F1.MetaClass.Instance);
		}

		/// <summary>Runs unit Index on Stack and gives the code of the next one; -1 for a code no unit answers.</summary>
		internal static int InvokeSwSProcessingUnit(int Index, ArrayList Stack)
		{
			lock (G_SwSLock)
				SwSRegisterUnits();
			if (Index < 0 || Index >= G_SwSProcessingUnits.Length || G_SwSProcessingUnits[Index] == null)
				return -1;
			return G_SwSProcessingUnits[Index].Process(Stack);
		}

		internal static TElSwSLicenseInformation SwSGetLicense()
		{
			lock (G_SwSLock)
			{
				if (G_SwSLicense == null) G_SwSLicense = new TElSwSLicenseInformation();
				return G_SwSLicense;
			}
		}

		/// <summary>Sets the licence key (hexadecimal text). An empty key, or one the processing units refuse, leaves no key set.</summary>
		public static void SetLicenseKey(string Key)
		{
			lock (G_SwSLock)
			{
				G_SwSKeySet = false;
				G_SwSLicense = new TElSwSLicenseInformation();
				G_SwSRuntimeKey = Key ?? "";
			}
			string hex = HexDigitsOf(Key ?? "");
			if (hex.Length == 0 || hex.Length % 2 != 0)
				return;
			byte[] k = null;
			int n = 0;
			StringToBinary(hex, ref k, ref n);
			ArrayList stack = new ArrayList();
			bool ok = false;
			try
			{
				SwSPushByteArray(stack, SubArray(k, 0, n));
				int code = SwSEntryUnit;
				int last = -1;
				for (int step = 0; step < SwSMaxSteps && code >= 0; step++)
				{
					last = code;
					code = InvokeSwSProcessingUnit(code, stack);
					if (last == SwSFinalUnit) break;
				}
				ok = last == SwSFinalUnit && code == SwSFinalSuccess && SwSGetLicense().FValidationFailures == 0;
			}
			catch (Exception)
			{
				ok = false;
			}
			finally
			{
				SwSClearStack(stack);
			}
			lock (G_SwSLock)
				G_SwSKeySet = ok;
		}

		public static bool SwSLicenseKeySet()
		{
			lock (G_SwSLock)
				return G_SwSKeySet;
		}

		/// <summary>Raises EElLicenseError unless a valid licence key is set.</summary>
		public static void CheckLicenseKey()
		{
			if (!SwSLicenseKeySet())
				throw new EElLicenseError("No valid license key is set. Please call SetLicenseKey with your license key before using the components.");
		}

		/// <summary>True when the set key includes the package (or all packages, 0) and does not exclude it.</summary>
		public static bool SwSPackageIncluded(int Package)
		{
			if (!SwSLicenseKeySet()) return false;
			TElSwSLicenseInformation li = SwSGetLicense();
			if (li.FExcludedPackages.FirstIndexOf(Package) >= 0) return false;
			return li.FIncludedPackages.FirstIndexOf(Package) >= 0 || li.FIncludedPackages.FirstIndexOf(0) >= 0;
		}

		/// <summary>1 when a licence key is set (no trial limits), otherwise 0.</summary>
		public static uint GetTimeLen()
		{
			return SwSLicenseKeySet() ? 1u : 0u;
		}

		/// <summary>Days left of the set key's use period; 0 when no key is set or it has no end.</summary>
		public static int GetRemainingDays()
		{
			if (!SwSLicenseKeySet()) return 0;
			TElSwSLicenseInformation li = SwSGetLicense();
			if (IsEmptyDateTime(li.FUseToTime)) return 0;
			return Math.Max(0, (int)(li.FUseToTime - DateTime.UtcNow).TotalDays);
		}

		/// <summary>The key last given to SetLicenseKey.</summary>
		public static string GetRuntimeKey()
		{
			lock (G_SwSLock)
				return G_SwSRuntimeKey;
		}

		/// <summary>Name of the running executable, matched against the key's executable list.</summary>
		internal static string SB_SWS_C_787AF4F2()
		{
			string p = Environment.ProcessPath ?? "";
			return System.IO.Path.GetFileName(p);
		}

		/// <summary>Bytes identifying this machine (its name).</summary>
		public static byte[] GetC7()
		{
			return System.Text.Encoding.UTF8.GetBytes(Environment.MachineName ?? "");
		}

		#region processing-unit stack
		internal static void SwSPushInteger(ArrayList Stack, long Value)
		{
			Stack.Add(Value);
		}

		internal static long SwSPopInteger(ArrayList Stack)
		{
			object o = SwSPop(Stack);
			if (!(o is long)) throw new EElLicenseError("Invalid license data");
			return (long)o;
		}

		internal static void SwSPushByteArray(ArrayList Stack, byte[] Value)
		{
			Stack.Add(Value == null ? new byte[0] : (byte[])Value.Clone());
		}

		internal static byte[] SwSPopByteArray(ArrayList Stack)
		{
			object o = SwSPop(Stack);
			if (!(o is byte[])) throw new EElLicenseError("Invalid license data");
			return (byte[])o;
		}

		internal static void SwSPushString(ArrayList Stack, string Value)
		{
			Stack.Add(Value ?? "");
		}

		internal static string SwSPopString(ArrayList Stack)
		{
			object o = SwSPop(Stack);
			if (!(o is string)) throw new EElLicenseError("Invalid license data");
			return (string)o;
		}

		static object SwSPop(ArrayList Stack)
		{
			if (Stack == null || Stack.Count == 0) throw new EElLicenseError("Invalid license data");
			object o = Stack[Stack.Count - 1];
			Stack.RemoveAt(Stack.Count - 1);
			return o;
		}

		/// <summary>Makes Dest a copy of Source (byte arrays copied).</summary>
		internal static void SwSCopyStack(ArrayList Source, ArrayList Dest)
		{
			SwSClearStack(Dest);
			foreach (object o in Source)
				Dest.Add(o is byte[] ? ((byte[])o).Clone() : o);
		}

		/// <summary>Empties the stack, zeroing the byte arrays it held.</summary>
		internal static void SwSClearStack(ArrayList Stack)
		{
			if (Stack == null) return;
			foreach (object o in Stack)
				if (o is byte[]) Array.Clear((byte[])o, 0, ((byte[])o).Length);
			Stack.Clear();
		}

		/// <summary>Eight-byte checksum of the envelope: the first 8 bytes of its SHA-256.</summary>
		internal static byte[] SwSCalculateOuterChecksum(byte[] Data)
		{
			return SubArray(System.Security.Cryptography.SHA256.HashData(Data ?? new byte[0]), 0, 8);
		}

		/// <summary>Checksum of the key body bound to the licensee name: SHA-256 over the name's UTF-8 bytes and the body.</summary>
		internal static byte[] SwSCalculateInnerChecksum(byte[] Data, string Licensee)
		{
			byte[] name = System.Text.Encoding.UTF8.GetBytes(Licensee ?? "");
			byte[] all = new byte[name.Length + (Data == null ? 0 : Data.Length)];
			Array.Copy(name, all, name.Length);
			if (Data != null) Array.Copy(Data, 0, all, name.Length, Data.Length);
			return System.Security.Cryptography.SHA256.HashData(all);
		}

		/// <summary>A key timestamp: big-endian seconds since 1970-01-01 UTC; an empty value gives the empty date.</summary>
		internal static DateTime SwSDecodeTimestamp(byte[] Value)
		{
			if (Value == null || Value.Length == 0) return EmptyDateTime();
			long v = 0;
			for (int i = 0; i < Value.Length && i < 8; i++) v = (v << 8) | Value[i];
			return UnixTimeToDateTime(v);
		}
		#endregion
	}
}
