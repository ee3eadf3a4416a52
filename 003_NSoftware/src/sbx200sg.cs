using System;
using System.Collections.Generic;

/// <summary>
/// Options of a virtual time-stamp server address ("virtual://host/path?reqpolicy=1.2.3&amp;halg=SHA256&amp;includecerts=true"):
/// a(url) reads the query part (name=value pairs joined by '&amp;' or ';', values URL-encoded), a(name, default)
/// answers the value of a name, names compared ignoring case; the last of repeated names counts.
/// </summary>
public class sbx200sg : sbx200s
{
	readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

	public void a(string A_0)
	{
		values.Clear();
		string text = A_0 ?? "";
		int query = text.IndexOf('?');
		if (query < 0)
		{
			return;
		}
		int fragment = text.IndexOf('#', query);
		text = fragment < 0 ? text.Substring(query + 1) : text.Substring(query + 1, fragment - query - 1);
		foreach (string pair in text.Split(new[] { '&', ';' }, StringSplitOptions.RemoveEmptyEntries))
		{
			int eq = pair.IndexOf('=');
			string name = eq < 0 ? pair : pair.Substring(0, eq);
			string value = eq < 0 ? "" : pair.Substring(eq + 1);
			name = SBEncoding.__Global.URLDecode(name, true).Trim();
			if (name.Length > 0)
			{
				values[name] = SBEncoding.__Global.URLDecode(value, true);
			}
		}
	}

	public string a(string A_0, string A_1)
	{
		string value;
		return A_0 != null && values.TryGetValue(A_0, out value) ? value : A_1;
	}
}
