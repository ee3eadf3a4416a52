// Wrapper classes whose core is a glue object that is already written: the wrapper's XxxImpl is that object
// (the same class the cores create and hand out).
global using JWSettingsImpl = global::JWSettings;

namespace nsoftware.SecureBlackbox
{
	/// <summary>The copy the wrappers' Clone asks of their core: the glue object's own copy (a new one with its state).</summary>
	internal static class WrapperCoreCopies
	{
		public static sbx200hl CreateClone(this sbx200hl core)
		{
			return core.ex();
		}

		public static sbx200hl CloneImpl(this sbx200hl core)
		{
			return core.ex();
		}

		public static sbx200hl CloneObject(this sbx200hl core)
		{
			return core.ex();
		}
	}
}
