/*
 * Keeps a log of up to 500 timestamped messages under one lock. Add decides whether to store a
 * message and may echo it to CacheConsole. ConsoleDisplay prints the stored log, GetList copies
 * it, and Purge clears it. Each waits up to 5 seconds for the lock and skips its work without it.
 * While Add holds this lock it takes CacheConsole's own lock.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using System.Threading;

namespace FenroVik.ScriptBox.SBapi
{
 public static partial class CacheMessage
 {
  private sealed partial class MessageEntry
  {
   private string timestamp;
   private string text;
   internal string ck() { return timestamp; }
   internal void ck(string theTimestamp) { timestamp = theTimestamp; }
   internal string cl() { return text; }
   internal void cl(string theText) { text = theText; }
  }
  private static volatile object syncRoot = new object();
  private static List<CacheMessage.MessageEntry> entries = new List<CacheMessage.MessageEntry>(500);
  public static bool Add(string theMsg, bool remoteMsg)
  {
   bool theResult = false;
   try
   {
    if (!Monitor.TryEnter(syncRoot, 5000))
     return theResult;
    if (!string.IsNullOrEmpty(theMsg))
    {
     bool store = false;
     // A remote message is always stored. A local one is stored only when MessageLevel is true.
     if (remoteMsg)
      store = true;
     else
     {
      if (CacheApplication.MessageLevel)
       store = true;
     }
     // The console echo is independent of storing. It needs console display mode and MessageLevel,
     // so a remote message with MessageLevel false is stored but not echoed.
     if (CacheApplication.DisplayMode == StringTable.y(-2123329931))
     {
      if (CacheApplication.MessageLevel)
       CacheConsole.Add(theMsg);
     }
     if (store)
     {
      CacheMessage.MessageEntry entry = new CacheMessage.MessageEntry();
      entry.ck(Validation.GetDateTime);
      entry.cl(theMsg);
      entries.Add(entry);
     }
     // The cap is checked after adding. At 500 entries, the next store makes 501 and the oldest is
     // removed, leaving 500.
     if (entries.Count > 500)
      entries.RemoveAt(0);
     // Any non-empty message returns true, even one that was neither stored nor echoed.
     theResult = true;
    }
    Monitor.Exit(syncRoot);
   }
   catch (Exception ex)
   {
    FileIO.SystemExceptionLog(StringTable.y(-2123329949), ex);
   }
   return theResult;
  }
  public static void ConsoleDisplay()
  {
   try
   {
    if (!Monitor.TryEnter(syncRoot, 5000))
     return;
    foreach (CacheMessage.MessageEntry entry in entries)
    {
     // The mode is checked per entry, so nothing is printed outside console mode even though the
     // loop still runs.
     if (CacheApplication.DisplayMode == StringTable.y(-2123329931))
      Console.WriteLine(StringTable.y(-2123329960) + entry.ck() + StringTable.y(-2123329973) + entry.cl());
    }
    Monitor.Exit(syncRoot);
   }
   catch (Exception ex)
   {
    FileIO.SystemExceptionLog(StringTable.y(-2123329998), ex);
   }
  }
  public static Collection<string> GetList
  {
   get
   {
    Collection<string> theResult = new Collection<string>();
    try
    {
     // Without the lock, the caller gets an empty collection, not null.
     if (!Monitor.TryEnter(syncRoot, 5000))
      return theResult;
     foreach (CacheMessage.MessageEntry entry in entries)
      theResult.Add(entry.ck() + StringTable.y(-2123330028) + entry.cl());
     Monitor.Exit(syncRoot);
    }
    catch (Exception ex)
    {
     FileIO.SystemExceptionLog(StringTable.y(-2123330047), ex);
    }
    return theResult;
   }
  }
  public static bool Purge()
  {
   bool theResult = false;
   try
   {
    if (!Monitor.TryEnter(syncRoot, 5000))
     return theResult;
    entries.Clear();
    theResult = true;
    Monitor.Exit(syncRoot);
   }
   catch (Exception ex)
   {
    FileIO.SystemExceptionLog(StringTable.y(-2123329798), ex);
   }
   return theResult;
  }
 }
}
