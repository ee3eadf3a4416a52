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
}
