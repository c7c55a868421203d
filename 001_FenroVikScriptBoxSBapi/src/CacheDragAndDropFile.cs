/*
 * Queues dropped files as pairs of path and expected runtime, holding at most 500 in arrival
 * order. Add turns relative paths into absolute ones, Get takes the oldest pair out, Count reports
 * the size, and Purge empties the queue. Every method waits up to 5 seconds for one shared lock.
 * If it gets no lock, it returns its default: false, 0, two nulls, or nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.Globalization;

namespace FenroVik.ScriptBox.SBapi
{
 /// <summary>
 /// This class cache drag and dropped files.
 /// </summary>
 public static partial class CacheDragAndDropFile
 {
  private sealed partial class FileEntry
  {
   private string fileName;
   private string runtime;
   internal string ce() { return fileName; }
   internal void ce(string theName) { fileName = theName; }
   internal string cf() { return runtime; }
   internal void cf(string theRuntime) { runtime = theRuntime; }
  }
  private static volatile object syncRoot = new object();
  private static List<CacheDragAndDropFile.FileEntry> entries = new List<CacheDragAndDropFile.FileEntry>(500);

  /// <summary>
  /// Add a file to the cache.
  /// </summary>
  /// <param name="theName">the file</param>
  /// <param name="runtime">the expected run time</param>
  public static bool Add(string theName, int runtime)
  {
   bool theResult = false;
   try
   {
    if (!Monitor.TryEnter(syncRoot, 5000))
     return theResult;
    if (!string.IsNullOrEmpty(theName))
    {
     CacheDragAndDropFile.FileEntry entry = new CacheDragAndDropFile.FileEntry();
     // A relative name is appended to the startup folder after a table-supplied separator. For
     // example, "a.cs" becomes StartupPath, then the separator, then "a.cs".
     if (!Path.IsPathRooted(theName))
      theName = System.Windows.Forms.Application.StartupPath + StringTable.y(-2123329761) + theName;
     entry.ce(theName);
     // The runtime is stored as text in the current culture, so 30 becomes "30". That is why Get
     // can return it in a string array.
     entry.cf(runtime.ToString(CultureInfo.CurrentCulture));
     // When the queue is full, the 501st file is dropped and Add returns false.
     if (entries.Count < 500)
     {
      entries.Add(entry);
      theResult = true;
     }
    }
    Monitor.Exit(syncRoot);
   }
   catch (Exception ex)
   {
    FileIO.SystemExceptionLog(StringTable.y(-2123331620), ex);
   }
   return theResult;
  }

  /// <summary>
  /// Counter for the dragged and dropped files.
  /// </summary>
  public static int Count()
  {
   int theResult = 0;
   try
   {
    if (!Monitor.TryEnter(syncRoot, 5000))
     return theResult;
    theResult = entries.Count;
    Monitor.Exit(syncRoot);
   }
   catch (Exception ex)
   {
    FileIO.SystemExceptionLog(StringTable.y(-2123331651), ex);
   }
   return theResult;
  }

  /// <summary>
  /// Get a cached file.
  /// </summary>
  public static string[] Get()
  {
   // Slot 0 holds the path and slot 1 holds the runtime text. Both stay null when no lock or entry
   // is obtained.
   string[] theResult = new string[2];
   try
   {
    if (!Monitor.TryEnter(syncRoot, 5000))
     return theResult;
    // FIFO: the oldest entry leaves first. On an empty queue this index throws, the catch logs it,
    // and the result stays two nulls.
    CacheDragAndDropFile.FileEntry entry = entries[0];
    theResult[0] = entry.ce();
    theResult[1] = entry.cf();
    entries.RemoveAt(0);
   }
   catch (Exception ex)
   {
    FileIO.SystemExceptionLog(StringTable.y(-2123331684), ex);
   }
   finally
   {
    // Releasing the lock in finally frees it on both the normal path and the thrown path.
    if (Monitor.IsEntered(syncRoot))
     Monitor.Exit(syncRoot);
   }
   return theResult;
  }

  /// <summary>
  /// Remove cached objects.
  /// </summary>
  public static void Purge()
  {
   try
   {
    if (!Monitor.TryEnter(syncRoot, 5000))
     return;
    entries.Clear();
    Monitor.Exit(syncRoot);
   }
   catch (Exception ex)
   {
    FileIO.SystemExceptionLog(StringTable.y(-2123332483), ex);
   }
  }
 }
}
