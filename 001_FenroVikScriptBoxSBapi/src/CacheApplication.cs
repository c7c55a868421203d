/*
 * Keeps process-wide application state in static fields: the main form, licence and serial data,
 * runtime settings and the two bus statuses. Every setter stores its value as given. The class
 * also exposes fixed names used elsewhere: type names, setting keys, system states, display modes
 * and file types. Some fields start from the same table key as a fixed property. DisplayMode
 * matches UsrConsoleMode, and License matches GetExpressLicense, until a setter changes them.
 */
using System.Windows.Forms;
using System.ServiceModel;
using System.Net.Sockets;

namespace FenroVik.ScriptBox.SBapi
{
 public static class CacheApplication
 {
  private static Form mainForm;
  private static string compileDate = StringTable.y(-2123325552);
  private static string serialNumber = string.Empty;
  private static string serialNumberDate = string.Empty;
  private static string license = StringTable.y(-2123325442);
  private static string versionNumber;
  private static string hashKey;
  private static string className = StringTable.y(-2123326351);
  /// <summary>
  /// The defaults are a throttle of 100, at most 10 threads, no start delay, and all flags false.
  /// </summary>
  private static int cpuThrottle = 100;
  private static bool keepInMemory;
  private static int maxThreads = 10;
  private static bool messageLevel;
  private static bool scriptCaching;
  private static string namespaceName = StringTable.y(-2123326365);
  private static int startDelay;
  /// <summary>
  /// This uses the same key as UsrConsoleMode and the mode checks in CacheConsole and CacheMessage,
  /// so console output is on until DisplayMode is set to something else.
  /// </summary>
  private static string displayMode = StringTable.y(-2123329931);

  /// <summary>
  /// Both statuses start from one key and change only through their setters.
  /// </summary>
  private static string localMsgBusStatus = StringTable.y(-2123326375);
  private static string remoteMsgBusStatus = StringTable.y(-2123326375);

  public static Form MainForm
  {
   get
   {
    return mainForm;
   }
   set
   {
    mainForm = value;
   }
  }
  public static string AppApplicationName
  {
   get
   {
    return StringTable.y(-2123325569);
   }
  }
  public static string AppCompanyName
  {
   get
   {
    return StringTable.y(-2123325585);
   }
  }
  public static string AppCopyright1
  {
   get
   {
    return StringTable.y(-2123325631);
   }
  }
  public static string AppCopyright2
  {
   get
   {
    return StringTable.y(-2123325654);
   }
  }
  public static string AppVersion
  {
   get
   {
    return StringTable.y(-2123325689);
   }
  }
  public static string AppCompileDate
  {
   get
   {
    return compileDate;
   }
   set
   {
    compileDate = value;
   }
  }
  public static string AppLicenseConstant
  {
   get
   {
    return StringTable.y(-2123325456);
   }
  }

