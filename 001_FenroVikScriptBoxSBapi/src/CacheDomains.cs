using System;
using System.Windows.Forms;
using System.Threading;
using System.Globalization;

namespace FenroVik.ScriptBox.SBapi
{
 /// <summary>
 /// Create a unique domain name with a running number in it.
 /// </summary>
 public static class CacheDomains
 {
  private static volatile object syncRoot = new object();
  private static int counter = 1;

  /// <summary>
  /// Get a unique domain name.
  /// </summary>
  public static string Get()
  {
   try
   {
    if (!Monitor.TryEnter(syncRoot, 5000))
     return string.Empty;
    string theResult = StringTable.y(-2123325801) + counter.ToString(CultureInfo.CurrentCulture) + StringTable.y(-2123325794);
    counter++;
    Monitor.Exit(syncRoot);
    return theResult;
   }
   catch (Exception ex)
   {
    FileIO.SystemExceptionLog(StringTable.y(-2123325818), ex);
   }
   return string.Empty;
  }
 }
}
