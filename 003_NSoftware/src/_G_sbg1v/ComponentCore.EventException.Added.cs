namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Xmldecryptor's name for handing an error its event handler raised to the core: kept as the core's reported
	/// error (the first one until cleared), as ComponentCoreAccess.SetPendingException does.
	/// </summary>
	public static class ComponentCoreHandledErrors
	{
		public static void HandleEventException(this sbx200t core, sbx200n error)
		{
			core.a(error);
		}
	}
}
