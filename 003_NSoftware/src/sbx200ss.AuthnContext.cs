/// <summary>
/// Requested-authentication-context values of the SAML query/request glue (SBSAML.cs): the library keeps the reference
/// type (0 unknown, 1 class, 2 declaration) and the comparison (0 none, 1 exact, 2 minimum, 3 maximum, 4 better) as
/// shorts with the same numbering as the component constants (SAMLAuthnRefTypes, SAMLAuthnContextComparisons).
/// </summary>
public static partial class sbx200ss
{
	/// <summary>The component reference type of a library reference type.</summary>
	public static int b(short A_0)
	{
		return A_0;
	}

	/// <summary>The component comparison of a library comparison.</summary>
	public static int a(short A_0)
	{
		return A_0;
	}

	/// <summary>The library reference type of a component reference type.</summary>
	public static short d(int A_0)
	{
		return (short)A_0;
	}

	/// <summary>The library comparison of a component comparison.</summary>
	public static short c(int A_0)
	{
		return (short)A_0;
	}
}
