/*
 * Holds one shared static string-to-integer table, null until assigned.
 */
using System.Collections.Generic;

internal class StringSwitchCache {
	internal static Dictionary<string, int> Map;
}
