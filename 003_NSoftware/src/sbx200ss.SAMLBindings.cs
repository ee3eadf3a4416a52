using System;
using System.Text;

/// <summary>
/// SAML binding values of the SP server core: the library keeps a binding as a bit (SOAP 2, PAOS 4, Redirect 8, POST 16,
/// Artifact 32; 0 none) and a set of bindings as their OR; the component shows one binding as its constant (none 0, SOAP 1,
/// PAOS 2, Redirect 3, POST 4, Artifact 5) and a set as text ("+Artifact,+POST,+Redirect").
/// </summary>
public static partial class sbx200ss
{
	private static readonly short[] bindingBits = { 0, 2, 4, 8, 16, 32 };
	private static readonly string[] bindingNames = { "None", "SOAP", "PAOS", "Redirect", "POST", "Artifact" };

	/// <summary>The component constant of one library binding bit (0 for none or a value that is not one binding).</summary>
	public static int c(short A_0)
	{
		for (int i = 0; i < bindingBits.Length; i++)
		{
			if (bindingBits[i] == A_0) return i;
		}
		return 0;
	}

	/// <summary>The library bit of a binding named as the component names it (case-insensitive).</summary>
	public static short c(string A_0)
	{
		string name = A_0 == null ? "" : A_0.Trim();
		for (int i = 0; i < bindingNames.Length; i++)
		{
			if (string.Equals(bindingNames[i], name, StringComparison.OrdinalIgnoreCase)) return bindingBits[i];
		}
		sbx200jo.b(1048580, "Unknown SAML binding: " + name);
		return 0;
	}

	/// <summary>The library bit of a component binding constant.</summary>
	public static short f(int A_0)
	{
		if (A_0 < 0 || A_0 >= bindingBits.Length) sbx200jo.b(1048580, "Invalid SAML binding value");
		return bindingBits[A_0];
	}

	/// <summary>A set of bindings as text: each binding held, highest bit first, as "+Name", comma-separated.</summary>
	public static string d(short A_0)
	{
		StringBuilder sb = new StringBuilder();
		for (int i = bindingBits.Length - 1; i > 0; i--)
		{
			if ((A_0 & bindingBits[i]) != 0)
			{
				if (sb.Length > 0) sb.Append(',');
				sb.Append('+').Append(bindingNames[i]);
			}
		}
		return sb.ToString();
	}

	/// <summary>
	/// A set of bindings from text: comma-separated names, each added ("+Name" or "Name") or taken out ("-Name") in turn,
	/// starting from none; an unknown name is refused.
	/// </summary>
	public static short d(string A_0)
	{
		int mask = 0;
		if (A_0 == null) return 0;
		foreach (string part in A_0.Split(','))
		{
			string item = part.Trim();
			if (item.Length == 0) continue;
			bool remove = item[0] == '-';
			if (item[0] == '+' || item[0] == '-') item = item.Substring(1);
			short bit = c(item);
			if (remove) mask &= ~bit; else mask |= bit;
		}
		return (short)mask;
	}

	/// <summary>The stage of an SP session as its number (the server's SAMLSessionStageChanged notification).</summary>
	public static int a(SBSAMLServiceProvider.TSBSAMLSPStage A_0)
	{
		return (int)A_0;
	}
}
