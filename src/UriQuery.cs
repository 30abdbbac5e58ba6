/*
 * Reads the query part of a URI-like text: the text after its first '?', and the key=value pairs
 * of that text (separated by '&', values unescaped).
 */
using System;
using System.Collections.Generic;

public static class UriQuery
{
	public static Dictionary<string, string> ExtractKeyValues(string query)
	{
		var ret = new Dictionary<string, string>();
		var text = ExtractQueryText(query);
		if (null != text)
		{
			foreach (var pair in text.Split('&'))
			{
				int eq = pair.IndexOf('=');
				if (0 < eq)
					ret[pair.Substring(0, eq)] = Uri.UnescapeDataString(pair.Substring(eq + 1));
			}
		}
		return ret;
	}

	public static string ExtractQueryText(string url)
	{
		int i = null != url ? url.IndexOf('?') : -1;
		return 0 <= i ? url.Substring(i + 1) : null;
	}
}