  public static string DisplayMode
  {
   get
   {
    return displayMode;
   }
   set
   {
    displayMode = value;
   }
  }
  public static string License
  {
   get
   {
    return license;
   }
   set
   {
    license = value;
   }
  }
  public static string SerialNumber
  {
   get
   {
    return serialNumber;
   }
   set
   {
    serialNumber = value;
   }
  }
  public static string SerialNumberDate
  {
   get
   {
    return serialNumberDate;
   }
   set
   {
    serialNumberDate = value;
   }
  }
  /// <summary>
  /// This fixed limit of 2 is separate from MaxThreads, whose default is 10. Reading one never
  /// changes the other.
  /// </summary>
  public static int GetExpressModeMaxThreads
  {
   get
   {
    return 2;
   }
  }
  public static string GetExpressLicense
  {
   get
   {
    return StringTable.y(-2123325442);
   }
  }
  public static string VersionNumber
  {
   get
   {
    return versionNumber;
   }
   set
   {
    versionNumber = value;
   }
  }
  public static string HashKey
  {
   get
   {
    return hashKey;
   }
   set
   {
    hashKey = value;
   }
  }
  public static string Class
  {
   get
   {
    return className;
   }
   set
   {
    className = value;
   }
  }
  public static int CpuThrottle
  {
   get
   {
    return cpuThrottle;
   }
   set
   {
    cpuThrottle = value;
   }
  }
  public static bool KeepInMemory
  {
   get
   {
    return keepInMemory;
   }
   set
   {
    keepInMemory = value;
   }
  }
  public static string LocalMsgBus
  {
   get
   {
    return StringTable.y(-2123325459);
   }
  }
  public static string LocalMsgBusStatus
  {
   get
   {
    return localMsgBusStatus;
   }
   set
   {
    localMsgBusStatus = value;
   }
  }
  public static int MaxThreads
  {
   get
   {
    return maxThreads;
   }
   set
   {
    maxThreads = value;
   }
  }
  public static bool MessageLevel
  {
   get
   {
    return messageLevel;
   }
   set
   {
    messageLevel = value;
   }
  }
  public static string Namespace
  {
   get
   {
    return namespaceName;
   }
   set
   {
    namespaceName = value;
   }
  }
  public static string RemoteMsgBus
  {
   get
   {
    return StringTable.y(-2123325489);
   }
  }
  public static string RemoteMsgBusStatus
  {
   get
   {
    return remoteMsgBusStatus;
   }
   set
   {
    remoteMsgBusStatus = value;
   }
  }
  public static bool ScriptCaching
  {
   get
   {
    return scriptCaching;
   }
   set
   {
    scriptCaching = value;
   }
  }
  public static int StartDelay
  {
   get
   {
    return startDelay;
   }
   set
   {
    startDelay = value;
   }
  }
  /// <summary>
  /// Type names Validation.ValidateSetting compares.
  /// </summary>
  public static string ErrorMsg
  {
   // These values are the CLR short type names, so they match Type.Name for string, int and bool.
   get
   {
    return "String";
   }
  }
  public static string ErrorNum
  {
   get
   {
    return "Int32";
   }
  }
  public static string ErrorBool
  {
   get
   {
    return "Boolean";
   }
  }
  public static string True
  {
   get
   {
    // This returns bool.TrueString, which is "True", so it equals bool.ToString() for true.
    return bool.TrueString;
   }
  }
  /// <summary>
  /// Setting names read by Core.CopyConfigSettings.
  /// </summary>
  public static string AppClass
  {
   get
   {
    // Each setting key is spelled exactly like the property here that holds its value. For
    // example, the "CpuThrottle" key goes with CpuThrottle.
    return "Class";
   }
  }
  public static string AppCpu
  {
   get
   {
    return "CpuThrottle";
   }
  }
  public static string AppMemory
  {
   get
   {
    return "KeepInMemory";
   }
  }
  public static string AppThreads
  {
   get
   {
    return "MaxThreads";
   }
  }
  public static string AppNamespace
  {
   get
   {
    return "Namespace";
   }
  }
  public static string AppDelay
  {
   get
   {
    return "StartDelay";
   }
  }
  public static string AppLogLevel
  {
   get
   {
    return "MessageLevel";
   }
  }
  /// <summary>
  /// System states: the dispatcher runs scripts while the state is SysActive.
  /// </summary>
  public static string SysActive
  {
   get
   {
    // The active state is the literal "waiting" and the stopped state is "stopped". Both are fixed
    // texts, not table entries.
    return "waiting";
   }
  }
  public static string SysStopped
  {
   get
   {
    return "stopped";
   }
  }
  /// <summary>
  /// Display modes; the console one is the starting mode.
  /// </summary>
  public static string UsrConsoleMode
  {
   get
   {
    return StringTable.y(-2123329931);
   }
  }
  public static string UsrExpressMode
  {
   get
   {
    // The express mode is the literal "express". The console mode comes from the table, so the two
    // are compared by their text.
    return "express";
   }
  }
  /// <summary>
  /// File types LoadXmlFile reads as an assembly list and as settings.
  /// </summary>
  public static string DataFolder
  {
   get
   {
    return StringTable.y(-2123331480);
   }
  }
  public static string ConfigFolder
  {
   get
   {
    return StringTable.y(-2123330065);
   }
  }
  public static string DatetimeDisplay
  {
   get
   {
    // Validation.GetDateTime is read on every get, so each read gives a fresh value.
    return Validation.GetDateTime;
   }
  }
 }
}
