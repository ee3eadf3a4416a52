using System;

namespace nsoftware.SecureBlackbox
{
	// The licence roles under the names the Rnd-family component files give them. Each hands on to the glue's
	// role (sbx200c check, sbx200f runtime set-up, sbx200r design-time flag, sbx200d node id), so the check
	// stands on the library's licence: with no valid key set it raises the library's licence error.

	/// <summary>Component licence check (sbx200c).</summary>
	public static class LicenseValidator
	{
		/// <summary>Checks the licence for the component; raises the licence error when none is valid.</summary>
		public static void Validate(int productCode, Type componentType, string runtimeKey)
		{
			sbx200c.a(productCode, componentType, runtimeKey);
		}

		/// <summary>The runtime licence key of the component; raises the licence error when none is valid.</summary>
		public static string GetRuntimeKey(int productCode, Type componentType, ref int flags)
		{
			return sbx200c.a(productCode, componentType, ref flags);
		}

		public static void Check(int productCode, Type componentType, string runtimeKey)
		{
			sbx200c.a(productCode, componentType, runtimeKey);
		}

		public static string GetRuntimeLicense(int productCode, Type componentType, ref int flags)
		{
			return sbx200c.a(productCode, componentType, ref flags);
		}

		public static string Retrieve(int productCode, Type componentType, ref int flags)
		{
			return sbx200c.a(productCode, componentType, ref flags);
		}
	}

	/// <summary>Runtime set-up of the components (sbx200f).</summary>
	public static class LicenseRuntime
	{
		public static void Initialize()
		{
			sbx200f.a();
		}

		public static void SetKey(string runtimeKey)
		{
			sbx200f.a(runtimeKey);
		}
	}

	/// <summary>Where the component runs (sbx200r).</summary>
	public static class LicenseEnvironment
	{
		/// <summary>True only at design time; there is no design surface here, so the check is never skipped.</summary>
		public static bool IsDesignMode()
		{
			return sbx200r.d();
		}

		// the same flag under the other names the component files give it: each lets a component skip its check,
		// which never happens here
		public static bool IsCheckSkipped() { return sbx200r.d(); }
		public static bool IsExempt() { return sbx200r.d(); }
		public static bool IsLicenseBypassed() { return sbx200r.d(); }
		public static bool IsLicensed() { return sbx200r.d(); }
		public static bool IsPreLicensed() { return sbx200r.d(); }
		public static bool IsUnrestricted() { return sbx200r.d(); }
	}

	/// <summary>The node identifier of this machine (sbx200d), the components' "NodeID" setting.</summary>
	public static class NodeInfo
	{
		public static string GetNodeId()
		{
			return sbx200d.a();
		}

		public static string GetNodeID()
		{
			return sbx200d.a();
		}

		public static string a()
		{
			return sbx200d.a();
		}
	}

	/// <summary>The node identifier of this machine (sbx200d) under the other name the component files give it.</summary>
	public static class NodeIdentity
	{
		public static string Get()
		{
			return sbx200d.a();
		}

		public static string GetNodeId()
		{
			return sbx200d.a();
		}

		public static string GetNodeID()
		{
			return sbx200d.a();
		}
	}

	// The same roles under the names the Certificatestorage component gives them.

	/// <summary>Component licence check (sbx200c).</summary>
	public static class ProductLicensing
	{
		public static void CheckKey(int productCode, Type componentType, string runtimeKey)
		{
			sbx200c.a(productCode, componentType, runtimeKey);
		}

		public static string GetRuntimeKey(int productCode, Type componentType, ref int flags)
		{
			return sbx200c.a(productCode, componentType, ref flags);
		}
	}

	/// <summary>Runtime set-up of the components (sbx200f).</summary>
	public static class RuntimeLicenseStore
	{
		/// <summary>Prepares the core before a component is made (the runtime key itself stays with the library).</summary>
		public static void Reset()
		{
			sbx200f.a();
		}

