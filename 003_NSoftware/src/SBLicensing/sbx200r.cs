using SBConstants;

namespace SBLicensing
{
	/// <summary>Feature license queries; no feature is reported as licensed.</summary>
	///
	public class sbx200r
	{
		/// <summary>Returns whether all feature licenses are present.</summary>
		///
		public static bool a()
		{
			// This query never reports the full feature set as licensed, whatever restriction flag
			// was passed to the setter.
			bool result = false;
			return result;
		}

		/// <summary>Accepts a feature license restriction flag; it has no effect.</summary>
		///
		/// <param name="value">Restriction flag.</param>
		public static void a(bool value)
		{
		}

		/// <summary>Returns whether the senior developer feature is licensed.</summary>
		///
		public static bool b()
		{
			// Always false, so code gated on this query never runs.
			return false;
		}

		/// <summary>Returns whether vendor dumping is licensed.</summary>
		///
		public static bool c()
		{
			bool result = false;
			return result;
		}

		/// <summary>Returns whether the senior developer feature is licensed.</summary>
		///
		public static bool d()
		{
			bool result = false;
			return result;
		}
	}
}
