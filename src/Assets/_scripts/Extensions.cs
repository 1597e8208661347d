/*
 * Reports whether one string occurs inside another, ignoring case under the current culture by
 * default.
 */
using System;

public static class Extensions
{
    public static bool CaseInsensitiveContains(this string text, string value, StringComparison stringComparison = StringComparison.CurrentCultureIgnoreCase)
    {
        return text.IndexOf(value, stringComparison) >= 0;
    }
}
