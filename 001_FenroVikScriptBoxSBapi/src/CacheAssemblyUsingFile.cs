using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Threading;

namespace FenroVik.ScriptBox.SBapi
{
 /// <summary>
 /// This class caches the using assembly file list per script.
 /// </summary>
 public static class CacheAssemblyUsingFile
 {
  /// <summary>
  /// Every member waits up to 5 seconds for the lock; if it is not taken, the call does nothing or
  /// returns null.
  /// </summary>
  private static volatile object syncRoot = new object();
  private static Collection<string> files = new Collection<string>();

  /// <summary>
  /// A new using assembly file is added if not too many using files are used per script.
  /// </summary>
  /// <param name="theName">a using assembly file</param>
  public static void Add(string theName)
  {
   try
   {
    if (!Monitor.TryEnter(syncRoot, 5000))
     return;
    if (!string.IsNullOrEmpty(theName))
     if (files.Count < 500)
      files.Add(theName);
    Monitor.Exit(syncRoot);
   }
   catch (Exception ex)
   {
    FileIO.SystemExceptionLog(StringTable.y(-2123333173), ex);
   }
  }

  /// <summary>
  /// Get using assembly file list per script.
  /// </summary>
  public static Collection<string> GetList
  {
   get
   {
    try
    {
     if (!Monitor.TryEnter(syncRoot, 5000))
      return null;
     // A copy, so a caller's enumeration is not broken by a later Add.
     Collection<string> theResult = new Collection<string>(new List<string>(files));
     Monitor.Exit(syncRoot);
     return theResult;
    }
    catch (Exception ex)
    {
     FileIO.SystemExceptionLog(StringTable.y(-2123333206), ex);
    }
    return null;
   }
  }
 }
}