		public static void SetKey(string runtimeKey)
		{
			sbx200f.a(runtimeKey);
		}

		public static void Initialize()
		{
			sbx200f.a();
		}

		/// <summary>Hands a runtime key to the library's licence processing (sbx200f).</summary>
		public static void Set(string runtimeKey)
		{
			sbx200f.a(runtimeKey);
		}

		/// <summary>The component licence check (sbx200c), under the name one component gives it.</summary>
		public static void Set(int productCode, Type componentType, string runtimeKey)
		{
			sbx200c.a(productCode, componentType, runtimeKey);
		}

		public static string Get(int productCode, Type componentType, ref int flags)
		{
			return sbx200c.a(productCode, componentType, ref flags);
		}
	}

	/// <summary>Where the component runs (sbx200r).</summary>
	public static class LicenseMode
	{
		/// <summary>True only where the check is not asked for (design time, sbx200r); never here, so the check stays.</summary>
		public static bool IsRoyaltyFree()
		{
			return sbx200r.d();
		}
	}

	// The remaining names the component files give the roles: the check (sbx200c), the runtime set-up and key
	// (sbx200f), the flag that would let a component skip its check (sbx200r, never set here).

	public static class LicenseChecker
	{
		public static void Check(int productCode, Type componentType, string runtimeKey) { sbx200c.a(productCode, componentType, runtimeKey); }
		public static void Validate(int productCode, Type componentType, string runtimeKey) { sbx200c.a(productCode, componentType, runtimeKey); }
		public static string GetRuntimeKey(int productCode, Type componentType, ref int flags) { return sbx200c.a(productCode, componentType, ref flags); }
	}

	public static class ComponentLicensing
	{
		public static void Validate(int productCode, Type componentType, string runtimeKey) { sbx200c.a(productCode, componentType, runtimeKey); }
		public static string GetRuntimeKey(int productCode, Type componentType, ref int flags) { return sbx200c.a(productCode, componentType, ref flags); }
	}

	public static class RuntimeKeyStore
	{
		public static void Initialize() { sbx200f.a(); }
		public static void SetKey(string runtimeKey) { sbx200f.a(runtimeKey); }
	}

	public static class RuntimeLicensing
	{
		public static void Initialize() { sbx200f.a(); }
		public static void SetRuntimeKey(string runtimeKey) { sbx200f.a(runtimeKey); }
	}

	public static class LicenseRegistry
	{
		public static void Initialize() { sbx200f.a(); }
		public static void Register(string runtimeKey) { sbx200f.a(runtimeKey); }
	}

	public static class LicenseState
	{
		public static void Initialize() { sbx200f.a(); }
		public static void SetRuntimeLicense(string runtimeKey) { sbx200f.a(runtimeKey); }
	}

	public static class SBRuntimeValidator
	{
		public static void Initialize() { sbx200f.a(); }
		public static void ValidateRuntimeLicenseKey(string runtimeKey) { sbx200f.a(runtimeKey); }
	}

	/// <summary>Check(): the runtime set-up; Check(key): hands the key to the library (sbx200f).</summary>
	public static class LicenseGuard
	{
		public static void Check() { sbx200f.a(); }
		public static void Check(string runtimeKey) { sbx200f.a(runtimeKey); }
	}

	public static class LicenseStatus
	{
		public static bool IsInitialized() { return sbx200r.d(); }
	}

	public static class SecureBlackboxRuntime
	{
		public static bool RuntimeLicenseOk() { return sbx200r.d(); }
	}

	public static class RuntimeLicenseInfo
	{
		public static bool IsRuntimeLicenseValid() { return sbx200r.d(); }
	}

	public static class SBRuntimeState
	{
		public static bool IsRuntimeValidationAlreadyPassed() { return sbx200r.d(); }
	}

	public static class RuntimeInfo
	{
		public static bool IsTrialCodeBase() { return sbx200r.d(); }
	}

	public static class LicenseContextInfo
	{
		public static bool IsPreLicensed() { return sbx200r.d(); }
	}
}
