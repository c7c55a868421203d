using System.Collections.Generic;
using System.IO;

internal static partial class StringTable
{
 /// <summary>
 /// Starts with room for 302 entries, keyed by the integer passed to lookups.
 /// </summary>
 private readonly static Dictionary<int, string> cache = new Dictionary<int, string>(302);
 private static BinaryReader reader;
 private static byte[] buffer;
 private static short count;
 private static int offset;
 private static byte[] key;
 private static int length;
}
