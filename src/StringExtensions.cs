using System;

namespace ZenteZo;

/// <summary>
/// net48 has no string.Contains(string, StringComparison); every caller under ZenteZo finds this one.
/// </summary>
internal static class StringExtensions
{
	public static bool Contains(this string source, string value, StringComparison comparison)
	{
		return source.IndexOf(value, comparison) >= 0;
	}
}
