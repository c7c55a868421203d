using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using System.Threading;
using System.Globalization;
using System.Timers;
using System.Security.Cryptography;

namespace FenroVik.ScriptBox.SBapi
{
 /// <summary>
 /// This class watches the execution time of an assembly o a domain assembly file. 
 /// If a domain or a script exceeds a predfined time, they can be removed.
 /// </summary>
 public static partial class CacheDomainWatcher
 {
  private sealed partial class DomainEntry
  {
   private AppDomain domain;
   private string script;
   private DateTime started;
   private int runtime;
   internal AppDomain bv() { return domain; }
   internal void bv(AppDomain theDomain) { domain = theDomain; }
   internal string bw() { return script; }
   internal void bv(string theScript) { script = theScript; }
   internal DateTime bx() { return started; }
   internal void bv(DateTime theStart) { started = theStart; }
   internal int bz() { return runtime; }
   internal void bv(int theRuntime) { runtime = theRuntime; }
  }
  /// <summary>
  /// All members share this lock with a 5 second wait; a timeout gives the default result and no
  /// change.
  /// </summary>
  private static volatile object syncRoot = new object();
  private static List<CacheDomainWatcher.DomainEntry> entries = new List<CacheDomainWatcher.DomainEntry>(500);

  /// <summary>
  /// A new value is added to the watcher.
  /// </summary>
  /// <param name="theDomain">a domain</param>
  /// <param name="theScript">a script</param>
  /// <param name="runtime">expected runtime for a domain assembly file</param>
  public static void Add(AppDomain theDomain, string theScript, int runtime)
  {
   CacheDomainWatcher.DomainEntry entry = null;
   try
   {
    if (!Monitor.TryEnter(syncRoot, 5000))
     return;
    if (!(theDomain == null || string.IsNullOrEmpty(theScript)))
    {
     entry = new CacheDomainWatcher.DomainEntry();
     entry.bv(theDomain);
     entry.bv(theScript);
     entry.bv(DateTime.Now);
     entry.bv(runtime);
     if (entries.Count < 500)
      entries.Add(entry);
    }
    Monitor.Exit(syncRoot);
   }
   catch (Exception ex)
   {
    FileIO.SystemExceptionLog(StringTable.y(-2123331211), ex);
   }
  }

  /// <summary>
  /// Get a domain running longer than its expected runtime.
  /// </summary>
  public static AppDomain Check()
  {
   AppDomain theResult = null;
   try
   {
    if (Monitor.TryEnter(syncRoot, 5000))
    {
     DateTime now = DateTime.Now;
     foreach (CacheDomainWatcher.DomainEntry entry in entries)
     {
      if (entry.bz() > 0)
      {
       DateTime started = entry.bx();
       TimeSpan runtime = now - started;
       // Seconds run since Add; for example, started 12 s ago with a runtime of 10 gives 12 > 10,
       // so the domain is reported.
       if (runtime.TotalSeconds > (double)entry.bz())
        theResult = entry.bv();
      }
     }
     Monitor.Exit(syncRoot);
    }
   }
   catch (Exception ex)
   {
    FileIO.SystemExceptionLog(StringTable.y(-2123331248), ex);
   }
   return theResult;
  }

  /// <summary>
  /// Get running domains and the script name.
  /// </summary>
  public static Collection<string> GetList
  {
   get
   {
    Collection<string> theResult = new Collection<string>();
    try
    {
     if (Monitor.TryEnter(syncRoot, 5000))
     {
      foreach (CacheDomainWatcher.DomainEntry entry in entries)
       theResult.Add(entry.bw() + entry.bv().FriendlyName.ToString(CultureInfo.CurrentCulture));
     }
    }
    catch (Exception ex)
    {
     FileIO.SystemExceptionLog(StringTable.y(-2123331279), ex);
    }
    finally
    {
     if (Monitor.IsEntered(syncRoot))
      Monitor.Exit(syncRoot);
    }
    return theResult;
   }
  }

  /// <summary>
  /// Check if a script is still running.
  /// </summary>
  /// <param name="theScript">the script of interest</param>
  public static bool IsRunning(string theScript)
  {
   bool theResult = false;
   try
   {
    if (Monitor.TryEnter(syncRoot, 5000))
    {
     if (!string.IsNullOrEmpty(theScript))
     {
      foreach (CacheDomainWatcher.DomainEntry entry in entries)
      {
       if (entry.bw() == theScript)
        theResult = true;
      }
     }
     Monitor.Exit(syncRoot);
    }
   }
   catch (Exception ex)
   {
    FileIO.SystemExceptionLog(StringTable.y(-2123331312), ex);
   }
   return theResult;
  }

  /// <summary>
  /// Remove all domains from the watcher.
  /// </summary>
  public static bool PurgeDomains()
  {
   bool theResult = false;
   try
   {
    if (Monitor.TryEnter(syncRoot, 5000))
    {
     for (int i = entries.Count - 1; i >= 0; i--)
     {
      entries.RemoveAt(i);
      theResult = true;
     }
     Monitor.Exit(syncRoot);
    }
   }
   catch (Exception ex)
   {
    FileIO.SystemExceptionLog(StringTable.y(-2123331083), ex);
   }
   return theResult;
  }

  /// <summary>
  /// Remove a domain from the watcher.
  /// </summary>
  /// <param name="theDomain">the domain</param>
  public static bool RemoveDomain(AppDomain theDomain)
  {
   bool theResult = false;
   try
   {
    if (Monitor.TryEnter(syncRoot, 5000))
    {
     if (theDomain != null)
     {
      for (int i = 0; i < entries.Count; i++)
      {
       // Compared by reference.
       if (theDomain == entries[i].bv())
       {
        entries.RemoveAt(i);
        CacheMessage.Add(StringTable.y(-2123331109) + theDomain.FriendlyName.ToString(CultureInfo.CurrentCulture), false);
        theResult = true;
       }
      }
     }
    }
   }
   catch (Exception ex)
   {
    FileIO.SystemExceptionLog(StringTable.y(-2123331152), ex);
   }
   finally
   {
    if (Monitor.IsEntered(syncRoot))
     Monitor.Exit(syncRoot);
   }
   return theResult;
  }

  /// <summary>
  /// Remove script from watcher and close the domain if it still running.
  /// </summary>
  /// <param name="theScript">the script to remove</param>
  public static bool RemoveScript(string theScript)
  {
   bool theResult = false;
   try
   {
    if (Monitor.TryEnter(syncRoot, 5000))
    {
     if (!string.IsNullOrEmpty(theScript))
     {
      foreach (CacheDomainWatcher.DomainEntry entry in entries)
      {
       if (theScript == entry.bw())
       {
        // Sets this entry's runtime to 1 second, so Check reports its domain once more than a
        // second has passed since it started.
        entry.bv(1);
        CacheMessage.Add(StringTable.y(-2123331178) + entry.bw(), false);
        theResult = true;
       }
      }
     }
     Monitor.Exit(syncRoot);
    }
   }
   catch (Exception ex)
   {
    FileIO.SystemExceptionLog(StringTable.y(-2123331190), ex);
   }
   return theResult;
  }
 }
}
