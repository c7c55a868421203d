using System.Collections.Generic;
using System.Globalization;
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

 /// <summary>
 /// Stand-in for the string table, which is not shipped: decodes nothing and gives a token made
 /// from the key alone, "_" and the key's digits without the sign (-2123330065 gives
 /// "_2123330065"), so equal keys give equal tokens.
 /// </summary>
 internal static string y(int key)
 {
  return "_" + key.ToString(CultureInfo.InvariantCulture).TrimStart('-');
 }
}
