using System;
using System.Windows.Forms;
using System.Text;
using System.Threading;

namespace FenroVik.ScriptBox.SBapi
{
 /// <summary>
 /// This class handles all message strings sent to the console.
 /// </summary>
 public static class CacheConsole
 {
  /// <summary>
  /// The wait here is only 10 ms, so output is dropped instead of stalling a busy writer.
  /// </summary>
  private static volatile object syncRoot = new object();
  private static StringBuilder buffer = new StringBuilder();

  /// <summary>
  /// Add a message.
  /// </summary>
  /// <param name="theMessage">the message</param>
  public static void Add(string theMessage)
  {
   try
   {
    if (!Monitor.TryEnter(syncRoot, 10))
     return;
    if (!string.IsNullOrEmpty(theMessage))
     if (CacheApplication.DisplayMode == StringTable.y(-2123329931))
      buffer.Append(theMessage + Environment.NewLine);
    Monitor.Exit(syncRoot);
   }
   catch (Exception e)
   {
    FileIO.SystemExceptionLog(StringTable.y(-2123328931), e);
   }
  }

  /// <summary>
  /// Get all messages and clear cache.
  /// </summary>
  public static string Get()
  {
   try
   {
    if (!Monitor.TryEnter(syncRoot, 10))
     return string.Empty;
    string theResult = buffer.ToString();
    buffer.Length = 0;
    Monitor.Exit(syncRoot);
    return theResult;
   }
   catch (Exception ex)
   {
    FileIO.SystemExceptionLog(StringTable.y(-2123328974), ex);
   }
   return string.Empty;
  }
 }
}
