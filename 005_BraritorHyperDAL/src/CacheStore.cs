/*
 * Declares three static Hashtable fields shared process-wide, with no initializer shown.
 */
using System.Collections;

internal class CacheStore
{
	internal static Hashtable ObjectCache;

	internal static Hashtable KeyedCache;

	internal static Hashtable LookupCache;
}
